namespace AM.SelreVel.Core.Msg
{
    // The frame types (bytes 2-3) of the asap messages, by the kind of message that carries them.
    internal static class ClientSynchRqst { internal const int MSG_TYPE = 1412; }     // 0x584
    internal static class ServerSynchResp { internal const int MSG_TYPE = 1409; }     // 0x581
    internal static class ServerNotice { internal const int MSG_TYPE = 1410; }        // 0x582
    internal static class EchoMsg { internal const int MSG_TYPE = 0; }
}
