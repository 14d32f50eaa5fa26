/*
 * Reports the outcome of an object request. The parameterless constructor gives an unsuccessful
 * result with a null response and request string, while the two-argument form always marks
 * success.
 */
namespace AM.SelreVel.Core.API.FFPage
{
    public class FFObjectResponseEventArgs
    {
        private FFObjectResponse response;
        private string requestString;
        private bool success;

        internal FFObjectResponseEventArgs()
        {
        }

        internal FFObjectResponseEventArgs(FFObjectResponse response, string requestString)
        {
            this.response = response;
            this.requestString = requestString;
            // Success is true whatever the response holds, even when its ReutersObject could not
            // be parsed.
            this.success = true;
        }

        public bool Success
        {
            get { return success; }
        }

        public FFObjectResponse FFObjectResponse
        {
            get { return response; }
        }

        public string RequestString
        {
            get { return requestString; }
        }

        public override string ToString()
        {
            if (Success)
                return "FFObjectResponseEventArgs FFObjectResponse " + this.FFObjectResponse + ", RqstString: " + RequestString;
            else
                return "FFObjectResponseEventArgs Unsuccessful"; 
        }
    }
}
