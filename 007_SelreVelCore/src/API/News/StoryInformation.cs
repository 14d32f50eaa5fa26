/*
 * Holds one story's headline data, fixed at construction and read through properties whose names
 * differ from the fields they return.
 */
using System;

using SelreVel.Logging;
using SelreVel.Core.API.Main;
using SelreVel.Core.API.Util;

namespace SelreVel.Core.API.News
{
    /// <summary>
    /// Container for headline and server information
    /// </summary>
    public class StoryInformation
    {
        private int serverHandle;
        private int feedStoryNumber;
        /// <summary>
        /// Stored as passed: nothing here checks or converts its DateTimeKind, so the UTC in the
        /// name depends on the caller.
        /// </summary>
        private DateTime storyTimeUTC;
        private string headline;
        private int characterSet;

        public StoryInformation(int serverHandle,
            int feedStoryNumber,
            DateTime storyTimeUTC,
            string headline,
            int characterSet)
        {
            this.serverHandle = serverHandle;
            this.feedStoryNumber = feedStoryNumber;
            this.storyTimeUTC = storyTimeUTC;
            this.headline = headline;
            this.characterSet = characterSet;
        }
        /// <summary>
        /// StoryID returns serverHandle while FeedID returns feedStoryNumber, so the two IDs are
        /// separate numbers and not interchangeable.
        /// </summary>
        public int StoryID
        {
            get { return serverHandle; } 
        }
        public int FeedID
        {
            get { return feedStoryNumber; }
        }
        public DateTime StoryTimeUTC
        {
            get { return storyTimeUTC; }
        }
        public string Headline
        {
            get { return headline; }
        }
        public int CharacterSet
        {
            get { return characterSet; }
        }
        public override string ToString()
        {
            // String concatenation formats StoryTimeUTC with the current culture's default
            // DateTime format.
            return "StoryInformation" + 
                " StoryID: " + StoryID +
                ", FeedID: " + FeedID +
                ", CharSet: " + CharacterSet +
                ", Headline: " + Headline +
                ", StoryTimeUTC: " + StoryTimeUTC;
        }
    }
}
