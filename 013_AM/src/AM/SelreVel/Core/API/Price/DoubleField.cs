/*
 * Holds a double as a field value, with a reference-identity Gap marker storing double.MinValue.
 * DecimalValue converts to decimal with special handling for the sentinel extremes and NaN.
 * Ordering puts the gap first, then compares values by the sign of their difference.
 */
using System;



namespace AM.SelreVel.Core.API.Price
{
   public sealed class DoubleField : BaseFieldUpdate
   {
      public static DoubleField Gap = new DoubleField();

      private double doubleValue;

      public override bool IsGap
       {
           get
           {
               return this == Gap;
           }
       }

      private DoubleField() : base(FieldType.DOUBLE)
      {
         // double.MinValue is only filler. IsGap checks the reference, so a value built with
         // double.MinValue is not the gap.
         doubleValue = Double.MinValue;
      }

      public DoubleField(float field) : this((double) field)
      {
      }

      public DoubleField(double field) : base(FieldType.DOUBLE)
      {
         doubleValue = field;
      }

      public double DoubleValue
      {
         get { return doubleValue; }
      }


      /// <summary>
      /// Casting double.MinValue, double.MaxValue or NaN to decimal throws OverflowException, so
      /// these three are mapped first, to decimal.MinValue, decimal.MaxValue and decimal.MinValue.
      /// Every other value must lie within decimal's range for the final cast.
      /// </summary>
      public decimal DecimalValue
      {
         get 
         {
            if (doubleValue == double.MinValue)
            {
               return decimal.MinValue;
            }
            else if (doubleValue == double.MaxValue)
            {
               return decimal.MaxValue;
            }
            else if (double.IsNaN(doubleValue))
            {
               return decimal.MinValue;
            }
            return (decimal) doubleValue; 
         }
      }

      #region IComparable Members

      public override int CompareTo(object o)
      {
         DoubleField p2 = o as DoubleField;
         if (p2 == null)                  return base.CompareTo(o);
         else if (IsGap && !p2.IsGap)   return -1;
         else if (!IsGap && p2.IsGap)   return 1;
         else
         {
            // The sign of the difference decides. If either side is NaN, both tests fail and the
            // pair compares as equal.
            double diff = DoubleValue - p2.DoubleValue;
            if (diff < 0.0)         return -1;
            else if (diff > 0.0)    return 1;
            else                    return 0;
         }
      }

      #endregion

      public override object ToPrimitiveObject()
      {
         // Gap gives a boxed int 0 rather than a double, while a real zero gives 0.0. The two
         // differ in type but not in their text for base comparisons.
         if (IsGap) return 0;
         return doubleValue;
      }

      public override string ToString()
      {
         if (IsGap)
         {
            return "Gap";
         }
         return doubleValue.ToString();
      }
   }
}
