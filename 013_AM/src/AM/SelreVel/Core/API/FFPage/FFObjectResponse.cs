/*
 * Wraps a GetObjectResp by copying its AutoUpdate flag and parsing its DataBytes into a
 * ReutersObject.
 */
using System;
using AM.SelreVel.Core.Msg.asapServerResp;


namespace AM.SelreVel.Core.API.FFPage
{
    public class FFObjectResponse
    {
        private bool autoUpdate;
        private ReutersObject reutersObject;

        internal FFObjectResponse(GetObjectResp resp)
        {
            try
            {
                autoUpdate = resp.AutoUpdate;
                reutersObject = new ReutersObject(resp.DataBytes);
            }
            catch (Exception)
            {
                // Any failure, including a null resp, leaves AutoUpdate false and ReutersObject
                // null, so callers must check ReutersObject before use.
                autoUpdate = false;
                reutersObject = null;
            }
        }

        public bool AutoUpdate
        {
            get { return autoUpdate; }
        }

        public ReutersObject ReutersObject
        {
            get { return reutersObject; }
        }

        public override string ToString()
        {
            return "FFObjectResponse AutoUpdate: " + AutoUpdate + " " + this.ReutersObject;
        }
    }
}
