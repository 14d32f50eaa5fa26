using
    System;

namespace AM.SelreVel.Core.Msg.asapServerResp
{
    /// <summary>
    /// Contains the binary data of a Thai news story
    /// </summary>
    internal class ThaiNewsResp : BaseServerSynchResp
    {
        /// <summary>
        /// Stays null until the first successful read, and also stays null when there is no
        /// payload.
        /// </summary>
        private byte[] responseData = null;
        private const int DATA_OFFSET = ASAP_ASSIGNED_LEN;

        internal ThaiNewsResp(byte[] msg) : base(msg)
        {
        }

        /// <summary>
        /// This function returns the message data in a byte array
        /// </summary>
        /// <returns></returns>
        internal Byte[] getResponseData()
        {
            if (responseData == null)
            {
                var datalength = this.Bytes.Length - DATA_OFFSET; //the length of the message data
                // An empty payload returns null rather than an empty array, so callers must check
                // for null.
                if (datalength > 0)
                {
                    responseData = new Byte[datalength];
                    for (var i = 0; i < datalength; i++)
                    {
                        responseData[i] = this.Bytes[DATA_OFFSET + i];
                    }
                }
            }
            return responseData; //return the response data
        }
    }
}
