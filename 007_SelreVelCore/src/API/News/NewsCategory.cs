/*
 * Describes one news category, with its feed, menu text, numeric code and list of shortcut
 * strings, and supports custom serialization. GetObjectData writes a version number and all four
 * fields under fixed keys, storing the feed as its number. The private deserialization constructor
 * reads the fields back and resolves the feed through AspenFeed.getFeed; it does not read the
 * version.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

using SelreVel.Core.API.Util;

namespace SelreVel.Core.API.News {
  [Serializable]
  public class NewsCategory : ISerializable {
    private int code;
    private String menuString;
    private AspenFeed feed;
    private List<String> shortcuts;
    private const int version = 1;
    private const String SERIALIZE_VERSION_STR = "newsCategoryVersion";
    private const String SERIALIZE_CODE_STR = "newsCode";
    private const String SERIALIZE_MENUSTRING_STR = "newsMenuString";
    private const String SERIALIZE_FEED_STR = "newsFeed";
    private const String SERIALIZE_SHORTCUTS_STR = "newsShortcuts";

    internal NewsCategory(AspenFeed feed, 
                          String menuString,
                          int code,
                          List<String> shortcuts) {
      this.feed = feed;
      this.menuString = menuString;
      this.code = code;
      // The given list is copied, so later changes to the caller's list leave the category
      // unchanged.
      this.shortcuts = new List<String>(shortcuts);
    }

    public int Code {
      get { return code; }
    }

    public String MenuString {
      get { return menuString; }
    }

    /// <summary>
    /// Returns the live list, so callers can change the category's shortcuts directly.
    /// </summary>
    public List<String> Shortcuts {
      get { return shortcuts; }
    }

    internal AspenFeed Feed {
      get { return feed; }
    }

    internal void AddShortcut(String shortcut) {
      shortcuts.Add(shortcut);
    }

    #region Serialization Methods
    /// <summary>
    /// Key names must match those written by GetObjectData, or reading fails.
    /// </summary>
    private NewsCategory(SerializationInfo info, StreamingContext context) {
      code = info.GetInt32(SERIALIZE_CODE_STR);
      menuString = info.GetString(SERIALIZE_MENUSTRING_STR);
      feed = AspenFeed.getFeed(info.GetInt32(SERIALIZE_FEED_STR));
      shortcuts = (List<String>) info.GetValue(SERIALIZE_SHORTCUTS_STR, typeof(List<String>));
    }

    public void GetObjectData(SerializationInfo info, StreamingContext context) {
      info.AddValue(SERIALIZE_VERSION_STR, version);
      info.AddValue(SERIALIZE_CODE_STR, code);
      info.AddValue(SERIALIZE_MENUSTRING_STR, menuString);
      info.AddValue(SERIALIZE_FEED_STR, feed.Number);
      info.AddValue(SERIALIZE_SHORTCUTS_STR, shortcuts);
    }
    #endregion

    public override String ToString() {
      return menuString + " : " + code;
    }
  }
}
