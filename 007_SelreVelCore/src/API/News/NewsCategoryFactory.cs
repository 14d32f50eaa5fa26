using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Permissions;

using SelreVel.Logging;
using SelreVel.Core.API.Main;
using SelreVel.Core.API.Util;

namespace SelreVel.Core.API.News
{
    /// <summary>
    /// Factory set of categories
    /// </summary>
    [Serializable]
    public class NewsCategoryFactory : ISerializable
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        internal const int ALL_CODE = 0;
        /// <summary>
        /// Each array below is indexed by feed.Number, so it only holds feeds whose Number is below
        /// 21; a production feed with a larger Number would throw in Init.
        /// </summary>
        NewsCategory[] typeAllCategories;
        List<NewsCategory>[] feedToMenuSet;
        List<MenuToCategory>[] categoryShortcuts;

        #region Initialization

        /// <summary>
        /// Create the factory
        /// </summary>
        internal NewsCategoryFactory()
        {
            // The per-feed lists must exist before AddCategory or the deserializing constructor
            // touches them, so both constructors call Init first.
            Init();
        }

        /// <summary>
        /// Create all categories and fill up shortcuts
        /// </summary>
        internal void CreateAllCategories()
        {
            foreach (AspenFeed feed in AspenFeed.ProductionFeeds)
            {
                // DTN never receives an All category here, and Audit skips DTN for the same
                // reason, so DTN can have none.
                if (feed != AspenFeed.DTN)
                {
                    List<string> shortcuts = new List<string>();
                    shortcuts.Add("ALL");
                    AddCategory(new NewsCategory(feed, "All", ALL_CODE, shortcuts));
                }
            }
        }

        /// <summary>
        /// Init to empty
        /// </summary>
        private void Init()
        {
            typeAllCategories = new NewsCategory[21];
            feedToMenuSet = new List<NewsCategory>[typeAllCategories.Length];
            categoryShortcuts = new List<MenuToCategory>[typeAllCategories.Length];
            foreach (AspenFeed feed in AspenFeed.ProductionFeeds)
            {
                feedToMenuSet[feed.Number] = new List<NewsCategory>();
                categoryShortcuts[feed.Number] = new List<MenuToCategory>();
            }
        }
        #endregion Initialization
        #region AddNewsCategory

        /// <summary>
        /// Return true if there is no violation of the specified key
        /// </summary>
        /// <param name="category"></param>
        /// <returns></returns>
        private bool CheckCategoryKeys(NewsCategory category)
        {
            List<MenuToCategory> categories = categoryShortcuts[category.Feed.Number];
            // The first category added for a feed must be the All one (code 0); any other first
            // entry is rejected, which makes file order matter.
            if ((categories.Count == 0) && (category.Code != ALL_CODE))
            {
                return false;
            }
            foreach (MenuToCategory cat in categories)
            {
                // Menu keys are stored lower-cased, so they are compared here lower-cased too.
                if (cat.Menu.Equals(category.MenuString.ToLower()))
                {
                    return false;
                }
                foreach (string shortcut in category.Shortcuts)
                {
                    if (cat.Menu.Equals(shortcut.ToLower()))
                    {
                        return false;
                    }
                }

            }
            return true;
        }

        /// <summary>
        /// Add a category and return true if there are no violations
        /// </summary>
        /// <param name="category"></param>
        /// <returns></returns>
        internal bool AddCategory(NewsCategory category)
        {
            try
            {
                if (!CheckCategoryKeys(category))
                {
                    // Ignoring duplicate menus or shortcuts
                    return false;
                }

                // The menu entry is added before the shortcuts so that an exact menu match is
                // found ahead of any shortcut during lookup.
                feedToMenuSet[category.Feed.Number].Add(category);

                List<MenuToCategory> categoryLookup = categoryShortcuts[category.Feed.Number];
                categoryLookup.Add(new MenuToCategory(category.MenuString.ToLower(), category));
                foreach (string shortcut in category.Shortcuts)
                {
                    categoryLookup.Add(new MenuToCategory(shortcut.ToLower(), category));
                }

                // A later category with code 0 cannot reach here for the same feed, because its
                // "All" menu or "ALL" shortcut would already collide in CheckCategoryKeys.
                if (category.Code == ALL_CODE)
                {
                    typeAllCategories[category.Feed.Number] = category;
                }

                return true;
            }
            catch (Exception ex)
            {
                // Any failure, such as a feed whose lists were never created, leaves the category
                // out and is reported as a rejected add.
                log.Error(ex, ex);
                //Just make sure we don't create this shortcut
                return false;
            }
        }
        #endregion AddNewsCategory

