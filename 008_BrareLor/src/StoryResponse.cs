/*
 * Returns one story's text and headline details. ErrorCode and ErrorDescription carry the error
 * state, and DownloadFileSource with DownloadFilename name a file.
 */
using System;

namespace BrareLor
{
    public class StoryResponse : BaseAspenMessage
    {
        public int SessionID;
        public int ErrorCode;
        public int TurnAround;
        public string ProductName;
        public string HeadlineText;
        public bool IsUseFixedFont;
        public DateTime HeadlineDisplayTime;
        public DateTime StoryTime;
        public string StoryText;
        public string DownloadFileSource;
        public string DownloadFilename;
        public string Symbol;
        public string Categories;
        public string Keywords;
        public string ErrorDescription;
    }
}
