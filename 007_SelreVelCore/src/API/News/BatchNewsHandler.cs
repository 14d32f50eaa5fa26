/*
 * Keeps a client's view of news in step with the server. At construction it asks for the index of
 * stories matching a category and a keyword filter. It then pulls headline information for those
 * IDs in batches of at most maxBatchSize, and afterwards forwards live notices about new, changed
 * and deleted stories. The public request methods only enqueue work on the core queue; the Do*
 * methods send the server requests, and replies come back through OnNewsResponse and OnNewsNotice.
 * Results reach the caller's handlers only through the dispatcher of objectToNotify, and Dispose
 * stops further handling by setting isDisposed and deregistering from the cache message handler.
 */
using System;
using System.Collections.Generic;
using System.Windows.Threading;

using SelreVel.Core.API.Main;
using SelreVel.Core.API.Util;
using SelreVel.Core.Msg.asapClientRqst;
using SelreVel.Core.Msg.asapServerResp;
using SelreVel.Core.Msg.asapNotice;
using SelreVel.Core.Util;

namespace SelreVel.Core.API.News {
  public class BatchNewsHandler : NewsMessageHandler, IAspenDisposable {

    /* -------- Members ------------------------------------------- */

    private DQDelegate RequestStoryIDDelegate;
    private DQDelegate RequestFeedIDDelegate;
    private DQDelegate RequestFeedNameDelegate;
    private NewsInformationEventHandler newsInformationEventHandler;
    private NewsBatchEventHandler newsBatchEventHandler;
    private NewsStoryEventHandler newsStoryEventHandler;
    private NewsDeletionEventHandler newsDeletionEventHandler;
    private CoreMain coreMain;
    private DispatcherObject objectToNotify;
    private bool isDisposed;
    private NewsCategory newsCategory;
    private NewsFilter newsFilter;
    private int maxBatchSize;
    /// <summary>
    /// Stays false until the first index reply, success or failure, has been handled; OnNewsNotice
    /// drops every notice before then.
    /// </summary>
    private bool receivedIndexResponse;
    /// <summary>
    /// Story IDs from the completed index; null whenever no batch sequence is running, which makes
    /// ProcessStoryInfoResponse ignore info replies.
    /// </summary>
    private IndexBuilder.StoryIDWithAttribute[] historicalStoryIDs;
    /// <summary>
    /// Position in historicalStoryIDs of the entry the next info reply is matched to; each info
    /// reply advances it by one.
    /// </summary>
    private int historicalCurrentResponseIndex;
    /// <summary>
    /// Last position included in the batch now requested; the batch is complete once
    /// historicalCurrentResponseIndex moves past it.
    /// </summary>
    private int historicalFinalBatchIndex;
    /// <summary>
    /// Story information gathered for the current batch; null until the first successful reply of a
    /// batch and again after SendNextHistorical hands it off.
    /// </summary>
    private List<StoryInformation> storyInfoBatchSet;
    private IndexBuilder indexBuilder;
    private StoryBuilder storyBuilder;
    private NewsNotifyBuilder newsNotifyBuilder;
    /// <summary>
    /// Marker text searched for in a received story body; when present, the story is delivered and
    /// then requested again.
    /// </summary>
    private const string PENDING_STORY_KLUDGE_STRING = "Waiting...";
    /// <summary>
    /// Upper bound for maxBatchSize; larger constructor arguments are cut down to it.
    /// </summary>
    public const int MAX_BATCH_SIZE_LIMIT = 255;

    /* -------- Construction -------------------------------------- */
    public BatchNewsHandler(NewsInformationEventHandler newsInformationEventHandler,
                            NewsBatchEventHandler newsBatchEventHandler, 
                            NewsStoryEventHandler newsStoryEventHandler,
                            NewsDeletionEventHandler newsDeletionEventHandler,
                            DispatcherObject objectToNotify,
                            NewsCategory newsCategory,
                            NewsFilter newsFilter, 
                            int maxBatchSize)
      : this(UberMgr.Instance.CoreMain,
             newsInformationEventHandler,
             newsBatchEventHandler,
             newsStoryEventHandler,
             newsDeletionEventHandler,
             objectToNotify,
             newsCategory, 
             newsFilter,
             maxBatchSize) {
    }