        #region public interface

        /// <summary>
        /// Return the all category for a given feed
        /// </summary>
        /// <param name="feed"></param>
        /// <returns></returns>
        public NewsCategory AllCategory(AspenFeed feed)
        {
            // Non-production feeds have no slot in the arrays, so they return null instead of
            // indexing out of range.
            if (feed == null || !feed.IsProductionFeed)
            {
                return null;
            }
            return typeAllCategories[feed.Number];
        }

        /// <summary>
        /// Return the all category for the current feed
        /// </summary>
        /// <returns></returns>
        public NewsCategory AllCategory()
        {
            return AllCategory(UberMgr.Instance.CoreMain.ConInfo.ConnectedServerInfo.Feed);
        }

        /// <summary>
        /// Return the set of categories that are for the menu for a given feed
        /// </summary>
        /// <param name="feed"></param>
        /// <returns></returns>
        public List<NewsCategory> GetMenuCategories(AspenFeed feed)
        {
            if (feed == null || !feed.IsProductionFeed)
            {
                return null;
            }
            if (feedToMenuSet[feed.Number] == null)
            {
                return null;
            }
            return feedToMenuSet[feed.Number];
        }

        /// <summary>
        /// Return the set of categories that are for the menu for the current feed
        /// </summary>
        /// <returns></returns>
        public List<NewsCategory> GetMenuCategories()
        {
            return GetMenuCategories(UberMgr.Instance.CoreMain.ConInfo.ConnectedServerInfo.Feed);
        }

        /// <summary>
        /// Tries to get an category that starts with the specified shortcut, 
        /// otherwise returns the all category for the current feed
        /// </summary>
        /// <param name="shortcut"></param>
        /// <param name="category"></param>
        /// <param name="feed"></param>
        /// <returns>true if found, false if defaulted to ALL</returns>
        public bool GetShortcutCategory(string shortcut, ref NewsCategory category, AspenFeed feed)
        {
            if (feed == null || !feed.IsProductionFeed)
            {
                return false;
            }
            // A null or empty shortcut counts as "not found" and falls back to All, returning
            // false.
            if (shortcut == null || shortcut.Length == 0)
            {
                category = AllCategory(feed);
                return false;
            }

            List<MenuToCategory> categoryList = categoryShortcuts[feed.Number];
            shortcut = shortcut.ToLower();
            int indexOfPartial = -1;
            // An exact match anywhere wins; otherwise the first entry in insertion order that
            // starts with the input is used. For example, "te" with entries "tech" then "telecom"
            // resolves to "tech".
            for (int index = 0; index < categoryList.Count; index++)
            {
                MenuToCategory cat = categoryList[index];
                if (cat.Menu.Equals(shortcut))
                {
                    category = cat.Category;
                    return true;
                }
                if (indexOfPartial < 0)
                {
                    if (cat.Menu.StartsWith(shortcut))
                    {
                        indexOfPartial = index;
                    }
                }
            }
            if (indexOfPartial != -1)
            {
                MenuToCategory cat = categoryList[indexOfPartial];
                category = cat.Category;
                return true;
            }
            // category is set to All on a miss, except when the feed is null or not a production
            // feed, where it is left unchanged.
            category = AllCategory(feed);
            return false;
        }

