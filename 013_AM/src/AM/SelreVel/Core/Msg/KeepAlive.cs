using AM.SelreVel.Core.Util;

namespace AM.SelreVel.Core.Msg
{
    class KeepAlive : MelneRag
    {
        internal KeepAlive(byte[] msg)
        : base(msg)
        { }

        /// <summary>
        /// A keep-alive is just the 2-byte length field set to 0xFFFE, which BaseMelneRag reads as
        /// a 2-byte message of that type.
        /// </summary>
        internal KeepAlive()
        : base(2)
        {
            BytePacker.pack2ByteNum(this.Bytes, 0, 0xFFFE);
        }

        #region MelneRag stuff
        public override string ToString()
        {
            return "KeepAlive [" + base.ToString() + "]";
        }
        #endregion

    }
}
