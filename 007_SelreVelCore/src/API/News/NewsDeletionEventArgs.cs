/*
 * Carries the IDs of deleted stories to OnNewsDeletion handlers and lists them, space-separated,
 * in ToString for logging.
 */
using System.Text;

namespace SelreVel.Core.API.News
{
    /// <summary>
    /// Event args used in OnNewsDeletion events
    /// </summary>
    public class NewsDeletionEventArgs
    {
        /// <summary>
        /// The array is stored by reference, so the caller and every handler share the same
        /// instance; a null array makes ToString throw in its loop.
        /// </summary>
        private int[] deletedIDs;
        public NewsDeletionEventArgs(int[] deletedIDs)
        {
            this.deletedIDs = deletedIDs;
        }

        public int[] DeletedIDs
        {
            get { return deletedIDs; }
        }
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("NewsDeletionEventArgs DeletedIDs:");
            foreach (int i in DeletedIDs)
            {
                sb.Append(" " + i.ToString());
            }
            return sb.ToString();
        }
    }
}
