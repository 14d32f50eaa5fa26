using System;
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using System.Threading;
using System.IO;

using SelreVel.Logging;
using SelreVel.Core.Msg;
using SelreVel.Core.Msg.asapClientRqst;
using SelreVel.Core.Msg.asapServerResp;
using SelreVel.Core.API.Main;
using SelreVel.Core.API.Util;

namespace SelreVel.Core.API.News
{
    /// <summary>
    /// The service component of a server-side news management class.  
    /// Sends requests to the server and receives the answers.
    /// </summary>
    public abstract class NewsMessageHandler
    {
        private static int NextNewsHandlerId = 1;
        protected static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        [Flags]
        protected enum QueryMode
        {
            /// <summary>
            /// A zero flag cannot be tested with HasFlag or a mask; category mode means no other
            /// bit is set.
            /// </summary>
            QM_CATEGORY = 0x00,
            QM_KEYWORD = 0x02,
            QM_FULLTEXT = 0x04
        }

        private DQDelegate OnNewsNoticeDelegate, OnNewsResponseDelegate;
        private int id;

        /// <summary>
        /// Constructor which makes a unique instanceId
        /// </summary>
        public NewsMessageHandler()
        {
            // The counter starts at 1 and is incremented before use, so the first id is 2;
            // Interlocked keeps ids unique across threads.
            id = Interlocked.Increment(ref NextNewsHandlerId);
        }

        /// <summary>
        /// Unique id
        /// </summary>
        internal int ID
        {
            get { return id; }
        }

        /// <summary>
        /// Called by sub classes to fill in the delegates via another call invoking SetMessageDelegates
        /// </summary>
        protected void initMessageDelegates(DQDelegate OnNewsNoticeDelegate,
            DQDelegate OnNewsResponseDelegate)
        {
            this.OnNewsNoticeDelegate = OnNewsNoticeDelegate;
            this.OnNewsResponseDelegate = OnNewsResponseDelegate;
        }

        /// <summary>
        /// News Notice Delegate
        /// </summary>
        internal DQDelegate NewsNoticeDelegate
        {
            get { return OnNewsNoticeDelegate; }
        }

        /// <summary>
        /// News Response Delegate
        /// </summary>
        internal DQDelegate NewsResponseDelegate
        {
            get { return OnNewsResponseDelegate; }
        }

        ///////////////////////////////////////////////////////////////////////////
        //                  STATIC METHODS AND MEMBERS
        ///////////////////////////////////////////////////////////////////////////

        #region static load of the NewsCategory file

        private static string loadErrorString;

        /// <summary>
        /// Read from file errors
        /// </summary>
        public static string LoadErrorString
        {
            get { return loadErrorString; }
        }

        /// <summary>
        /// Load the NewsCategories file and return true on success.
        /// </summary>
        /// <returns></returns>
        internal static bool InitNewsCategories()
        {
            loadErrorString = "Load Success";
            // The file is read only once; after any load, successful or fallback, later calls
            // return true without reloading.
            if (newsCategoryFactory == null)
            {
                string path = UberMgr.Instance.CoreMain.InstallSupportDir + System.IO.Path.DirectorySeparatorChar +
                    CoreMain.GetLocalizedString("NewsCategoryFile");
                if (!LoadNewsCategories(path))
                {
                    log.Error("NewsCategory init failed : " + loadErrorString);
                    return false;
                }
            }
            return true;
        }

        protected static NewsCategoryFactory newsCategoryFactory;

        /// <summary>
        /// Static NewsFactory personality singleton.  
        /// Will be present either due to a call to 'LoadNewsCategories' or null
        /// if there were issues.  Usually will be caused by finding the
        /// 'NewsCategories.txt' file missing or unreadable.
        /// </summary>
        public static NewsCategoryFactory NewsCategoryFactory
        {
            get { return newsCategoryFactory; }
        }

