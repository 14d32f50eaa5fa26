using System;
#if SILVERLIGHT
using COMP_DATA_TYPE = System.Int32;
#else
using System.Net.Sockets;
#endif
using AM.SelreVel.Core.Msg;
using System.Text;

namespace AM.SelreVel.Core.ServerConnection
{
#if !SILVERLIGHT
    public class MsgSplitter
#else
   internal class MsgSplitter
#endif
    {
#if !SILVERLIGHT
        /// <summary>
        /// Default buffer size that a MsgSplitter will allocate.
        /// </summary>
        const int DEFAULT_BUFFER_SIZE = 4096;

        #region properties

        #region start
        int _start = 0;

        int start
        {
            get
            {
                return _start;
            }
            set
            {
                _start = value;
            }
        }
        #endregion

        #region end
        int _end = 0;

        int end
        {
            get
            {
                return _end;
            }
            set
            {
                _end = value;
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// Creates a MsgSplitter with a default starting size
        /// </summary>
        internal MsgSplitter(bool useTQExtMsg = false)
            : this(DEFAULT_BUFFER_SIZE, useTQExtMsg)
        {

        }

        
        internal MsgSplitter(int bufferSize, bool useTQExtMsg)
        {
            buffer = new byte[bufferSize];
            reset();
            this.useTQExtMsg = useTQExtMsg;
        }

        /// <summary>
        /// Called by addBytes, when we need a bigger buffer.  We double 
        /// the size of the current buffer, before we need to call this
        /// again.
        /// 
        /// If data is left over in our original buffer, we move it
        /// to our new buffer and then throw the old one away.
        /// </summary>
        /// <param name="newSize">size we should make the new buffer.</param>
        void growBuffer(int newSize)
        {
            byte[] tmpBuffer = new byte[newSize];
            if ( numBytes() > 0 )
               Array.Copy(buffer, start, tmpBuffer, 0, numBytes());
            buffer = tmpBuffer;
            end -= start;
            start = 0;
        }


        /// <summary>
        /// Determines if there are enough bytes within the buffer
        /// to make up a valid MelneRag.
        /// <returns>true if buffer contains another valid msg,
        /// else false.</returns>
        /// </summary>
        bool isNextMsg()
        {
            if (numBytes() < BaseMelneRag.SSL_RESERVED_OFFSET)
                return false;

            return true;
        }

        /// <summary>
        /// How many bytes are left in our buffer.
        /// </summary>
        internal int numBytes()
        {
            return (end - start);
        }

        /// <summary>
        /// If the start and end are the same, we have 
        /// no valid data in our buffer.
        /// </summary>
        internal bool isEmpty()
        {
            return (start == end);
        }

        /// <summary>
        /// Throws away all content in our buffer, but leaves buffer in place.
        /// </summary>
        internal void reset()
        {
            start = end = 0;
        }

        /// <summary>
        /// Called to get rid of any possible memory.  But leaves us in
        /// a state where we could call reset or use addBytes to use again.
        /// </summary>
        internal void clear()
        {
            buffer = null;
        }

        /// <summary>
        /// Allow higher level to copy Bytes from their class into our
        /// packet.  We simply grow our buffer to handle it and copy the
        /// bytes to our buffer.
        /// </summary>
        /// <param name="bytes">array of bytes read by callee.</param>
        /// <param name="pos">start point in Bytes array of where to copy from</param>
        /// <param name="len">how many bytes to copy into our buffer.</param>
        internal void addBytes(byte[] bytes, int pos, int len)
        {
            int bytesLeft = buffer.Length - numBytes();

            if (len > bytesLeft)
            {
                // I think multiply by two is good ... maybe something smaller
                int newSize = buffer.Length + (len - bytesLeft);
                newSize = (newSize * 2);
                growBuffer(newSize);
            }
            else if ((end + len) > buffer.Length)
            {
                // move the buffer
                Array.Copy(buffer, start, buffer, 0, numBytes());
                end -= start;
                start = 0;
            }

            // Our buffer is big enough, simply copy the bytes.
            Array.Copy(bytes, pos, buffer, end, len);
            end += len;
        }

        internal void addBytes(byte[] bytes)
        {
            addBytes(bytes, 0, bytes.Length);
        }

        internal BaseMelneRag nextBaseMsg()
        {
            int nxtMsgLen = nextMsgLen();
            if (nxtMsgLen > 0)
            {
                byte[] nextMsg = new byte[nxtMsgLen];

                Array.Copy(buffer, start, nextMsg, 0, nxtMsgLen);
                start += nxtMsgLen;

                return MelneRagFactory.create(nextMsg);
            }

            return null;
        }

        /// <summary>
        /// The nextMsg from our buffer.
        /// </summary>
        internal MelneRag nextMsg()
        {
            return (MelneRag)nextBaseMsg();
        }


        /// <summary>
        /// Find out the length of our next TAsap message from our buffer.
        /// </summary>
        /// <returns>len of next TAsap msg.</returns>
        internal int nextMsgLen()
        {
            if (!isNextMsg())
                return 0;

            int msgLen = getMsgLen();

            if (msgLen <= numBytes())
            {
                return msgLen;
            }

            return 0;
        }


        int getMsgLen()
        {
            return BaseMelneRag.getMsgLen(buffer, start);
        }


        internal byte[] getBuffer()
        {
            return buffer;
        }

        internal string nextTAMsg()
        {
            int nxtMsgLen = nextTAMsgLen();
            if (nxtMsgLen > 0)
            {
                byte[] nextMsg = new byte[nxtMsgLen];

                Array.Copy(buffer, start + _PosOfByteTAMsg, nextMsg, 0, nxtMsgLen);
                start += nxtMsgLen + _PosOfByteTAMsg;
                string decompress = DecompressTA(nextMsg);

                return decompress;
            }

            return null;
        }

        private string DecompressTA(byte[] byteDecompress)
        {
            string decsompress = mellaRex.LZWDecoder.DecodeFromCodes(byteDecompress);
            byte[] encCodepage = Encoding.GetEncoding(1252).GetBytes(decsompress);
            string encCode = Encoding.UTF8.GetString(encCodepage);
            return encCode;
        }
        /// <summary>
        /// Find out the length of our next TAsap message from our buffer.
        /// </summary>
        /// <returns>len of next TAsap msg.</returns>
        internal int nextTAMsgLen()
        {
            if (!isTANextMsg())
                return 0;

            int nMsgLen = System.Net.IPAddress.NetworkToHostOrder(getTAMsgLen());
            if (nMsgLen + _PosOfByteTAMsg <= numBytes())
            {
                return nMsgLen;
            }

            return 0;
        }


        int getTAMsgLen()
        {
            int lengthOfTAMsg = BytePacker.unpack4ByteNum(buffer, start);
            if (lengthOfTAMsg == 0xFFFE)
                return 2;
            else
                return lengthOfTAMsg;
        }


        private bool isTANextMsg()
        {
            if (numBytes() < _PosOfByteTAMsg)
                return false;

            return true;
        }

        internal int GetPosByteOfMsgLength()
        {
            return _PosOfByteTAMsg;
        }

        const int _PosOfByteTAMsg = 4; // the first 4 bytes hold the length of the message

        byte[] buffer;
        private bool useTQExtMsg;

        
#endif
    }
}