        /// <summary>
        /// Tries to get an category that starts with the specified shortcut, 
        /// otherwise returns the all category for the current feed
        /// </summary>
        /// <param name="shortcut"></param>
        /// <param name="category"></param>
        /// <returns>true if found, false if defaulted to ALL</returns>
        public bool GetShortcutCategory(string shortcut, ref NewsCategory category)
        {
            return GetShortcutCategory(shortcut, ref category, UberMgr.Instance.CoreMain.ConInfo.ConnectedServerInfo.Feed);
        }

        /// <summary>
        /// Verifies that each feed has an 'all'.  Returns false on failure and errorString populated
        /// </summary>
        /// <param name="errorString"></param>
        /// <returns></returns>
        internal bool Audit(ref string errorString)
        {
            foreach (AspenFeed feed in AspenFeed.ProductionFeeds)
            {
                if (feed != AspenFeed.DTN && typeAllCategories[feed.Number] == null)
                {
                    errorString = "Feed " + feed.Name + " [" + Convert.ToString(feed.Number) + "] does not have an All category defined";
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Finish the loading process by sorting the category lists
        /// </summary>
        internal void FinishLoad()
        {
            // Sorting happens only after every add, so the lookup order in categoryShortcuts stays
            // in file order while the menu lists are sorted.
            foreach (AspenFeed feed in AspenFeed.ProductionFeeds)
            {
                feedToMenuSet[feed.Number].Sort(new MenuComparer());
            }
        }
        #endregion public interface

        #region classes

        /// <summary>
        /// Represent one shortcut
        /// </summary>
        private class MenuToCategory
        {
            private string menu;
            private NewsCategory category;

            public MenuToCategory(string menu, NewsCategory category)
            {
                this.menu = menu;
                this.category = category;
            }

            public string Menu
            {
                get { return menu; }
            }

            public NewsCategory Category
            {
                get { return category; }
            }
        }

        /// <summary>
        /// Sort MenuComparer with ALL typically on the end
        /// </summary>
        private class MenuComparer : IComparer<NewsCategory>
        {
            /// <summary>
            /// All sorts first, then the rest by menu text. Returning -1 for any null breaks
            /// comparer symmetry, so lists must not contain nulls.
            /// </summary>
            int IComparer<NewsCategory>.Compare(NewsCategory one, NewsCategory two)
            {
                if (one == null || two == null)
                {
                    // no good
                    return -1;
                }
                if (one.Code == ALL_CODE && two.Code != ALL_CODE)
                {
                    return -1;
                }
                if (one.Code != ALL_CODE && two.Code == ALL_CODE)
                {
                    return 1;
                }
                return one.MenuString.CompareTo(two.MenuString);
            }
        }
        #endregion classes

        /* start serialization handling */
        private const int version = 1;
        private const string SERIALIZE_VERSION_STR = "newsCategoryFactoryVersion";

        /// <summary>
        /// Constructor used when deserializing
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        private NewsCategoryFactory(SerializationInfo info, StreamingContext context)
        {
            // Entries are re-added through AddCategory, so the All category must be serialized
            // first for each feed; GetObjectData writes from the menu lists, which FinishLoad
            // sorts with All first.
            Init();
            // read the messages from the serializer
            SerializationInfoEnumerator e = info.GetEnumerator();
            NewsCategory prevCategory = null;
            while (e.MoveNext())
            {
                NewsCategory category = (NewsCategory)e.Value;
                // filter out duplicates since string writers share the same instance
                if (category != prevCategory)
                {
                    prevCategory = category;
                    AddCategory(category);
                }                
            }
        }

        /// <summary>
        /// Method used when serializing
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            int i = 0;
            foreach (AspenFeed feed in AspenFeed.ProductionFeeds)
            {
                List<NewsCategory> categories = feedToMenuSet[feed.Number];
                if (categories != null && categories.Count > 0)
                {
                    foreach (NewsCategory category in categories)
                    {
                        // The running counter keeps names unique across feeds, since
                        // SerializationInfo does not allow duplicate names.
                        info.AddValue("NewsCategoryFactory" + (i++), category, typeof(NewsCategory));
                    }
                }
            }
        }
        /* end serialization handling */
    }
}
