/*
 * Property-only model of an authentication response: message type, error code and message, broker
 * settings, a meta tag, and a nested _Data with a token, a user id and two-factor flags.
 */
namespace SelreVel.Core.Msg.TQExtResp
{
    public class _AAAauthenJsonResp
    {
        public class _Data
        {
            public string Token { get; set; }

            public string PreempGUID { get; set; }

            public int AspenUserId { get; set; }

            public bool Need2FA { get; set; }

            public bool Support2FA { get; set; }

        }
    
        public string MsgType { get; set; }
        public _Data Data { get; set; }


        public int ErrorCode { get; set; }

        public string ErrorMsg { get; set; }

        public bool AAA_BrokerEnable2FA { get; set; }

        public string AAA_BrokerUserRefId { get; set; }

        public string MetaTag { get; set; }

    }
}
