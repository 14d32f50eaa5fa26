using SelreVel.Core.API.Util;
using SelreVel.Core.API.Instruments;

namespace SelreVel.Core.API.TSC
{
   /// <summary>
   /// A collection of InstUpdates
   /// </summary>
   public class InstUpdateCollection : AGKeyedCollection<IInstrument, InstUpdate>
   {
      #region public instance variables and properties
      /// <summary>
      /// Returns the bar that was updated. Will be int.MinValue if no bars were
      /// updated. Will be -1 if all bars were updated.
      /// </summary>
      public int CurBar
      {
         get
         {
            // The earliest updated bar over all instruments, using the same rule as
            // InstUpdate.CurBar. int.MinValue means no instrument reported a non negative bar.
            int curBar = int.MaxValue;

            foreach ( InstUpdate instUpdate in Values )
            {
               int nodeBar = instUpdate.CurBar;

               if ( nodeBar == -1 )
               {
                  return ( -1 );
               }

               if ( nodeBar >= 0 && nodeBar < curBar )
               {
                  curBar = nodeBar;
               }
            }

            return ( ( curBar != int.MaxValue ) ? curBar : int.MinValue );
         }
      }
      #endregion

      #region constructors

      public InstUpdateCollection()
      {
      }

      #endregion

      #region public methods

      protected override IInstrument GetKeyForItem( InstUpdate item )
      {
         // Keyed by instrument, so each instrument can hold at most one InstUpdate in the
         // collection.
         return ( item.Instrument );
      }


      #endregion

   }

}
