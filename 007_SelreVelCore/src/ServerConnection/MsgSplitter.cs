using System;
using System.Reflection;
using SelreVel.Core.Msg;
using SelreVel.Core.Util;
using SelreVel.Logging;

namespace SelreVel.Core.ServerConnection {

    /// <summary>
    /// Accumulates raw socket bytes between start and end and cuts them into whole framed messages,
    /// each led by a two byte length.
    /// </summary>
    internal class MsgSplitter {

        private const int DEFAULT_BUFFER_SIZE = 4096;

        private byte[] buffer;
        private int start;
        private int end;
        /// <summary>
        /// When set, messages whose type has top three bits equal to 3 are built by TQExtMsgFactory
        /// instead of MelneRagFactory.
        /// </summary>
        private bool useTQExtMsg;

        /// <summary>
        /// Logger.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        internal MsgSplitter(bool useTQExtMsg = false) : this(DEFAULT_BUFFER_SIZE, useTQExtMsg) {

        }

        internal MsgSplitter(int bufferSize, bool useTQExtMsg) {
            buffer = new Byte[bufferSize];
            reset();
            this.useTQExtMsg = useTQExtMsg;
        }

        /// <summary>
        /// Compacts the unread bytes to offset 0 of the new array, so newSize must be at least
        /// numBytes().
        /// </summary>
        private void growBuffer(int newSize) {
            if(log.IsDebugEnabled) {
                log.Debug("Grow buffer old size " + buffer.Length + " new size " + newSize);
            }
            byte[] newBuffer = new Byte[newSize];
            if(numBytes() > 0) {
                Array.Copy(buffer, start, newBuffer, 0, numBytes());
            }
            buffer = newBuffer;
            end -= start;
            start = 0;
        }

        /// <summary>
        /// Find out if i have at least two bytes.
        /// </summary>
        private bool isNextMsg() {
            // i better have at least 2 bytes, so i can figure out
            // the len to decide if i have 1 or more msgs
            if(numBytes() < BytePacker.TWO_BYTE_LEN) {
                return false;
            }
            return true;
        }

        internal int numBytes() {
            return end - start;
        }

        internal bool isEmpty() {
            return start == end;
        }

        internal void reset() {
            start = end = 0;
        }
        
        /// <summary>
        /// Appends len bytes from bytes[pos]; the buffer grows or compacts first so the copy always
        /// fits at end.
        /// </summary>
        internal void addBytes(byte[] bytes, int pos, int len) {
            int avail = buffer.Length - numBytes();
            if(log.IsDebugEnabled) {
                log.Debug("Addbytes pos " + pos + " len " + len);
            }
            if(len > avail) {
                // need to grow
				// compute new buffer len which is twice as large as needed
                int newSize = (buffer.Length + (len - avail));
                newSize *= 2;
                if(log.IsDebugEnabled) {
                    log.Debug("Addbytes grow to " + newSize);
                }
                growBuffer(newSize);
            } else if(end + len > buffer.Length){
                // zero offset, otherwise we have enough room
                Array.Copy(buffer, start, buffer, 0, numBytes());
                end -= start;
                start = 0;
                if(log.IsDebugEnabled) {
                    log.Debug("Addbytes zero start, end= " + end);
                }
            }
            Array.Copy(bytes, pos, buffer, end, len);
            end += len;
            if(log.IsDebugEnabled) {
                log.Debug("Addbytes new end " + end);
            }
        }

        internal void addBytes(byte[] bytes) {
            addBytes(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Get the next base aspen msg.
        /// </summary>
        internal BaseMelneRag nextBaseMsg() {
            int nextLen = nextMsgLen();
            if(nextLen > 0) {
                if(log.IsDebugEnabled) {
                    log.Debug("nextMsg len " + nextLen);
                }
                byte[] msg = new byte[nextLen];
                System.Buffer.BlockCopy(buffer, start, msg, 0, nextLen);
                start += nextLen;
                if(useTQExtMsg && TQExtMsg.isTQExtMsg(msg)) {
                    return TQExtMsgFactory.create(msg);
                }
                return MelneRagFactory.create(msg);
            }
            return null;
        }

        /// <summary>
        /// Get the next aspen msg.
        /// </summary>
        internal MelneRag nextMsg() {
            return nextBaseMsg() as MelneRag;
        }
        
        /// <summary>
        /// Find out the next msg len.
        /// Return 0 if i dont have a msg.
        /// </summary>
        internal int nextMsgLen() {
            if(!isNextMsg()) {
                return 0;
            }
            int len = getMsgLen();
            if(log.IsDebugEnabled) {
                log.Debug("NextMsgLen len " + len + " vs numbytes " + numBytes());
            }
            if(len <= numBytes()) {
                return len;
            }
            return 0;
        }

        /// <summary>
        /// Reads the prefix at start; callers check numBytes() &gt;= 2 first so both bytes exist.
        /// </summary>
        private int getMsgLen() {
            if(log.IsDebugEnabled) {
                log.Debug("GetMsgLen " + BaseMelneRag.getMsgLen(buffer, start));
            }
            return BaseMelneRag.getMsgLen(buffer, start);
        }
    }
}
