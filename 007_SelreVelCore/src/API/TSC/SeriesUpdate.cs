/*
 * Holds one descriptor's series of values for one instrument, with the bar that changed and
 * whether a bar was added. Instances are keyed by their Descriptor in SeriesUpdateCollection, so
 * one update holds at most one SeriesUpdate per descriptor. The internal constructor snapshots a
 * TSCSeries, and the public one wraps a ready list of doubles only.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SelreVel.Core.API.Instruments;
using SelreVel.Core.API.BarCaches;
using SelreVel.Core.BaseCache.TimeSeries.DataManagers;
using SelreVel.Core.API.Price;

namespace SelreVel.Core.API.TSC
{
   /// <summary>
   /// This class stores some extra information needed when the data manager 
   /// processes a response. It is only part of the transient state
   /// passed back to the chart so it is not serialized and we do not need
   /// to go out of our way to reduce the allocations.
   /// </summary>
   public class SeriesUpdate
   {
      #region public instance variables and properties
      
      /// <summary>
      /// Unlike the other members this can be changed after construction; in the internal
      /// constructor -1 is replaced by the last index when a list has values.
      /// </summary>
      public int CurBar
      {
         get
         {
            return ( curBar );
         }
         set
         {
            curBar = value;
         }
      }

      public bool NewBarAdded
      {
         get
         {
            return ( newBarAdded );
         }
      }

      public InstEntry[] InstEntries
      {
         get
         {
            return ( instEntries );
         }
      }

      public IInstrument ParentInst
      {
         get
         {
            return ( parent );
         }
      }

      public TSCDescriptor Descriptor
      {
         get
         {
            return ( descriptor );
         }
      }

      public List<double> DoubleVals
      {
         get
         {
            return ( doubleVals );
         }
      }

      public List<BaseFieldUpdate> BaseFieldVals
      {
         get
         {
            return ( baseFieldVals );
         }
      }

      public List<BaseFieldUpdate> Vals
      {
         get
         {
            return ( vals );
         }
      }

      public override string ToString()
      {
         return ( "SeriesUpdate: " + descriptor?.ToString() + ", curBar:" + curBar.ToString() + ", newBarAdded:" + newBarAdded.ToString() + " " + parent?.ToString() );
      }

      /// <summary>
      /// Only doubleVals is listed, and NaN entries are skipped, so [1.5, NaN, 2] gives
      /// "DoubleVals[0]=1.5 DoubleVals[2]=2 ".
      /// </summary>
      public string DumpPrices()
      {
         StringBuilder sb = new StringBuilder();

         for ( int i = 0; i < doubleVals.Count; i++ )
         {
            double v = doubleVals[i];
            if ( !double.IsNaN( v ) )
            {
               sb.Append( "DoubleVals[" + i.ToString() + "]=" + v.ToString() + " " );
            }
         }

         return ( sb.ToString() );
      }
      #endregion

      #region constructors
      /// <summary>
      /// Leaves BaseFieldVals, Vals and InstEntries null, CurBar 0 and NewBarAdded false; the list
      /// is kept as passed, not copied.
      /// </summary>
      public SeriesUpdate( IInstrument parent, TSCDescriptor descriptor, List<double> doubleVals )
      {
         this.parent = parent;
         this.descriptor = descriptor;
         this.doubleVals = doubleVals;
      }

      /// <summary>
      /// Builds new lists from the series, so later changes to the series lists do not show here,
      /// though the BaseFieldUpdate objects are shared. BaseFieldVals and Vals are two separate
      /// lists with the same contents.
      /// </summary>
      internal SeriesUpdate( IInstrument parent, TSCSeries series, int curBar, bool newBarAdded, InstEntry[] instEntries )
      {
         this.parent = parent;

         descriptor = series.Descriptor;

         doubleVals = new List<double>( series.DoubleVals );
         baseFieldVals = new List<SelreVel.Core.API.Price.BaseFieldUpdate>( series.Vals );
         vals = new List<SelreVel.Core.API.Price.BaseFieldUpdate>( series.Vals );

         this.curBar = curBar;
         this.newBarAdded = newBarAdded;

         this.instEntries = instEntries;

         // A -1 bar becomes the last index, taken from the doubles first, e.g. 5 doubles gives 4;
         // with both lists empty it stays -1.
         if ( curBar == -1 )
         {
            if ( doubleVals != null && doubleVals.Count > 0 )
            {
               this.curBar = doubleVals.Count - 1;
            }
            else if ( baseFieldVals != null && baseFieldVals.Count > 0 )
            {
               this.curBar = baseFieldVals.Count - 1;
            }
         }
      }

      #endregion

      #region private instance variables

      private IInstrument parent;
      private TSCDescriptor descriptor;
      private List<double> doubleVals;
      private List<BaseFieldUpdate> baseFieldVals;
      private List<BaseFieldUpdate> vals;
      private int curBar;
      private bool newBarAdded;
      private InstEntry[] instEntries;

      #endregion
   }
}
