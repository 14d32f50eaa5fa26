/*
 * Bundles a price, a bate and an integer size into one field value. Ordering puts the Gap marker
 * first, then compares price, bate code and size in that order. The primitive form is the price's
 * own, so base text comparisons against other field types see only the price.
 */
using System;
using AM.SelreVel.Core.API.Util;

namespace AM.SelreVel.Core.API.Price
{
   public sealed class FullTick : BaseFieldUpdate
   {
      public static FullTick Gap = new FullTick();

      private AspenPrice price;
      private AM.SelreVel.Core.API.Util.AspenBate bate;
      private int size;

      /// <summary>
      /// No arguments are checked. CompareTo and ToString dereference price and bate, so both must
      /// be non-null.
      /// </summary>
      public FullTick(AspenPrice price, AspenBate bate, int size) : base(FieldType.FULLTICK)
      {
         this.price = price;
         this.bate = bate;
         this.size = size;
      }

      public AspenPrice Price
      {
         get { return price; }
      }

      public AM.SelreVel.Core.API.Util.AspenBate Bate
      {
         get { return bate; }
      }

      public int Size
      {
         get { return size; }
      }

      public override bool IsGap
       {
           get
           {
               return this == Gap;
           }
       }

      /// <summary>
      /// Gap holds AspenPrice.Gap, AspenBate.LastBate and size 0 as filler; it is recognized by
      /// reference.
      /// </summary>
      private FullTick()
         : base(FieldType.FULLTICK)
      {
         price = AspenPrice.Gap;
         bate = AspenBate.LastBate;
      }

      #region IComparable Members

      public override int CompareTo(object o)
      {
         FullTick p2 = o as FullTick;
         if (p2 == null)                  return base.CompareTo(o);
         else if (IsGap && !p2.IsGap)   return -1;
         else if (!IsGap && p2.IsGap)   return 1;
         else
         {
            int result = price.CompareTo(p2.price);
            if (result != 0)
            {
               return result;
            }
            // Unlike BateField, codes rank ascending here, so a smaller code sorts first.
            result = (int) bate.MyBateCode - (int)p2.bate.MyBateCode;
            if (result < 0)         return -1;
            else if (result > 0)    return 1;
            else                    
            {
               // Size breaks the remaining ties, smaller first: for sizes 100 and 200 the
               // difference of -100 becomes -1.
               result = size - p2.size;
               if (result < 0)         return -1;
               else if (result > 0)    return 1;
               else                    return 0;
            }
         }          
      }

      #endregion

      public override object ToPrimitiveObject()
      {
         return price.ToPrimitiveObject();
      }

      /// <summary>
      /// Produces the price text, then " Bate: " and the bate text, then " Size: " and the size,
      /// for example " Size: 100".
      /// </summary>
      public override string ToString()
      {
         return price.ToString() + " Bate: " + bate.ToString() + " Size: " + size;
      }
   }
}
