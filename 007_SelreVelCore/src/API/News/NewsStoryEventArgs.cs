/*
 * Reports the outcome of fetching one story's body by ID, with Success telling the two
 * constructors apart.
 */
namespace SelreVel.Core.API.News
{
    /// <summary>
    /// Event args used in OnNewsStory events
    /// </summary>
    public class NewsStoryEventArgs
    {
        private bool success;
        private int storyID;
        private string body;
        internal NewsStoryEventArgs(int storyID, string body)
        {
            this.storyID = storyID;
            this.body = body;
            success = true;
        }
        /// <summary>
        /// In the failure case the ID is still kept, so handlers know which story failed, and Body
        /// stays null.
        /// </summary>
        internal NewsStoryEventArgs(int storyID)
        {
            this.storyID = storyID;
            success = false;
        }
        public int StoryID
        {
            get { return storyID; }
        }
        public string Body
        {
            get { return body; }
        }
        public bool Success
        {
            get { return success; }
        }
        public override string ToString()
        {
            // The body is bracketed so that leading or trailing spaces stay visible in logs.
            return (Success ? 
                "NewsStoryEventArgs StoryID: " + StoryID + ", Body: [" + Body + "]" :
                "NewsStoryEventArgs FAILED StoryID: " + StoryID);
        }
    }
}
