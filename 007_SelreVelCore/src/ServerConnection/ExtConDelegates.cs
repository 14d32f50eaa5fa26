using SelreVel.Core.Msg;

namespace SelreVel.Core.ServerConnection
{
    // The outside transport's callbacks that ExtConGateway calls (see ExtConGateway).
    public delegate void ExtTCPSenderDelegate(byte[] msg);
    public delegate void ExtTCPReaderDelegate(byte[] msg);
    public delegate void ExtAspenSenderDelegate(MelneRag msg);
    public delegate void ExtAspenReaderDelegate(MelneRag msg);
    public delegate bool ExtConStatusDelegate();
}
