/*
 * Wraps an AspenBate as a field value, with a reference-identity Gap marker holding
 * AspenBate.LastBate. Ordering puts the gap first, then ranks bates by code and extension from
 * highest to lowest.
 */
using System;
using AM.SelreVel.Core.API.Util;

namespace AM.SelreVel.Core.API.Price
{
   public sealed class BateField : BaseFieldUpdate
   {
      public static BateField Gap = new BateField();

      private AspenBate bate;

      public override bool IsGap
      {
         get
         {
            return this == Gap;
         }
      }

      /// <summary>
      /// Gap constructor. LastBate is only filler, since the gap is recognized by reference.
      /// </summary>
      private BateField()
         : base(FieldType.BATE)
      {
         bate = AspenBate.LastBate;
      }

      public BateField(AspenBate bate)
         : base(FieldType.BATE)
      {
         this.bate = bate;
      }

      public AspenBate BateValue
      {
         get { return bate; }
      }

      #region IComparable Members

      /// <summary>
      /// Non-BateField values fall back to the base text comparison. Codes are subtracted as other
      /// minus this, so a larger code sorts first: this code 2 against 5 gives 3 and places this
      /// after. Equal codes compare extensions in the same descending way.
      /// </summary>
      public override int CompareTo(object o)
      {
         BateField p2 = o as BateField;
         if (p2 == null) return base.CompareTo(o);
         else if (IsGap && !p2.IsGap) return -1;
         else if (!IsGap && p2.IsGap) return 1;
         else if (BateValue.MyBateCode != p2.BateValue.MyBateCode) return (int)p2.BateValue.MyBateCode - (int)BateValue.MyBateCode;
        else return (int)p2.BateValue.MyBateExtension - (int)BateValue.MyBateExtension;
      }

      #endregion

      /// <summary>
      /// The primitive form is the bate code's string, which the base text comparison uses against
      /// other field types.
      /// </summary>
      public override object ToPrimitiveObject()
      {
         return BateValue.MyBateCode.ToString();
      }

      public override string ToString()
      {
         if (IsGap)
         {
            return "Gap";
         }
            return BateValue.ToString();
      }
   }
}
