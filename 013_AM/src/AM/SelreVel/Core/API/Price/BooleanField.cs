/*
 * Holds a bool as a field value, with a Gap marker recognized by reference whose stored value
 * stays false. Ordering and the text forms treat the gap separately from true and false.
 */
using System;

namespace AM.SelreVel.Core.API.Price
{
   public sealed class BooleanField : BaseFieldUpdate
   {
      public static BooleanField Gap = new BooleanField();

      private bool boolValue;

      public override bool IsGap
       {
           get
           {
               return this == Gap;
           }
       }

      private BooleanField() : base(FieldType.BOOLEAN)
      {
      }

      public BooleanField(bool field) : base(FieldType.BOOLEAN)
      {
         boolValue = field;
      }

      public bool BooleanValue
      {
         get { return boolValue; }
      }

      #region IComparable Members

      /// <summary>
      /// A non-BooleanField, null included, gives -1. A gap against a value uses the base text
      /// comparison of "" with "True" or "False", which comes out negative. A value against the gap
      /// gives 1, and otherwise false sorts before true.
      /// </summary>
      public override int CompareTo(object o)
      {
         BooleanField p2 = o as BooleanField;
         if (p2 == null)                     return -1;
         else if (IsGap && !p2.IsGap)   return base.CompareTo(o);
         else if (!IsGap && p2.IsGap)   return 1;
         else if (BooleanValue && !p2.BooleanValue) return 1;
         else if (!BooleanValue && p2.BooleanValue) return -1;
         else return 0;
      }

      #endregion

      /// <summary>
      /// Gap returns an empty string while values return the boxed bool, so callers get different
      /// types.
      /// </summary>
      public override object ToPrimitiveObject()
      {
         if (IsGap)
         {
            return "";
         }
         return boolValue;
      }

      public override string ToString()
      {
         if (IsGap)
         {
            return "Gap";
         }
         return boolValue.ToString();
      }
   }
}