    /// <summary>
    /// Order matters here: DoInitialize at the end sends the index request at once and reads
    /// coreMain, newsCategory and newsFilter, so those must be set first.
    /// </summary>
    public BatchNewsHandler(CoreMain coreMain,
                            NewsInformationEventHandler newsInformationEventHandler,
                            NewsBatchEventHandler newsBatchEventHandler,
                            NewsStoryEventHandler newsStoryEventHandler,
                            NewsDeletionEventHandler newsDeletionEventHandler,
                            DispatcherObject objectToNotify,
                            NewsCategory newsCategory,
                            NewsFilter newsFilter,
                            int maxBatchSize) {
      
      this.coreMain = coreMain;
      // Passes OnNewsNotice and OnNewsResponse to the base class setup; they are where this class
      // handles server notices and responses.
      this.initMessageDelegates(OnNewsNotice, OnNewsResponse);
      // Delegates are created once and reused for every enqueue of the matching request.
      RequestStoryIDDelegate = new DQDelegate(DoRequestStoryID);
      RequestFeedIDDelegate = new DQDelegate(DoRequestFeedID);
      RequestFeedNameDelegate = new DQDelegate(DoRequestFeedName);
      this.newsInformationEventHandler = newsInformationEventHandler;
      this.newsBatchEventHandler = newsBatchEventHandler;
      this.newsStoryEventHandler = newsStoryEventHandler;
      this.newsDeletionEventHandler = newsDeletionEventHandler;
      this.objectToNotify = objectToNotify;
      this.newsCategory = newsCategory;
      this.newsFilter = newsFilter;
      this.newsNotifyBuilder = new NewsNotifyBuilder();
      this.maxBatchSize = maxBatchSize;
      // Example: 1000 becomes 255; only the upper bound is enforced, so 0 or a negative value is
      // kept as given.
      if (this.maxBatchSize > MAX_BATCH_SIZE_LIMIT) {
        this.maxBatchSize = MAX_BATCH_SIZE_LIMIT;
      }
      DoInitialize(this, null);
    }

    /* -------- Public properties ---------------------------------*/
    public NewsFilter NewsFilter {
      get { return newsFilter; }
    }

    public NewsCategory NewsCategory {
      get { return newsCategory; }
    }
    /* -------- Methods ------- ------------------------------------*/

    public void RequestStoryID(int storyID) {
      if (log.IsDebugEnabled) {
        log.Debug("RequestStoryID called with id " + storyID);
      }
      // Nothing is sent here; the boxed ID is queued and DoRequestStoryID sends the request when
      // the core queue runs it. ProcessNewsStoryResponse also uses this path to request a pending
      // story again.
      coreMain.CoreDQ.Enqueue(RequestStoryIDDelegate, this, (object) storyID);
    }

    public void RequestFeedID(int feedID) {
      if (log.IsDebugEnabled) {
        log.Debug("RequestFeedID called with id " + feedID);
      }
      coreMain.CoreDQ.Enqueue(RequestFeedIDDelegate, this, (object) feedID);
    }

    public void RequestFeedName(String storyName) {
      if (log.IsDebugEnabled) {
        log.Debug("RequestFeedName called with id " + storyName);
      }
      // Same queuing as RequestFeedID, but the numbered-story request is later built from the
      // string instead of a number.
      coreMain.CoreDQ.Enqueue(RequestFeedNameDelegate, this, (object)storyName);
    }
    
    /// <summary>
    /// BeginInvoke does not wait, so handlers run later on the dispatcher thread. The entries of
    /// parms are passed as the delegate's arguments, so parms must hold the sender first.
    /// </summary>
    private void InvokeControlDelegate(Delegate theDelegate, object[] parms) {
      this.objectToNotify.Dispatcher.BeginInvoke(theDelegate, DispatcherPriority.Normal, parms);
    }

    /* -------- Implementations -------------------*/

