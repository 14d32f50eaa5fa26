using System;
using System.Collections.Generic;
using System.Linq;
using SelreVel.Core.API.Instruments;
using SelreVel.Core.API.BarCaches;
using SelreVel.Core.API.Price;

namespace SelreVel.Core.API.TSC
{
   /// <summary>
   /// InstUpdate is the container for the list of updated series for
   /// an instrument. It contains a Instrument and a list of SeriesUpdates.
   /// 
   /// This is passed by the DataLoader to the DataManager and by the 
   /// DataManager to the Instrument. The Instrument then sends it's
   /// InstUpdate to the chart.
   /// 
   /// The InstUpdate is a copy of all data in the instrument and not a
   /// reference because the instrument object can be changed while chart is
   /// updating itself using this object
   /// </summary>
   public class InstUpdate
   {
      #region public instance variables and properties

      /// <summary>
      /// Adding a second update with the same descriptor is left to SeriesUpdateCollection's
      /// duplicate key handling. Once NewBarAdded is set by any series, it stays set.
      /// </summary>
      public void Add( SeriesUpdate seriesUpdate )
      {
         seriesUpdates.Add( seriesUpdate );

         if ( seriesUpdate.NewBarAdded )
         {
            newBarAdded = true;
         }
      }


      /// <summary>
      /// The series updates to be returned to the chart
      /// </summary>
      public SeriesUpdateCollection SeriesUpdates
      {
         get
         {
            return ( seriesUpdates );
         }
      }


      public IInstrument Instrument
      {
         get
         {
            return instrument;
         }
      }


      public List<double> HighSeries
      {
         get
         {
            // Null when no series with this descriptor was added. Otherwise this is the
            // SeriesUpdate's own list, so changes are visible to every reader.
            return GetDataSeries( TSCDescriptor.HIGH );
         }
      }


      public List<double> LowSeries
      {
         get
         {
            return GetDataSeries( TSCDescriptor.LOW );
         }
      }


      public List<double> OpenSeries
      {
         get
         {
            return GetDataSeries( TSCDescriptor.OPEN );
         }
      }


      public List<double> CloseSeries
      {
         get
         {
            return GetDataSeries( TSCDescriptor.LAST );
         }
      }


      public List<double> VolumeSeries
      {
         get
         {
            return GetDataSeries( TSCDescriptor.VOLUME );
         }
      }


      public List<double> OpenInterestSeries
      {
         get
         {
            return GetDataSeries( TSCDescriptor.OPEN_INT );
         }
      }


      public List<double> BuyVolumeSeries
      {
         get
         {
            return GetDataSeries( TSCDescriptor.BUY_VOLUME );
         }
      }


      public List<double> SellVolumeSeries
      {
         get
         {
            return GetDataSeries( TSCDescriptor.SELL_VOLUME );
         }
      }


      public List<double> ATOVolumeSeries
      {
         get
         {
            return GetDataSeries( TSCDescriptor.ATO_VOLUME );
         }
      }


      public List<double> ValueSeries
      {
         get
         {
            return GetDataSeries( TSCDescriptor.VALUE );
         }
      }


      public List<double> BuyValueSeries
      {
         get
         {
            return GetDataSeries( TSCDescriptor.BUY_VALUE );
         }
      }


      public List<double> SellValueSeries
      {
         get
         {
            return GetDataSeries( TSCDescriptor.SELL_VALUE );
         }
      }


      public List<double> ATOValueSeries
      {
         get
         {
            return GetDataSeries( TSCDescriptor.ATO_VALUE );
         }
      }


      public List<MultiPrice> TicSeries
      {
         get
         {
            // Built once on first access and reused. Series added after that first call are not
            // reflected. Items that are not MultiPrice appear as null entries.
            List<BaseFieldUpdate> series = GetBaseFieldSeries( TSCDescriptor.DOT_TICK );

            if ( series != null )
            {
               if ( cachedTickSeries == null )
               {
                  cachedTickSeries = new List<MultiPrice>( series.Count );
                  foreach ( BaseFieldUpdate curItem in series )
                  {
                     cachedTickSeries.Add( curItem as MultiPrice );
                  }
               }

               return ( cachedTickSeries );
            }

            return ( null );
         }
      }

