/*
 * Hands out fixed-size slices of one shared byte array to SocketAsyncEventArgs objects and reuses
 * returned slice offsets before it takes fresh space; CheckOut, CheckIn and Available all lock
 * freeIndexPool, so calls from several threads see one consistent state.
 */
using System.Net.Sockets;
using System.Collections.Generic;

namespace SelreVel.Core.Msg {
    public class BufferPool {

        private int totalBytes;
        private byte[] buffer;
        private Stack<int> freeIndexPool;
        private int currentIndex;
        private int bufferSize;

        public BufferPool(int numberOfBuffers, int bufferSize) {
            totalBytes = numberOfBuffers * bufferSize;
            this.bufferSize  = bufferSize;
            currentIndex = 0;
            freeIndexPool = new Stack<int>();
            buffer = new byte[totalBytes];
        }

        public void CheckOut(SocketAsyncEventArgs args) {
            //get exclusive acces to array
            lock (freeIndexPool) {
                if (freeIndexPool.Count > 0) {
                    args.SetBuffer(buffer, freeIndexPool.Pop(), bufferSize);
                }
                else {
                    //try to assign next chunk of free bytes
                    args.SetBuffer(buffer, currentIndex, bufferSize);
                    currentIndex += bufferSize;
                }
            }
        }

        /// <summary>
        /// The offset pushed here is read from args, so only args that this pool's CheckOut filled
        /// should be returned.
        /// </summary>
        public void CheckIn(SocketAsyncEventArgs args) {
            lock (freeIndexPool) {
                //store what we currently have
                freeIndexPool.Push(args.Offset);
                //delete our reference to the buffer in the arguments object
                args.SetBuffer(null, 0, 0);
            }
        }

        public int Available {
            get {
                lock(freeIndexPool) {
                    // Counts untouched slices plus returned ones: with 4 buffers of 1024 bytes and
                    // one fresh checkout, (4096 - 1024) / 1024 + 0 gives 3.
                    return (totalBytes - currentIndex) / bufferSize + freeIndexPool.Count;
                }
            }
        }
    }
}