    /*
     * At startup we try to get a list of all the news in the index that
     * matches our category and keyword filtering.  This method initiates
     * the process.
     */
    private void DoInitialize(object sender, Object parms) {
      try {
        // A null category or filter falls back to the all-category and no-filter values, and the
        // fallbacks are stored, so the NewsCategory and NewsFilter properties return them
        // afterwards.
        if (newsCategory == null) {
          newsCategory = newsCategoryFactory.AllCategory();
        }
        if (newsFilter == null) {
          newsFilter = NewsFilter.NoFilter;
        }
        GetNewsIndexRqst req;
        // Without a filter the request carries no filter string and a third argument of 0;
        // otherwise it carries the filter's server string and 2.
        if (newsFilter.IsNoFilter) {
          req = new GetNewsIndexRqst(newsCategory.Code, -1, 0, this);
        }
        else {
          req = new GetNewsIndexRqst(newsCategory.Code, -1, 2, newsFilter.ServerFilterString, this);
        }
        coreMain.CMSendMsgToServer(req);
        // Dispose undoes this registration.
        coreMain.MyCacheMsgHandler.RegisterNewsHandler(this);
      }
      catch (Exception ex) {
        // A failure before the request is sent leaves receivedIndexResponse false, so every later
        // notice keeps being dropped.
        log.Error(ex, ex);
      }
    }

    /* 
     * If the story the user requests is in the middle of being updated, we'll 
     * get a message in the response for it.  
     */
    private void DoRequestStoryID(SelreVel.Core.API.Util.IAspenDisposable sender, object parms) {
      try 
      {
        // A handler disposed while the work was queued sends nothing.
        if (isDisposed) {
          return;
        }
        Int32 id = (Int32) parms;
        GetNewsStoryRqst rqst = new GetNewsStoryRqst(id, this);
        // Pointing the notify builder at this ID discards partial text for any earlier story, so
        // later notify notices are appended only for the story just requested.
        newsNotifyBuilder.ResetStoryID(id);
        coreMain.CMSendMsgToServer(rqst);
      }
      catch (Exception ex) {
        log.Error(ex, ex);
      }
    }

    private void DoRequestFeedID(SelreVel.Core.API.Util.IAspenDisposable sender, object parms) {
      try
       {
        if (isDisposed) {
          return;
        }
        GetNumberedStoryRqst req = new GetNumberedStoryRqst((Int32) parms, this);
        coreMain.CMSendMsgToServer(req); 
      }
      catch (Exception ex) {
        log.Error(ex, ex);
      }
    }

    private void DoRequestFeedName(SelreVel.Core.API.Util.IAspenDisposable sender, object parms) {
      try 
      {
        if (isDisposed) {
          return;
        }
        // The queued parameter is cast to a string, so only RequestFeedName may queue this
        // delegate.
        GetNumberedStoryRqst req = new GetNumberedStoryRqst((String) parms, this);
        coreMain.CMSendMsgToServer(req);
      }
      catch (Exception ex) {
        log.Error(ex, ex);
      }
    }

    private bool PassesCategoryFilter(NewsNotice newsNotice) {
      // Each category character is compared with the numeric Code as its char value; one match is
      // enough, and an empty set fails.
      foreach (Char cat in newsNotice.Categories) {
        if (cat == newsCategory.Code) {
          return true;
        }
      }
      return false;
    }

    private bool PassesKeywordFilter(NewsNotice newsNotice) {
      return newsFilter.SearchKeywords(newsNotice.Keywords);
    }

