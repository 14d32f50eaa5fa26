/*
 * Wraps an InstrumentType as a field value, with a reference-identity Gap marker holding UNKNOWN.
 * Ordering puts the gap first and otherwise defers to InstrumentType's own comparison.
 */
using System;
using SelreVel.Core.API.Instruments;

namespace SelreVel.Core.API.Price
{
   public sealed class InstTypeField : BaseFieldUpdate
   {
      public static InstTypeField Gap = new InstTypeField();

      private InstrumentType instTypeValue;

      public override bool IsGap
       {
           get
           {
               return this == Gap;
           }
       }

      private InstTypeField() : base(FieldType.INSTRUMENT_TYPE)
      {
         // UNKNOWN is filler. An instance built with UNKNOWN is not the gap, since IsGap tests the
         // reference.
         instTypeValue = InstrumentType.UNKNOWN;
      }

      public InstTypeField(InstrumentType instTypeValue) : base(FieldType.INSTRUMENT_TYPE)
      {
         this.instTypeValue = instTypeValue;
      }

      public InstrumentType InstTypeValue
      {
         get { return instTypeValue; }
      }

      #region IComparable Members

      public override int CompareTo(object o)
      {
         InstTypeField p2 = o as InstTypeField;
         if (p2 == null) return base.CompareTo(o);
         else if (IsGap && !p2.IsGap) return -1;
         else if (!IsGap && p2.IsGap) return 1;
         else return (int) InstTypeValue.CompareTo(p2.InstTypeValue);

      }

      #endregion

      /// <summary>
      /// Gap gives an empty string. Other values give the type's text, which the base comparison
      /// uses against other field types.
      /// </summary>
      public override object ToPrimitiveObject()
      {
         if (IsGap) return "";
         return instTypeValue.ToString();
      }

      public override string ToString()
      {
         if (IsGap)
         {
            return "Gap";
         }
         return instTypeValue.ToString();
      }
   }
}
