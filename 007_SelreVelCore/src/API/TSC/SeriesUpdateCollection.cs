/*
 * Keys SeriesUpdate items by their Descriptor, so lookups such as TryGetValue go by descriptor.
 */
using SelreVel.Core.API.Util;
using SelreVel.Core.API.Instruments;

namespace SelreVel.Core.API.TSC
{
   /// <summary>
   /// A collection of series updates
   /// </summary>
   public class SeriesUpdateCollection : AGKeyedCollection<TSCDescriptor, SeriesUpdate> 
   {
      #region constructors

      public SeriesUpdateCollection()
      {
      }

      #endregion

      #region public methods

      protected override TSCDescriptor GetKeyForItem( SeriesUpdate item )
      {
         return ( item.Descriptor );
      }


      #endregion

   }

}