      public List<DirectionField> DirectionSeries
      {
         get
         {
            // Same one time caching as TicSeries. Items that are not DirectionField appear as
            // null.
            List<BaseFieldUpdate> series = GetBaseFieldSeries( TSCDescriptor.PF_DIRECTION );

            if ( series != null )
            {
               if ( cachedDirectionSeries == null )
               {
                  cachedDirectionSeries = new List<DirectionField>( series.Count );
                  foreach ( BaseFieldUpdate curItem in series )
                  {
                     cachedDirectionSeries.Add( curItem as DirectionField );
                  }
               }

               return ( cachedDirectionSeries );
            }

            return ( null );
         }
      }

      public double LastBuyVolume { get; set; }
      public double LastSellVolume { get; set; }

      #region Insert from TimeSeriesCache
      //Added so I can poke in the last values from SnapshotUpdate in DataManager handle result
      // So it can use the last values for All Volume, All Buy Volume, AllValues.
      //We want all instantaneous snapshot fields for the last value in the tics array
      //to be the same as the real time snapshot attributes in SnapshotUpdate UpdateItem


      /// <summary>
      /// Returns the bar that was updated. Will be int.MinValue if no bars were
      /// updated. Will be -1 if all bars were updated.
      /// </summary>
      public int CurBar
      {
         get
         {
            // Takes the smallest non negative bar across all series. A series reporting -1
            // makes the result -1; other negative values are skipped. With no qualifying
            // series the result is int.MinValue.
            int curBar = int.MaxValue;

            foreach ( SeriesUpdate seriesUpdateNode in seriesUpdates.Values )
            {
               int nodeBar = seriesUpdateNode.CurBar;

               if ( nodeBar == -1 )
               {
                  return ( -1 );
               }

               if ( nodeBar >= 0 && nodeBar < curBar )
               {
                  curBar = nodeBar;
               }
            }

            // This ignores the curBar field set by the constructor. ToString reports that field
            // instead.
            return ( ( curBar != int.MaxValue ) ? curBar : int.MinValue );
         }
      }
      #endregion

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

      #endregion

      #region public methods

      /// <summary>
      /// Return the data series for a given descriptor
      /// </summary>
      /// <returns></returns>
      public List<double> GetDataSeries( TSCDescriptor descriptor )
      {
         SeriesUpdate series;

         if ( seriesUpdates.TryGetValue( descriptor, out series ) )
         {
            return ( series.DoubleVals );
         }

         return ( null );
      }


      /// <summary>
      /// Returns a base field series given a descriptor. Will return null
      /// if it cannot be found.
      /// </summary>
      /// <param name="descriptor"></param>
      /// <returns></returns>
      public List<BaseFieldUpdate> GetBaseFieldSeries( TSCDescriptor descriptor )
      {
         SeriesUpdate series;

         if ( seriesUpdates.TryGetValue( descriptor, out series ) )
         {
            return ( series.BaseFieldVals );
         }

         return ( null );
      }


      public override string ToString()
      {
         // Prints the constructor's curBar field, which can differ from the computed CurBar
         // property.
         return ( "InstUpdate: " + instrument?.ToString() + ", curBar:" + curBar.ToString() + ", newBarAdded:" + newBarAdded.ToString() );
      }

      #endregion

      #region constructors

      public InstUpdate( IInstrument inst, InstEntry[] instEntries )
      {
         instrument = inst;
         seriesUpdates = new SeriesUpdateCollection();
         this.instEntries = instEntries;
      }

      public InstUpdate( IInstrument inst, int curBar, bool newBarAdded, InstEntry[] instEntries )
      {
         instrument = inst;
         seriesUpdates = new SeriesUpdateCollection();

         this.curBar = curBar;
         this.newBarAdded = newBarAdded;

         this.instEntries = instEntries;
      }


      #endregion

      #region private instance variables

      private IInstrument instrument;
      private SeriesUpdateCollection seriesUpdates;
      private List<MultiPrice> cachedTickSeries;
      private List<DirectionField> cachedDirectionSeries;

      /// <summary>
      /// this represent the maximum number of points in all the series.
      /// </summary>
      private int curBar = int.MinValue;
      private bool newBarAdded;
      private InstEntry[] instEntries;
      #endregion
   }
}
