/*
 * Wraps a received message whose length field reads 0xFFFF, adding only a label to the base text.
 */
namespace AM.SelreVel.Core.Msg
{
    class SocketClose : MelneRag
    {
        internal SocketClose(byte[] msg)
        : base(msg)
        { }

        #region MelneRag stuff
        public override string ToString()
        {
            return "SocketClose [" + base.ToString() + "]";
        }
        #endregion

    }
}