        /// <summary>
        /// Ugly split, return an array which so that runs of commas are removed and back-slash-comma pairs
        /// are taken out as well as the backslash
        /// </summary>
        /// <param name="line"></param>
        /// <returns></returns>
        private static string[] CustomSplit(string line)
        {
            List<string> listResult = new List<string>();
            if (line == null || line.Length == 0)
            {
                return listResult.ToArray();
            }
            StringBuilder sb = new StringBuilder();
            bool precedingBackSlash = false;
            foreach (char chr in line)
            {
                // A backslash escapes the next character, so "a\,b" gives one token a,b and "\\"
                // gives one backslash. Empty fields vanish, so "1,,x" gives two tokens.
                if (chr == '\\' && !precedingBackSlash)
                {
                    precedingBackSlash = true;
                    continue;
                }

                if (chr == ',' && !precedingBackSlash)
                {
                    if (sb.Length > 0)
                    {
                        listResult.Add(sb.ToString());
                        sb = new StringBuilder();
                    }
                }
                else
                {
                    sb.Append(chr);
                }
                precedingBackSlash = false;
            }
            if (sb.Length > 0)
            {
                listResult.Add(sb.ToString());
            }
            return listResult.ToArray();
        }

        /// <summary>
        /// Parse one line of the categories file into a category, or return null on error
        /// </summary>
        /// <param name="line"></param>
        /// <returns></returns>
        private static NewsCategory ParseLine(string line)
        {
            try
            {
                string[] tokens = CustomSplit(line);
                if (tokens.Length < 3)
                {
                    loadErrorString = "NewsCategory:ParseLine line does not contain minimum elements: " + line;
                    log.Error(loadErrorString);
                    return null;
                }
                AspenFeed feed = AspenFeed.getFeed(Int32.Parse(tokens[0].Trim()));
                if (feed == AspenFeed.BAD_FEED)
                {
                    loadErrorString = "NewsCategory:ParseLine unknown feed in line : " + line;
                    log.Error(loadErrorString);
                    return null;
                }

                string codestr = tokens[1].Trim();
                int code = 0;
                // A code written as 'X' uses that character's value, e.g. 'A' gives 65. A lone "'"
                // throws, and the catch turns it into a line error.
                if (codestr[0] == '\'')
                {
                    // this is a character
                    code = codestr[1];
                }
                else
                {
                    code = Int32.Parse(codestr);
                }
                string header = tokens[2].Trim();
                List<string> shortcuts = new List<string>();
                for (int i = 3; i < tokens.Length; i++)
                {
                    string shortcut = tokens[i].Trim();
                    // Shortcut tokens are never empty after CustomSplit, but a token of only
                    // spaces becomes empty after Trim and is dropped here.
                    if (shortcut != null && shortcut.Length > 0)
                    {
                        shortcuts.Add(shortcut);
                    }
                }
                return new NewsCategory(feed, header, code, shortcuts);
            }
            catch (Exception e)
            {
                loadErrorString = "NewsCategory:ParseLine error parsing line : " + line;
                log.Error(loadErrorString);
                log.Error(e, e);
                return null;
            }
        }

        /// <summary>
        /// Populate the loadErrorString with the error and return false on failure,
        /// otherwise return true on success
        /// </summary>
        public static bool LoadNewsCategories(string fullpath)
        {
            try
            {
                bool okay = true;
                // The work is done on a fresh factory and it is published only after Audit passes,
                // so a bad file never replaces one that loaded.
                NewsCategoryFactory factory = new NewsCategoryFactory();
                if (!File.Exists(fullpath))
                {
                    loadErrorString = "File \"" + fullpath + "\" not found.";
                    return false;
                }
                using (StreamReader sr = new StreamReader(fullpath, Encoding.Default))
                {
                    string line;
                    while ((line = sr.ReadLine()) != null)
                    {
                        line = line.Trim();
                        if (line.Length == 0 || line[0] == '#')
                        {
                            continue; // comment or blank
                        }
                        else
                        {
                            NewsCategory newsCat = ParseLine(line);
                            if (newsCat == null)
                            {
                                okay = false;
                                // The first bad line stops the load; the error text names only
                                // that line.
                                break;
                            }
                            else if (!factory.AddCategory(newsCat))
                            {
                                okay = false;
                                loadErrorString = "Failed to add category for line: " + line;
                                break;
                            }
                        }
                    }
                }
                if (okay)
                {
                    okay = factory.Audit(ref loadErrorString);
                }
                if (okay)
                {
                    factory.FinishLoad();
                    newsCategoryFactory = factory;
                }
                else if (newsCategoryFactory == null)
                {
                    // set a empty news category factory with just ALL on the feeds so something
                    // will show up
                    newsCategoryFactory = new NewsCategoryFactory();
                    newsCategoryFactory.CreateAllCategories();
                }
                return okay;
            }
            catch (Exception e)
            {
                log.Warn(e.Message);

                loadErrorString = "Internal error during load";
                return false;
            }
        }
        #endregion static load of the NewsCategory file
    }
}
