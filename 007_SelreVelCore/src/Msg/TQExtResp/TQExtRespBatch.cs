/*
 * Joins the parts of a multi-part response into one payload. The constructor takes the header
 * values from the first part, and Add appends each later part whose header matches. A part with
 * MoreData clear completes the batch, and then the segments, which still point into each part's
 * buffer, are copied into one Bytes array. getPayload decodes that array only once the batch is
 * complete.
 */
using System;
using System.Collections.Generic;

namespace SelreVel.Core.Msg.TQExtResp
{
    class TQExtRespBatch
    {
        public int MsgType { get; private set; }
        public int ServiceType { get; private set; }
        public byte SystemRC { get; private set; }
        public byte ServiceRC { get; private set; }
        public bool Compress { get; private set; }
        public bool Complete { get; private set; }
        public ushort ResponseID { get; private set; }

        public int Length { get; private set; }
        public byte[] Bytes { get; private set; }
        List<ArraySegment<byte>> _data;

        internal TQExtRespBatch(BaseTQExtResp aResp)
        {
            MsgType = BaseMelneRag.getMsgType(aResp.Bytes);
            ServiceType = aResp.ServiceType;
            SystemRC = aResp.SystemRC;
            ServiceRC = aResp.ServiceRC;
            Compress = aResp.Compress;
            // A first part without MoreData makes a batch that is complete at once.
            Complete = !aResp.MoreData;
            ResponseID = aResp.ResponseID;
            Bytes = null;

            _data = new List<ArraySegment<byte>>();
            _data.Add(aResp.getPayloadSegment());
            Length = _data[0].Count;
            if(Complete)
                Bytes = getBytes();
        }

        public bool Add(BaseTQExtResp that)
        {
            // Parts that mismatch or arrive after completion are refused with false and leave the
            // batch unchanged; MoreData is not compared, since it changes on the last part.
            if(Complete ||
                BaseMelneRag.getMsgType(that.Bytes) != MsgType ||
                ServiceType != that.ServiceType ||
                SystemRC != that.SystemRC ||
                ServiceRC != that.ServiceRC ||
                Compress != that.Compress ||
                ResponseID != that.ResponseID)
            {
                return false;
            }
            _data.Add(that.getPayloadSegment());
            // Length is the running sum of part sizes, so parts of 100, 100 and 40 bytes give 240.
            Length += _data[_data.Count - 1].Count;
            Complete = !that.MoreData;
            if(Complete)
                Bytes = getBytes();
            return true;
        }

        private byte[] getBytes()
        {
            // Returns the array already built, so completion copies the parts only once.
            if(Bytes != null)
                return Bytes;

            byte[] temp = new byte[Length];
            int off = 0;
            foreach(ArraySegment<byte> it in _data)
            {
                Buffer.BlockCopy(it.Array, it.Offset, temp, off, it.Count);
                off += it.Count;
            }
            return temp;
        }

        /// <summary>
        /// Gives an empty string while parts are still missing, the same as for an empty payload.
        /// </summary>
        public string getPayload()
        {
            string payload = string.Empty;
            if(Complete)
                payload = System.Text.Encoding.UTF8.GetString(Bytes);
            return payload;
        }
    }
}