    private void OnNewsNotice(SelreVel.Core.API.Util.IAspenDisposable sender, object parms) {
      if (isDisposed) {
        return;
      }
      //We're not interested until after we get the first batch.
      if (!receivedIndexResponse) {
        return;
      }
      BaseServerNotice notice = parms as BaseServerNotice;
      if (log.IsDebugEnabled) {
        log.Debug("Got news notice: " + notice.ToDebugString());
      }
      switch (notice.NoticeType) {
        case NewsNotice.NEWS_NOTICE: {
            NewsNotice newsNotice = (NewsNotice) notice;
            //Always check for deleted stories
            int[] deletionIDs = newsNotice.DeletedStoryIDs;
            // A null array means no deletions; deletions are forwarded independently of the
            // category and keyword tests below.
            if (deletionIDs != null) {
              NewsDeletionEventArgs args1 = new NewsDeletionEventArgs(deletionIDs);
              InvokeControlDelegate(newsDeletionEventHandler, new Object[] { this, args1 });
            }
            //Also need to check for updated and new content
            if (PassesCategoryFilter(newsNotice) && PassesKeywordFilter(newsNotice)) {
              StoryInformation info = 
                new StoryInformation(newsNotice.StoryID, newsNotice.FeedID, newsNotice.StoryTime, newsNotice.Title, newsNotice.CharacterSet);
              NewsInformationEventArgs args2 = new NewsInformationEventArgs(info);
              InvokeControlDelegate(newsInformationEventHandler, new Object[] { this, args2 });
            }
            break;
          }
        // Delete notices carry only IDs and skip the filters entirely.
        case NewsNotice.NEWS_DELETE_NOTICE: {
            NewsDeleteNotice newsNotice = (NewsDeleteNotice) notice;
            int[] deletionIDs = newsNotice.DeletedStoryIDs;
            NewsDeletionEventArgs args1 = new NewsDeletionEventArgs(deletionIDs);
            InvokeControlDelegate(newsDeletionEventHandler, new Object[] { this, args1 });
            break;
          }
        case NewsNotifyNotice.NEWS_NOTIFY_NOTICE: {
            NewsNotifyNotice newsNotice = (NewsNotifyNotice) notice;
            // AppendData returns the whole text gathered so far, or null when the notice is for a
            // story other than the last one requested or carries no data.
            String story = newsNotifyBuilder.AppendData(newsNotice.StoryID, newsNotice.Story);
            if (story != null) {
              NewsStoryEventArgs xArgs = new NewsStoryEventArgs(newsNotice.StoryID, story);
              InvokeControlDelegate(newsStoryEventHandler, new Object[] { this, xArgs });
            }
            break;
          }
        // Unknown notice types are logged and otherwise ignored.
        default: 
          log.Warn("News notice not handled: " + notice);
          break;
      }
    }

    private void OnNewsResponse(SelreVel.Core.API.Util.IAspenDisposable sender, object parms) {
      if (isDisposed) {
        return;
      }
      BaseServerSynchResp resp = parms as BaseServerSynchResp;
      if (log.IsDebugEnabled) {
        log.Debug("Got news response ToDebugString: " + resp.ToDebugString());
      }
      // Dispatch goes by the service of the originating request; single and multi story info
      // replies share one handler because both arrive as GetStoryInfoResp.
      switch (resp.Rqst.Service) {
        case SelreVel.Core.Service.NEWS_INDEX_SERVICE:
          ProcessNewsIndexResponse((GetNewsIndexResp) resp);
          break;
        case SelreVel.Core.Service.NEWS_STORY_SERVICE:
          ProcessNewsStoryResponse((GetNewsStoryResp) resp);
          break;
        case SelreVel.Core.Service.NEWS_NUMBERED_STORY_SERVICE:
          ProcessNumberedStoryResponse((GetNumberedStoryResp) resp);
          break;
        case SelreVel.Core.Service.NEWS_STORY_INFO_SERVICE:
        case SelreVel.Core.Service.NEWS_MULTI_STORY_INFO_SERVICE:
          ProcessStoryInfoResponse((GetStoryInfoResp) resp);
          break;
        default: 
          log.Error("Unhandled news response: " + resp);
          break;
      }
    }

    /* A set up process used for sending historical batches.  Each batch
     * is set to a max size, but we don't want an index out of bounds exception
     */
    private void RequestNextHistorical() {
      // Example with maxBatchSize 100 and 250 IDs: batches cover 0..99, then 100..199, then
      // 200..249 after clamping. At 250 the final index clamps to 249, falls below the current
      // index, and the sequence ends. An empty index ends it at once, since -1 is below 0.
      historicalFinalBatchIndex = historicalCurrentResponseIndex + maxBatchSize - 1;
      if (historicalFinalBatchIndex >= historicalStoryIDs.Length) {
        historicalFinalBatchIndex = historicalStoryIDs.Length - 1;
      }
      if (historicalFinalBatchIndex < historicalCurrentResponseIndex) {
        //That's it folks!
        this.historicalStoryIDs = null;
      }
      else {
        // This local array shadows the field; it holds only this batch's IDs and is sent as one
        // info request.
        int[] historicalStoryIDs = new int[historicalFinalBatchIndex - historicalCurrentResponseIndex + 1];
        for (int i = historicalCurrentResponseIndex; i <= historicalFinalBatchIndex; i++) {
          historicalStoryIDs[i - historicalCurrentResponseIndex] = 
            this.historicalStoryIDs[i].StoryID;
        }
        GetStoryInfoRqst infoReq = new GetStoryInfoRqst(historicalStoryIDs, this);
        coreMain.CMSendMsgToServer(infoReq);
      }     
    }

