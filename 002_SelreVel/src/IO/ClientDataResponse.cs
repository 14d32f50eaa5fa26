/*
 * Carries one server reply in one of three shapes: a raw byte payload, a bare success flag, or a
 * file status record with existence, directory flag, two modification-date parts and size.
 * Whatever a constructor does not set keeps its default: false, zero or a null Data.
 */
using System.Xml.Serialization;

namespace SelreVel.IO
{
    public class ClientDataResponse
    {
        private byte[] data;
        private bool success;

        public ClientDataResponse ( byte[] data )
        {
            this.data = data;
            this.success = true;
        }

        public ClientDataResponse ( bool success )
        {
            this.success = success;
        }

        /// <summary>
        /// Note the argument order: the low date part comes before the high one.
        /// </summary>
        public ClientDataResponse ( bool exists, bool dir, long modDateLow, long modDateHigh, long fileSize )
        {
            this.success = true;
            this.Exists = exists;
            this.IsDirectory = dir;
            this.ModDateHigh = modDateHigh;
            this.ModDateLow = modDateLow;
            this.FileSize = fileSize;
        }

        public byte[] Data
        {
            get { return data;}
        }

        public bool Success
        {
            get { return success;}
        }

        public bool Exists 
        { 
            get; private set; 
        }

        public bool IsDirectory
        {
            get; private set; 
        }

        public long ModDateLow
        {
            get; private set; 
        }

        public long ModDateHigh
        {
            get; private set; 
        }

        public long FileSize
        {
            get; private set; 
        }
		
		public override string ToString ()
		{
			// A null payload is reported as length 0.
			return "ClientDataResponse success: " + success.ToString () + ", data len: " + (data != null ? data.Length : 0 ).ToString ();
		}
    }
}
