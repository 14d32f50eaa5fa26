/*
 * Wraps one time-and-sales tick with its price rescaled by an AspenScale, keeping the tick's time,
 * size and ask, bid, trade or settle code, and formats it for display with a one-character code
 * marker.
 */
using System;
using SelreVel.Core.API.BarCaches;
using SelreVel.Core.API.Price;
using SelreVel.Core.API.TimeServices;
using SelreVel.Core.API.Util;
using SelreVel.Logging;

namespace SelreVel.Core.API.TimeAndSales
{
   public class ScaledTSTick : BaseBar
   {
      AspenPrice price;
      long size;
      AspenBate bate;

      /// <summary>
      /// The raw price is turned into an AspenPrice through the scale, while time, size and bate
      /// are taken as they are.
      /// </summary>
      public ScaledTSTick(TimeAndSalesTick tsTick,
                          AspenScale mtScale)
         : base(tsTick.Time)
      {
          Price = new AspenPrice(tsTick.Price, mtScale);
          Size = tsTick.Size;
          Bate = tsTick.Bate;
      }

      /// <summary>
      /// Builds a tick with the same time, price, size and bate as copy.
      /// </summary>
      public ScaledTSTick(ScaledTSTick copy)
         : base(copy.Time)
      {
          Price = copy.Price;
          Size = copy.Size;
          Bate = copy.Bate;
      }

      public AspenPrice Price
      {
         get
         {
            return price;
         }
         set
         {
            price = value;
         }
      }
      
      public long Size
      {
         get
         {
            return size;
         }
         set
         {
            size = value;
         }
      }

      public AspenBate Bate
      {
         get
         {
            return bate;
         }
         set
         {
            bate = value;
         }
      }

      #region Object Overrides
      public override Boolean Equals(System.Object obj)
      {
         ScaledTSTick that = obj as ScaledTSTick;
         // A null argument or one that is not a ScaledTSTick gives false before any field is read.
         return (that != null) &&
            base.Equals(that) &&
            that.price == this.price &&
            that.size == this.size &&
            that.bate.Equals(this.bate);
      }
      public override int GetHashCode()
      {
         return base.GetHashCode();
      }
      public String FormatBate()
      {
         var bateString = default(String);

         // Trade maps to a space so trade ticks print as a bare price; any other code leaves the
         // string null, which the concatenation in ToString treats as empty.
         switch (bate.MyBateCode)
         {
            case AspenBate.BateCode.ASK:
               bateString = "a";
               break;
            case AspenBate.BateCode.BID:
               bateString = "b";
               break;
            case AspenBate.BateCode.TRADE:
               bateString = " ";
               break;
            case AspenBate.BateCode.SETTLE:
               bateString = "s";
               break;
         }
         return bateString;
      }
      public override String ToString()
      {
         // For example a bid of size 5 prints the base text in brackets, then "ScaledTSTick: ",
         // the price and "b:5".
         return '[' + base.ToString() + "] ScaledTSTick: " +
            price + FormatBate() + ':' + size;
      }
      #endregion Object Overrides
   }
}