    /*
     * If we have data, package it up and send it to the waiting 
     * event handler.
     */
    private void SendNextHistorical() {
      // Nothing is sent when no reply in the batch succeeded; clearing the list afterwards makes
      // the next batch start a new one.
      if (storyInfoBatchSet != null) {
        NewsBatchArgs nba = new NewsBatchArgs(storyInfoBatchSet);
        InvokeControlDelegate(newsBatchEventHandler, new Object[] { this, nba });
        storyInfoBatchSet = null;
      }
    }

    /*
     * This is the response to the index request, the list of news
     * that match our shortcut and keyword criteria.  This is just the index,
     * so we don't yet have the actual story headline, that comes later.
     */
    private void ProcessNewsIndexResponse(GetNewsIndexResp resp) {
      try {
        // Set even on failure, so live notices are handled either way.
        receivedIndexResponse = true;
        if (!resp.wasSuccessful()) {
          // On failure the batch handler gets a NewsBatchArgs with Success false and no list.
          NewsBatchArgs nba = new NewsBatchArgs();
          InvokeControlDelegate(newsBatchEventHandler, new Object[] { this, nba });
          indexBuilder = null;
        }
        else {
          // An index can arrive over several responses; the builder is kept while replies belong
          // to the same request object and is replaced, dropping its partial data, when another
          // request's reply arrives.
          if (indexBuilder == null || !indexBuilder.RequestMatches(resp.Rqst)) {
            indexBuilder = new IndexBuilder(resp.Rqst);
          }
          // True only once the last segment is in; the decoded IDs then start the batched info
          // requests and the builder is released.
          if (indexBuilder.AddNextMessage(resp)) {
            this.historicalStoryIDs = indexBuilder.StoryIDSet;
            RequestNextHistorical();
            indexBuilder = null;
          }
        }
      }
      catch (Exception ex) {
        // Any exception, including the size checks IndexBuilder throws, abandons both the partial
        // index and any running batch sequence.
        log.Error(ex, ex);
        indexBuilder = null;
        historicalStoryIDs = null;
      }
    }

    /*
     * Get the actual story content.  This process is iterated until we've done all stories in the
     * index.  Each time we get a story, we send it to the event handler (at the batch level) to notify
     * our client.
     */
    private void ProcessStoryInfoResponse(GetStoryInfoResp resp) {
      try {
        // Info replies arriving when no sequence is running are ignored.
        if (historicalStoryIDs == null) {
          return;
        }
        //Even with failures, we need to increment this to process the next item in the index
        IndexBuilder.StoryIDWithAttribute sidNa = historicalStoryIDs[historicalCurrentResponseIndex++];
        if (resp.wasSuccessful()) {
          StoryInformation info =
            new StoryInformation(sidNa.StoryID, resp.FeedID, resp.StoryTime,  resp.Title, resp.CharacterSet);
          if (storyInfoBatchSet == null) {
            storyInfoBatchSet = new List<StoryInformation>();
          }
          storyInfoBatchSet.Add(info);
        }
        else {
          // A failed reply flushes what the batch gathered so far and ends the whole sequence, so
          // later batches are never requested.
          SendNextHistorical();
          historicalStoryIDs = null;
          return;
        }
        // Example with a batch covering 0..99: the reply that moves the index to 100 sends the
        // batch and requests the one starting at 100.
        if (historicalCurrentResponseIndex > historicalFinalBatchIndex) {
          SendNextHistorical();
          RequestNextHistorical();
        }
      }
      catch (Exception ex) {
        log.Error(ex, ex);
        historicalStoryIDs = null;
      }
    }

