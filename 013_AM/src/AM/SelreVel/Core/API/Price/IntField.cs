/*
 * Holds an int as a field value with value equality. Unlike the other field types, the gap is
 * recognized by value: Gap stores Int32.MinValue + 2 and IsGap goes through Equals. Any IntField
 * holding that number therefore counts as the gap.
 */
using System;


namespace SelreVel.Core.API.Price
{
   public sealed class IntField : BaseFieldUpdate
   {
      public static IntField Gap = new IntField(Int32.MinValue + 2);

      private int intValue;

      public IntField(int field) : base(FieldType.INT)
      {
         intValue = field;
      }

      public int IntValue
      {
         get { return intValue; }
      }

       public override bool IsGap
       {
           get
           {
               // new IntField(Int32.MinValue + 2).IsGap is true, and such a value prints as "Gap"
               // and gives 0 as its primitive.
               return this.Equals(Gap);
           }
       }

       #region IComparable Members

       /// <summary>
       /// Gap sorts first. Otherwise the raw difference is returned, so 7 against 3 gives 4 rather
       /// than 1.
       /// </summary>
       public override int CompareTo(object o)
       {
           IntField p2 = o as IntField;
           if (p2 == null)                  return base.CompareTo(o);
           else if (IsGap && !p2.IsGap)   return -1;
           else if (!IsGap && p2.IsGap)   return 1;
           else return IntValue - p2.IntValue;
       }

       #endregion

       /// <summary>
       /// Two IntFields are equal when they hold the same number, whatever their object identity.
       /// </summary>
       public override bool Equals(object obj)
       {
           IntField p2 = obj as IntField;
           if (p2 == null)
           {
               return false;
           }
           else 
           {
              return IntValue == p2.IntValue;
           }
       }

       public override int GetHashCode()
       {
           return base.GetHashCode();
       }

      public override object ToPrimitiveObject()
      {
         if (IsGap) return 0;
         return intValue;
      }

      public override string ToString()
      {
          if (IsGap)
          {
             return "Gap";
          }
          return intValue.ToString();
      }
   }
}
