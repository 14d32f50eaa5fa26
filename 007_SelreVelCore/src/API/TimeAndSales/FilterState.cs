using System;
using SelreVel.Core.API.BarCaches;
using SelreVel.Core.API.Util;

namespace SelreVel.Core.API.TimeAndSales
{
   /// <summary>
   /// Tick filter for time-and-sales. When all types are included and the volume range is fully
   /// open, IsFilterOn is false and every tick passes.
   /// </summary>
   public class FilterState
   {
      private const long DEFAULT_MIN_VOL = 0L;
      private const long DEFAULT_MAX_VOL = 99999999L;

      private bool includeBids;
      private bool includeAsks;
      private bool includeTrades;
      private bool includeSettles;
      private bool volumeDisplayOn;
      private long minVolume;
      private long maxVolume;
      private bool isFilterOn;

      /// <summary>
      /// Initialize the filter state with a call to the private constructor with default values.
      /// </summary>
      public FilterState() : this(true, true, true, true, false, DEFAULT_MIN_VOL, DEFAULT_MAX_VOL) { }

      /// <summary>
      /// Sets the four boolean filters for bids, asks, trades and settles. Sets display volume, 
      /// min and max volume. Determines whether all values are the default value and then sets
      /// isfilter on appropriately. 
      /// NOTICE
      /// Even if all values are default values, isFilterOn will always be set to false.
      /// </summary>
      /// <param name="includeBids"></param>
      /// <param name="includeAsks"></param>
      /// <param name="includeTrades"></param>
      /// <param name="includeSettles"></param>
      /// <param name="volumeDisplayOn"></param>
      /// <param name="minVolume"></param>
      /// <param name="maxVolume"></param>
      public FilterState(bool includeBids,
                        bool includeAsks,
                        bool includeTrades,
                        bool includeSettles,
                        bool volumeDisplayOn,
                        long minVolume,
                        long maxVolume)
      {
         this.includeBids = includeBids;
         this.includeAsks = includeAsks;
         this.includeTrades = includeTrades;
         this.includeSettles = includeSettles;
         this.volumeDisplayOn = volumeDisplayOn;
         this.minVolume = minVolume;
         this.maxVolume = maxVolume;

         //If anything has changed, then the filter is on
         if (!(this.includeAsks && this.includeBids &&
               this.includeTrades && this.includeSettles &&
               this.minVolume <= 0 && this.maxVolume >= DEFAULT_MAX_VOL))
         {
            isFilterOn = true;
         }
         else
         {
            isFilterOn = false;
         }

         //set a flag if only show Trade type is true
         if (this.includeTrades && !this.includeAsks && !this.includeBids && !this.includeSettles)
         {
            IsOnlyTrade = true;
         }
      }

      public bool IsOnlyTrade { get; private set; }

      public bool IncludeBids
      {
         get
         {
            return includeBids;
         }
      }

      public bool IncludeAsks
      {
         get
         {
            return includeAsks;
         }
      }

      public bool IncludeTrades
      {
         get
         {
            return includeTrades;
         }
      }

      public bool IncludeSettles
      {
         get
         {
            return includeSettles;
         }
      }

      public bool VolumeDisplayOn
      {
         get
         {
            return volumeDisplayOn;
         }
      }

      public long MinVolume
      {
         get
         {
            return minVolume;
         }
      }

      public long MaxVolume
      {
         get
         {
            return maxVolume;
         }
      }

      public bool IsFilterOn
      {
         get
         {
            return isFilterOn;
         }
      }

      /// <summary>
      /// Determine if the bate is allowed to pass through the filter by testing combined with its boolean filter.
      /// </summary>
      /// <param name="curBate"></param>
      /// <returns></returns>
      internal bool BateOK(AspenBate curBate)
      {
         switch (curBate.MyBateCode)
         {
            case AspenBate.BateCode.ASK:
               return IncludeAsks;
            case AspenBate.BateCode.BID:
               return IncludeBids;
            case AspenBate.BateCode.SETTLE:
               return IncludeSettles;
            // Any code other than ask, bid or settle, including TRADE, is governed by
            // IncludeTrades.
            default:
               return IncludeTrades;
         }
      }

      /// <summary>
      /// Check the filter is on, then determine if volume is in the range and the bate passes.
      /// </summary>
      /// <param name="curBar"></param>
      /// <returns></returns>
      internal bool BarPassesFilter(TimeAndSalesTick curBar)
      {
         // With the filter off, even ticks outside the stored volume range pass.
         if (!IsFilterOn)
         {
            return true;
         }
         // Both volume bounds are inclusive.
         return ((curBar.Size >= MinVolume) &&
                 (curBar.Size <= MaxVolume) &&
                 (BateOK(curBar.Bate)));
      }

      /// <summary>
      /// overrides object.Equals(object obj)
      /// </summary>
      /// <param name="obj"></param>
      /// <returns></returns>
      public override bool Equals(Object obj)
      {
         FilterState that = obj as FilterState;
         if (that == null)
         {
            return false;
         }
         // IsFilterOn and IsOnlyTrade are derived from the compared fields, so they are not
         // compared separately.
         return ((that.IncludeBids == this.IncludeBids) &&
            (that.includeAsks == this.includeAsks) &&
            (that.includeTrades == this.includeTrades) &&
            (that.IncludeSettles == this.IncludeSettles) &&
            (that.volumeDisplayOn == this.volumeDisplayOn) &&
            (that.minVolume == this.minVolume) &&
            (that.maxVolume == this.maxVolume));
      }

      /// <summary>
      /// Overrides object.ToString() to create string versions of the filter booleans and
      /// the high and low volume values.
      /// </summary>
      /// <returns></returns>
      public override string ToString()
      {
         return "IncludeBids:" + this.IncludeBids.ToString() +
                ", IncludeAsks:" + this.includeAsks.ToString() +
                ", IncludeTrades:" + this.IncludeTrades.ToString() +
                ", VolumeDisplayOn:" + this.volumeDisplayOn +
                ", MinVolume:" + this.minVolume.ToString() +
                ", MaxVolume:" + this.maxVolume;
      }

      /// <summary>
      /// overrrides object.GetHasCode() The two hash codes must match.
      /// </summary>
      /// <returns></returns>
      public override int GetHashCode()
      {
         return base.GetHashCode();
      }
   }
}
