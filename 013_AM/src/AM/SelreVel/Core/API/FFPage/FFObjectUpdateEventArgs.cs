/*
 * Event data carrying one FFObjectUpdate set by the internal constructor; ToString embeds the
 * update's own text, or nothing when it is null.
 */
namespace AM.SelreVel.Core.API.FFPage
{
    public class FFObjectUpdateEventArgs
    {
        private FFObjectUpdate update;

        internal FFObjectUpdateEventArgs(FFObjectUpdate update)
        {
            this.update = update;
        }

        public FFObjectUpdate Update
        {
            get { return update; }
        }

        public override string ToString()
        {
            return "FFObjectUpdateEventArgs update " + update;
        }
    }
}