    private void ProcessNewsStoryResponse(GetNewsStoryResp resp) {
      try {
        // A failed story reply is reported with ID -1, not the requested ID.
        if (!resp.wasSuccessful()) {
          NewsStoryEventArgs xArgs = new NewsStoryEventArgs(-1);
          InvokeControlDelegate(newsStoryEventHandler, new Object[] { this, xArgs });
          storyBuilder = null;
        }
        else {
          // Same reuse rule as the index builder: replies are combined only while they belong to
          // one request object.
          if (storyBuilder == null || !storyBuilder.RequestMatches(resp.Rqst)) {
            storyBuilder = new StoryBuilder(resp.Rqst);
          }
          if (storyBuilder.AddNextMessage(resp)) {
            int storyID = ((GetNewsStoryRqst) resp.Rqst).StoryID;
            NewsStoryEventArgs xArgs = 
              new NewsStoryEventArgs(storyID, storyBuilder.UncompressedStory);
            InvokeControlDelegate(newsStoryEventHandler, new Object[] { this, xArgs });
            // After delivery, a body containing the pending marker queues a new request for the
            // same ID, so the handler may receive that story more than once.
            if (storyBuilder.UncompressedStory.IndexOf(PENDING_STORY_KLUDGE_STRING) >= 0) {
              RequestStoryID(storyID);
            }
            // Cleared after completion, so the next reply always starts a new builder.
            storyBuilder = null;
          }
        }
      }
      catch (Exception ex) {
        log.Error(ex, ex);
        storyBuilder = null;
      }
    }

    private void ProcessNumberedStoryResponse(GetNumberedStoryResp resp) {
      try {
        if (!resp.wasSuccessful()) {
          // Failure is reported under the request's FeedID.
          NewsStoryEventArgs xArgs = new NewsStoryEventArgs(((GetNumberedStoryRqst)resp.Rqst).FeedID);
          InvokeControlDelegate(newsStoryEventHandler, new Object[] { this, xArgs });
          storyBuilder = null;
        }
        else {
          if (storyBuilder == null || !storyBuilder.RequestMatches(resp.Rqst)) {
            storyBuilder = new StoryBuilder(resp.Rqst);
          }
          if (storyBuilder.AddNextMessage(resp)) {
            int feedID = ((GetNumberedStoryRqst)resp.Rqst).FeedID;
            NewsStoryEventArgs xArgs =
              new NewsStoryEventArgs(feedID, storyBuilder.UncompressedStory);
            InvokeControlDelegate(newsStoryEventHandler, new Object[] { this, xArgs });
            // A pending body queues a new request through RequestFeedID with the same FeedID.
            if (storyBuilder.UncompressedStory.IndexOf(PENDING_STORY_KLUDGE_STRING) >=0 ) {
              RequestFeedID(feedID);
            }
            storyBuilder = null;
          }
        }
      }
      catch (Exception ex) {
        log.Error(ex, ex);
        storyBuilder = null;
      }
    }

    /*
     * Shut this down hard.  Remove response and notice dispatch
     * interest at the CoreMain level.
     */
    public void Dispose() {
      // Repeated calls do nothing; once isDisposed is set, queued Do* work and incoming notices
      // and responses return early.
      if (isDisposed) {
          return;
      }
      isDisposed = true;
      coreMain.MyCacheMsgHandler.DeregisterNewsHandler(this);
    }

    public bool IsDisposed {
      get { return isDisposed; }
    }

    /* ---------- News Notify BuilderClass ---------- */
    internal class NewsNotifyBuilder {
      Int32 storyID;
      Char[] storyBody;

      internal NewsNotifyBuilder() {
        // Starting at -1 means notify data is ignored until a story is requested, unless a notice
        // carries ID -1 itself.
        ResetStoryID(-1);
      }

      internal String AppendData(int storyID, Char[] newData) {
        // Example: after ResetStoryID(5), chunks "ab" then "cd" for story 5 return "ab" and then
        // "abcd"; a chunk for story 6 returns null and changes nothing.
        if (storyID != this.storyID || newData == null || newData.Length == 0) {
          return null;
        }
        // Each call copies the old text and the new chunk into a fresh array, so every append
        // costs the full accumulated length.
        Char[] newStory = new Char[storyBody.Length + newData.Length];
        for (int i = 0; i < storyBody.Length; i++) {
          newStory[i] = storyBody[i];
        }
        for (int i = 0; i < newData.Length; i++) {
          newStory[storyBody.Length + i] = newData[i];
        }
        storyBody = newStory;
        return new String(storyBody);
      }

      internal void ResetStoryID(int storyID) {
        this.storyID = storyID;
        storyBody = "".ToCharArray();
      }
    }
  }
}
