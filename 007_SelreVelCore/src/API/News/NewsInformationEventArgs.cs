/*
 * Reports the result of a story-information lookup. Success becomes true only through the
 * constructor that takes a StoryInformation; the parameterless one leaves it false and the
 * information null.
 */
namespace SelreVel.Core.API.News
{
    /// <summary>
    /// Event args used in OnNewsInformation events
    /// </summary>
    public class NewsInformationEventArgs
    {
        private bool success;
        private StoryInformation storyInfo;
        internal NewsInformationEventArgs(StoryInformation storyInfo)
        {
            this.storyInfo = storyInfo;
            success = true;
        }
        internal NewsInformationEventArgs()
        {
        }
        public bool Success
        {
            get { return success; }
        }
        public StoryInformation StoryInformation
        {
            get { return storyInfo; }
        }
        public override string ToString()
        {
            // On failure the text leaves out StoryInformation, which is null in that case.
            return (Success ? "NewsInformationEventArgs info: " + StoryInformation : "NewsInformationEventArgs FAILURE");
        }
    }
}
