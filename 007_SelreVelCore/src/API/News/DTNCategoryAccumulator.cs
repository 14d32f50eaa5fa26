/*
 * Collects news category rows from a series of category responses into NewsCategory objects. The
 * first successful response supplies only the expected row count, and each later response adds one
 * row. A code seen before gains the row's name as a shortcut, while a new code becomes a category
 * with that name as its menu string. AddMessage returns true once the caller should stop feeding
 * it, and Categories then yields the result list.
 */
using System;
using System.Collections.Generic;

using SelreVel.Core.API.Util;
using SelreVel.Core.Msg.asapServerResp;

namespace SelreVel.Core.API.News {
  class DTNCategoryAccumulator {

    private static readonly SelreVel.Logging.ILog log = SelreVel.Logging.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    private IDictionary<int, NewsCategory> categories;
    private bool firstMessage;
    private int expectedMessages;
    private int currentMessage;
    private List<NewsCategory> cachedCategories;

    internal DTNCategoryAccumulator() {
      categories = new Dictionary<int, NewsCategory>();
      firstMessage = true;
    }

    /// <summary>
    /// Returns true if all expected categories have arrived
    /// </summary>
    /// <param name="resp"></param>
    /// <returns></returns>
    internal bool AddMessage(GetDTNNewsCategoriesResp resp) {
      try {
        if (!resp.wasSuccessful()) {
          // A failed response ends accumulation at once, keeping the categories gathered so far.
          return true;
        }
        if (firstMessage) {
          firstMessage = false;
          expectedMessages = resp.TotalEntries;
          // Example: TotalEntries 3 returns false here, then false, false and true for the three
          // rows; TotalEntries 0 finishes at once.
          return expectedMessages == 0;
        }
        NewsCategory existing = null;
        if (categories.TryGetValue(resp.Category, out existing)) {
          existing.AddShortcut(resp.Name);
        }
        else {
          NewsCategory cat = new NewsCategory(AspenFeed.DTN,
                                              resp.Name,
                                              resp.Category,
                                              new List<String>());
          categories.Add(cat.Code, cat);
        }
        // Finishes when the counted rows match TotalEntries.
        return ++currentMessage == expectedMessages;
      }
      catch (Exception ex) {
        log.Error(ex);
      }
      // Returning true after an exception also stops accumulation.
      return true; //oops
    }

    internal List<NewsCategory> Categories {
      get {
        // Built once and cached, so rows added after the first read are not reflected.
        if (cachedCategories == null) {
          cachedCategories = new List<NewsCategory>(categories.Values);
          //Move our default category to the top of the list.
          for (int i = 0; i < cachedCategories.Count; i++) {
            NewsCategory cat = cachedCategories[i];
            // Only the first category with code 0 moves to the front; the rest keep dictionary
            // order.
            if (cat.Code == 0) {
              cachedCategories.Remove(cat);
              cachedCategories.Insert(0, cat);
              break;
            }
          }
        }
        return cachedCategories;
      }
    }
  }
}
