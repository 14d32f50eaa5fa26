namespace SelreVel.Core.Msg {
    /// <summary>
    /// SocketClose msg.
    /// </summary>
    internal class SocketClose : MelneRag {

        /// <summary>
        /// Follow pattern.
        /// </summary>
        internal SocketClose(byte[] msg) : base(msg) {

        }

        /// <summary>
        /// Format msg.
        /// </summary>
        public override string ToString() {
            return "SocketClose [" + base.ToString() + "]";
        }
    }
}
