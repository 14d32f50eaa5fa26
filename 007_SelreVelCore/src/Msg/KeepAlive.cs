using SelreVel.Core.Util;

namespace SelreVel.Core.Msg {
    /// <summary>
    /// KeepAlive msg.
    /// </summary>
    internal class KeepAlive : MelneRag {

        /// <summary>
        /// Follow pattern.
        /// </summary>
        internal KeepAlive(byte[] msg) : base(msg) {

        }

        /// <summary>
        /// Build a self contained keep alive.
        /// </summary>
        internal KeepAlive() : base(BytePacker.TWO_BYTE_LEN) {
            BytePacker.pack2ByteNum(Bytes, 0, 65534);
        }

        /// <summary>
        /// Format msg.
        /// </summary>
        public override string ToString() {
            return "KeepAlive [" + base.ToString() + "]";
        }
    }
}
