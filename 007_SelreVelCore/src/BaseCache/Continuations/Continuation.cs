/*
 * Builds one continuous bar series for a continuation symbol of the form prefix'C, a rule digit,
 * optional month codes and an optional forward count, by stitching bars from a sequence of monthly
 * contracts. Parsing a symbol (or SetParameters) fixes the prefix, rollover rule, selected month
 * codes and forward count, and rebuilds the lookup symbol. A bar request generates contract
 * symbols month by month up to a horizon, finds and watches each contract, and queues the request
 * until every contract reports WATCHING. The request is then fanned out to each distinct contract,
 * and when the last reply for it arrives RebuildBarCache splices the contracts' bars at their
 * rollover dates into one cache per bar width. A pseudo instrument found from the prefix supplies
 * description, instrument data and state, and later live bars and apply requests are routed by
 * date through instList.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections;
using System.Collections.Generic;

using SelreVel.Core.BaseCache.Instruments;
using SelreVel.Core.API.TimeServices;

using SelreVel.Core.API.Util;
using SelreVel.Core.API.Main;
using SelreVel.Core.API.GlobalEvent;
using SelreVel.Core.API.Instruments;
using SelreVel.Core.API.ServerConnection;
using SelreVel.Core.BaseCache.BarCacheHandler;
using SelreVel.Core.API.BarCaches;

using SelreVel.Logging;
using System.Reflection;
using SelreVel.Core.API.TSC;
using SelreVel.Core.Msg.asapClientRqst;

namespace SelreVel.Core.BaseCache.Continuations {
/// <summary>
/// Acts as an instrument to its own watchers (through BaseInst) and at the same time as a bar cache
/// and instrument watcher of the pseudo instrument and of every contract it stitches together.
/// </summary>
internal class Continuation : BaseInst, IBarCacheWatcher, IInstrumentWatcher {
    /// <summary>
    /// Each alphabet has 12 characters, and MonthNumToMonthCode reads position month-1, so the
    /// first character is the code for month 1 and the last for month 12.
    /// </summary>
    static public string STANDARD_MONTH_CODES = "FGHJKMNQUVXZ";
    static public string GLOBEX_MONTH_CODES   = "ABCDEILOPRST";
    static public string KSE_MONTH_CODES      = "123456789ABC";

    /// <summary>
    /// Loaded once by the first constructor that finds LocalizedContinuationRule empty, then shared
    /// by every instance; Description appends these before the rule number, month codes and forward
    /// count.
    /// </summary>
    private static string LocalizedContinuationRule = "";
    private static string LocalizedMonthCodes = "";
    private static string LocalizedFwd = "";

    protected static readonly ILog log= LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// Only symbol and expiration are watched on each contract, which is what SetWatchingFields
    /// later compares against the guessed entry.
    /// </summary>
    private static InstField[] requiredContInstFields= {InstField.SYMBOL, InstField.EXPIRE};
    /// <summary>
    /// The greedy prefix makes the last 'C with a rule digit the split point, and the match is not
    /// anchored at the end, so trailing characters outside the month alphabet are ignored; for
    /// example "CL'C2FG1" gives prefix CL, rule 2, mcode FG and fwd 1, and matching is
    /// case-insensitive so mcode may be lowercase.
    /// </summary>
    private static readonly Regex stdReg =
        new Regex("(?<prefix>.+)'[C](?<rule>[1-9])(?<mcode>[" + STANDARD_MONTH_CODES + "]*)(?<fwd>[0-9]*)", RegexOptions.IgnoreCase);

    /// <summary>
    /// Same layout as stdReg but with the Globex month alphabet, so "X'C1AB" gives mcode AB where
    /// stdReg would give an empty mcode and ignore the letters.
    /// </summary>
    private static readonly Regex globexReg =
        new Regex("(?<prefix>.+)'[C](?<rule>[1-9])(?<mcode>[" + GLOBEX_MONTH_CODES + "]*)(?<fwd>[0-9]*)", RegexOptions.IgnoreCase);

    // Selects either standard or globex
    private static readonly Regex globexOrStdReg =
        new Regex("(?<prefix>.+)'[C](?<rule>[1-9])(?<mcode>[" + STANDARD_MONTH_CODES + GLOBEX_MONTH_CODES + "]*)(?<fwd>[0-9]*)", RegexOptions.IgnoreCase);

    /// <summary>
    /// Used only for the quick check in BasicMatch: the suffix is everything after 'C and the rule
    /// digit, and a '-' anywhere in it makes BasicMatch reject the symbol.
    /// </summary>
    private static readonly Regex continuationReg =
        new Regex("(.+)'C[1-9](?<suffix>.*)", RegexOptions.IgnoreCase);

    /// <summary>
    /// The KSE month alphabet contains digits 1-9, so the forward group has to start with 0 to be
    /// told apart; for "K'C1305" the mcode run stops at the 0, giving mcode "3" and fwd "05", while
    /// "K'C135" gives mcode "135" and no fwd.
    /// </summary>
    private static readonly Regex kseReg =
        new Regex("(?<prefix>.+)'[C](?<rule>[1-9])(?<mcode>[" + KSE_MONTH_CODES + "]*)(?<fwd>0[0-9]*)*", RegexOptions.IgnoreCase);

    /// <summary>
    /// One pending bar request: symReqId is the id a contract instrument returned for its part, and
    /// myReqId is the id handed back to the original caller, equal to symReqId for the top-level
    /// entry built in DoBarRequest.
    /// </summary>
    internal class BarRequest {
        int symReqId;
        int myReqId;
        DateTime startDate;
        DateTime endDate;
        BarWindowState barWindowState;
        PrimitiveBarWidth pbw;
        IBarCacheWatcher tsc;

        internal BarRequest(int symReqId, int myReqId, DateTime startDate, DateTime endDate,
                            BarWindowState barWindowState, PrimitiveBarWidth pbw,
                            IBarCacheWatcher tsc) {
            this.symReqId = symReqId;
            this.myReqId = myReqId;
            this.startDate = startDate;
            this.endDate = endDate;
            this.barWindowState = barWindowState;
            this.pbw = pbw;
            this.tsc = tsc;
        }

        internal int MyReqId {
            get { return myReqId; }
        }

        internal DateTime StartDate {
            get { return startDate; }
        }

        internal DateTime EndDate {
            get { return endDate; }
        }

        internal BarWindowState BarWindow {
            get { return barWindowState; }
        }

        internal PrimitiveBarWidth PBW {
            get { return pbw; }
        }

        internal IBarCacheWatcher TSC {
            get { return tsc; }
        }

        /// <summary>
        /// Equality looks only at myReqId, so every per-contract sub-request created from the same
        /// caller request compares equal; HandleBarCacheRequestSatisfied relies on this with
        /// Values.Contains to tell whether siblings are still outstanding.
        /// </summary>
        public override bool Equals(Object obj) {
            BarRequest req = obj as BarRequest;
            return req != null && req.myReqId == myReqId;
        }

        public override int GetHashCode() {
            return base.GetHashCode();
        }

        /// <summary>
        /// BarWindow is tested for null because plain RequestBars requests carry no window state.
        /// </summary>
        public override String ToString() {
            return "SymReqId:" + symReqId.ToString() + ", MyReqId:" + myReqId.ToString() + ", St:" +
                   startDate.ToString() + ", End:" + endDate.ToString() +
                   (BarWindow == null ? "" : ", BarWindow:" + barWindowState.ToString()) +
                   ", PBW:" + pbw.ToString();
        }
    }

    /// <summary>
    /// Chooses the regex in MatchSymbol, the month alphabet in GetDefaultMonthCodes and the
    /// contract symbol layout in BuildSymbol; Unknown is replaced from the connected feed, and
    /// StandardOrGlobex is narrowed to Standard or Globex once month codes are seen.
    /// </summary>
    public enum SymbologyType {Standard, Globex, KSE, BridgeEquities, Bloomberg,
                                    StandardOrGlobex, Standard2Yr, Globex2Yr, Unknown};

    /// <summary>
    /// Passing Unknown makes the main constructor derive the symbology from the current connection.
    /// </summary>
    internal Continuation(CoreMain coreMain) : this(coreMain, Continuation.SymbologyType.Unknown) {

    }

    /// <summary>
    /// Only creates empty state: symbol lists, request tables, six empty bar caches and the
    /// delegates; nothing is found or watched and no global events are registered until a bar
    /// request or StartWatching arrives.
    /// </summary>
    internal Continuation(CoreMain coreMain, Continuation.SymbologyType symbologyType) : base(coreMain) {
        if (symbologyType == Continuation.SymbologyType.Unknown) {
            this.symbologyType = GetSymbologyTypeFromFeed(coreMain.ConInfo);
        } else {
            this.symbologyType = symbologyType;
        }

        // This is the width RequiresBarWidth reports; RequestSymbolListBars overwrites it with the
        // width of each request it dispatches.
        this.pbw = PrimitiveBarWidth.DAILY;

        symbolList= new List<SymbolListEntry>();
        notFoundSymbols= new List<SymbolListEntry>();
        // Starting from the empty list means FindInstEntryIndexOnDate returns -1, and routing
        // falls back to the pseudo instrument, until the first rebuild.
        instList= BarCacheEventArgs.EmptyInstList;
        outstandingRqstIds= new Dictionary<int,BarRequest>();
        outstandingRequests= new Queue<BarRequest>();

        timeAndSalesCache= new BarCache(coreMain, PrimitiveBarWidth.TIME_AND_SALES);
        zeroMinuteCache= new BarCache(coreMain, PrimitiveBarWidth.ZERO_MINUTE);
        
        oneMinuteCache= new BarCache(coreMain, BarWidthVal.OneMinuteBarWidth);
        fifteenMinuteCache= new BarCache(coreMain, BarWidthVal.FifteenMinuteBarWidth);
        fiveMinuteCache= new BarCache(coreMain, BarWidthVal.FiveMinuteBarWidth);

        dailyCache=new BarCache(coreMain, BarWidthVal.DailyBarWidth);

        cacheMsgHandler = coreMain.MyCacheMsgHandler;
        // Events about the pseudo instrument and about every contract watched through instHandler
        // arrive in OnInstChanged, which separates them by reference.
        instHandler= new InstrumentHandler(new InstEventHandler(OnInstChanged), this);
        barCacheDelegate= new DQDelegate(OnBarCacheChanged);
        instEventDelegate= new DQDelegate(OnInstrumentEvent);
        ConnectionInfoChangedDelegate= new DQDelegate(OnConnectionChanged);
        GlobalVariableChangedDelegate = new DQDelegate(onGlobalVariableChanged);
        RolloverRuleChangedDelegate = new DQDelegate(OnRolloverRuleChanged);

        // The static strings are filled only while still empty, so later instances reuse the first
        // lookup.
        if (LocalizedContinuationRule.Length == 0) {
            LocalizedContinuationRule = CoreMain.GetLocalizedString("Continuation.ContinuationRule");
            LocalizedMonthCodes = CoreMain.GetLocalizedString("Continuation.MonthCodes");
            LocalizedFwd = CoreMain.GetLocalizedString("Continuation.Fwd");
        }
    }

    /// <summary>
    /// Guarded by the flag so that the repeated calls from DoBarRequest register the three handlers
    /// only once per registration cycle.
    /// </summary>
    void RegisterForGlobalEvents() {
        if (!registeredForGlobalEvents) {
            coreMain.GlobalEvents.Register(this, GlobalEvents.EventVals.CONNECTION, ConnectionInfoChangedDelegate);
            coreMain.GlobalEvents.Register(this, GlobalEvents.EventVals.GLOBAL_VARIABLES, GlobalVariableChangedDelegate);
            coreMain.GlobalEvents.Register(this, GlobalEvents.EventVals.CONTINUATION_RULES, RolloverRuleChangedDelegate);
            registeredForGlobalEvents = true;
            if (log.IsDebugEnabled) {
                log.Debug("RegisterForGlobalEvents: " + ToString());
            }
        }
    }
    /// <summary>
    /// DeregisterAll drops all three registrations at once; the flag is cleared so a later bar
    /// request registers them again.
    /// </summary>
    void DeRegisterForGlobalEvents() {
        if (registeredForGlobalEvents) {
            coreMain.GlobalEvents.DeregisterAll(this);
            registeredForGlobalEvents = false;
            if (log.IsDebugEnabled) {
                log.Debug("DeRegisterForGlobalEvents: " + ToString());
            }
        }
    }

    /// <summary>
    /// Disconnected and unrecognised feeds both give Standard, BRIDGE gives BridgeEquities, and
    /// COMSTOCK gives StandardOrGlobex, which SetMCodesAndSymbologyType later resolves from the
    /// month codes; Unknown is never returned.
    /// </summary>
    static Continuation.SymbologyType GetSymbologyTypeFromFeed(ConnectionInfo conInfo) {
        if (!conInfo.SocketConnected) {
            return SymbologyType.Standard;
        }

        if (conInfo.ConnectedServerInfo.Feed == global::SelreVel.Core.API.Util.AspenFeed.BRIDGE) {
            return SymbologyType.BridgeEquities;
        } else if (conInfo.ConnectedServerInfo.Feed == global::SelreVel.Core.API.Util.AspenFeed.COMSTOCK) {
            return SymbologyType.StandardOrGlobex;
        }

        return SymbologyType.Standard;
    }

    /// <summary>
    /// Root symbol before 'C, stored uppercase unless it mixes cases (see SetPrefix).
    /// </summary>
    private string prefix;
    /// <summary>
    /// True when the month codes came from the rollover rule instead of the symbol; such codes are
    /// then left out of the lookup symbol and description.
    /// </summary>
    private bool usingRolloverRuleMonthCodes;
    private bool usingRolloverRuleConsForward;
    /// <summary>
    /// Number of contracts ahead of the front one whose bars are used; 0 means the front contract
    /// (see the loop start in RebuildBarCache).
    /// </summary>
    private int consForward;
    private RolloverRules rolloverRule;
    private SymbologyType symbologyType;

    private CacheMsgHandler cacheMsgHandler;
    private InstrumentHandler instHandler;
    /// <summary>
    /// Keyed by the id each contract returned; while this holds anything, live bar and replace
    /// events are ignored and the next queued request is not sent.
    /// </summary>
    private IDictionary<int, BarRequest> outstandingRqstIds;
    /// <summary>
    /// Caller requests wait here until every contract in symbolList is WATCHING;
    /// RequestSymbolListBars sends one at a time.
    /// </summary>
    private Queue<BarRequest> outstandingRequests;
    /// <summary>
    /// Candidate contracts in ascending month order; entries whose instrument reports NOT_FOUND are
    /// moved to notFoundSymbols, where OnInstChanged keeps watching for them to recover.
    /// </summary>
    private List<SymbolListEntry> symbolList;
    private List<SymbolListEntry> notFoundSymbols;
    /// <summary>
    /// Date-ordered result of the last rebuild; each entry's DateOfLastBar decides which contract a
    /// given time belongs to.
    /// </summary>
    private InstEntry[] instList;
    /// <summary>
    /// Start month of the current symbol list; DeregisterSymbolList resets it to MaxValue so the
    /// next DoBarRequest rebuilds the list.
    /// </summary>
    private DateTime earliestStartTime;
    private BaseInst pseudoInst;
    private PrimitiveBarWidth pbw;
    private BarRequest lastBarRequest;
    /// <summary>
    /// Counts DoLastBarRequest replays whose completion must also be broadcast to all watchers as a
    /// REPLACE event.
    /// </summary>
    private int numReplaceEventsToSend;
    /// <summary>
    /// Together with latestDateRequested this holds the union of all ranges requested, which
    /// DoLastBarRequest replays and RebuildBarCache uses as its stopping point.
    /// </summary>
    private DateTime earliestDateRequested= DateTime.MaxValue;
    private DateTime latestDateRequested= DateTime.MinValue;
    /// <summary>
    /// End times later than today's UTC date plus this many days are clamped in DoBarRequest.
    /// </summary>
    private const int MAX_DAYS_IN_FUTURE= 2;

    internal string Prefix {
        get { return prefix; }
    }

    /// <summary>
    /// Case is kept only when the prefix has both lower and upper case letters: "es" and "ES1"
    /// become "ES" and "ES1" in upper case, while "Es" stays "Es"; digits and symbols count as
    /// neither.
    /// </summary>
    void SetPrefix(string prefix) {
        bool gotLower = false;
        bool gotUpper = false;

        // Capitals only mixed case is allowed for techs. All caps is like prior behaviour.
        for (int i = 0; i < prefix.Length; i++) {
            if (Char.IsLower(prefix, i)) {
                gotLower = true;
            } else if (Char.IsUpper(prefix, i)) {
                gotUpper = true;
            }
        }

        if (!gotUpper || !gotLower) { // Didn't find both lower and upper case chars.
            this.prefix = prefix.ToUpper();
        } else {
            this.prefix = prefix;
        }
    }

    /// <summary>
    /// Uppercase codes from the current alphabet that BuildSymbol accepts; set only by
    /// SetMCodesAndSymbologyType.
    /// </summary>
    string monthCodes= "";
    internal string MonthCodes { get { return monthCodes; } }

    internal int ConsForward    { get { return consForward; } }
    internal RolloverRules Rollover { get { return rolloverRule; } }

    public SymbologyType SymbolType { get { return symbologyType; } }

    /// <summary>
    /// Returns the lookup symbol built by ParseMatch or SetParameters, or the raw text when
    /// ParseSymbol failed.
    /// </summary>
    public override string Symbol {
        get { return LookupSymbol; }
    }

    /// <summary>
    /// Uses the pseudo instrument's description when it has a non-empty one, otherwise the prefix;
    /// for prefix CL, rule 2, month codes FG taken from the symbol and forward 1 it yields "CL",
    /// the localized rule text and 2, the localized month text and FG, then the localized forward
    /// text and 1.
    /// </summary>
    public override string Description {
        get {
            string description = this.prefix;
            if (pseudoInst != null && pseudoInst.Description != null && pseudoInst.Description.Length > 0) {
                description = pseudoInst.Description;
            }
            return description + " " + LocalizedContinuationRule + rolloverRule.RuleNum.ToString() +
                                       (usingRolloverRuleMonthCodes ? "" : " " + LocalizedMonthCodes + this.monthCodes.ToString()) +
                                       (usingRolloverRuleConsForward || consForward == 0 ? "" : " " + LocalizedFwd + consForward.ToString());
        }
    }

    /// <summary>
    /// Rebuilds the canonical symbol so that it parses back to the same settings: prefix CL, rule
    /// 2, codes FG from the symbol and explicit forward 1 give "CL'C2FG1", while rule-derived codes
    /// or a forward of 0 are left out, giving "CL'C2".
    /// </summary>
    string BuildLookupSymbol() {
        StringBuilder sb= new StringBuilder(prefix+"'C"+rolloverRule.RuleNum.ToString());
        if (!usingRolloverRuleMonthCodes) {
            sb.Append(monthCodes);
        }
        if (!usingRolloverRuleConsForward && consForward > 0) {
            sb.Append(consForward.ToString());
        }
        return sb.ToString();
    }

    /// <summary>
    /// A cheap pre-check before the symbology-specific regex: "ES'C1H" passes, "ES'C1H-X" fails
    /// because its suffix contains '-', and text without 'C followed by 1-9 fails.
    /// </summary>
    internal static bool BasicMatch(string symbol) {
        Match thisMatch= continuationReg.Match(symbol);

        if (thisMatch.Success && thisMatch.Groups["suffix"].Value.IndexOf("-")>=0) {
            return false;
        }
        return thisMatch.Success;
    }

    /// <summary>
    /// A null symbol is treated as empty and fails BasicMatch; an Unknown symbolType is resolved
    /// from the feed and written back through ref, so callers keep the resolved type, and any
    /// exception is logged and reported as no match.
    /// </summary>
    internal static bool MatchSymbol(ConnectionInfo conInfo, string symbol,
                                     ref SymbologyType symbolType, out Match theMatch) {
        theMatch= null;
        
        try {
            if (symbol == null) {
                symbol = "";
            }

            if (!BasicMatch(symbol)) {
                return false;
            }

            if (symbolType == SymbologyType.Unknown) {
                symbolType = GetSymbologyTypeFromFeed(conInfo);
            }

            // Every pattern needs at least a prefix, 'C and a rule digit, so a non-zero match
            // length is the same as a successful match.
            switch (symbolType) {
            case Continuation.SymbologyType.Standard:
            case Continuation.SymbologyType.BridgeEquities:
            case Continuation.SymbologyType.Bloomberg:
            case Continuation.SymbologyType.Standard2Yr:
                theMatch = stdReg.Match(symbol);
                return theMatch.Length > 0;
            case Continuation.SymbologyType.Globex:
            case Continuation.SymbologyType.Globex2Yr:
                theMatch = globexReg.Match(symbol);
                return theMatch.Length> 0;
            case Continuation.SymbologyType.KSE:
                theMatch = kseReg.Match(symbol);
                return theMatch.Length > 0;
            case Continuation.SymbologyType.StandardOrGlobex:
                theMatch = globexOrStdReg.Match(symbol);
                return theMatch.Length > 0;
            default:
                return false;
            }
        } catch (Exception e) {
            log.Error(e, e);
            return false;
        }
    }

    /// <summary>
    /// Passing the instance's own symbologyType by ref stores a feed-derived type on the instance;
    /// when the symbol does not parse, lookupSymbol keeps the raw text so Symbol still has
    /// something to show.
    /// </summary>
    internal bool ParseSymbol(string symbol) {
        try {
            Match theMatch;
            if (MatchSymbol(this.coreMain.ConInfo, symbol, ref this.symbologyType, out theMatch)) {
                ParseMatch(theMatch);
                return true;
            }

            lookupSymbol= symbol;
            return false;
        } catch(Exception e) {
            log.Error(e,e);
            return false;
        }
    }

/// <summary>
/// The month codes passed in aren't uppercase for sure - could be mixed case.
/// </summary>
/// <param name="origMCodes"></param>
    void SetMCodesAndSymbologyType(string origMCodes, RolloverRules rule) {
        // Only the leading run of valid codes is kept (see ValidMonthCodes); under
        // StandardOrGlobex the standard alphabet is tried first and Globex only if no leading code
        // is standard, so "FG" resolves to Standard with "FG", and "AB" resolves to Globex with
        // "AB".
        monthCodes = "";
        if (origMCodes.Length > 0) {
            monthCodes = origMCodes.ToUpper();

            if (this.symbologyType == SymbologyType.StandardOrGlobex) {
                this.symbologyType = SymbologyType.Standard;
                monthCodes = ValidMonthCodes(origMCodes);
                if (monthCodes.Length == 0) {
                    this.symbologyType = SymbologyType.Globex;
                    monthCodes = ValidMonthCodes(origMCodes);
                }
            } else {
                monthCodes = ValidMonthCodes(origMCodes);
            }
        }

        // With no usable codes the rule's months are used; an unresolved StandardOrGlobex is first
        // set to Standard so that BuildMonthCodesFromRolloverRule reads a definite alphabet
        // through GetDefaultMonthCodes.
        if (monthCodes.Length == 0) {
            if (this.symbologyType == SymbologyType.StandardOrGlobex) {
                this.symbologyType = SymbologyType.Standard;
            }
            this.monthCodes = BuildMonthCodesFromRolloverRule(rule);
            this.usingRolloverRuleMonthCodes= true;
        } else {
            this.usingRolloverRuleMonthCodes= false;
        }
    }

    /// <summary>
    /// The order matters: the rule must be set before the month codes and forward count, which fall
    /// back to it, and the lookup symbol is built from all three; DeregisterInstruments(true) then
    /// drops the contracts and pseudo instrument tied to the previous symbol. Exceptions are
    /// logged, and fields assigned before the failure keep their new values.
    /// </summary>
    internal void ParseMatch(Match theMatch) {
        try {
            if (log.IsDebugEnabled) {
                LogMatch(theMatch);
            }
            SetPrefix(theMatch.Groups["prefix"].Value);
            // The rule group is a single digit 1-9, so Parse cannot fail here; GetRolloverRule
            // then indexes the rule list at ruleNum-1.
            int ruleNum= Int32.Parse(theMatch.Groups["rule"].Value);

            rolloverRule= GetRolloverRule(ruleNum);

            Group matchGroup= theMatch.Groups["mcode"];
            SetMCodesAndSymbologyType(matchGroup.Value, rolloverRule);

            matchGroup= theMatch.Groups["fwd"];
            // Any digits count as explicit, including "0", which gives consForward 0 with
            // usingRolloverRuleConsForward false; without digits the rule's NumConsForward is used
            // and omitted from the lookup symbol.
            if (matchGroup.Value.Length>0) {
                this.consForward= Int32.Parse(matchGroup.Value);
                this.usingRolloverRuleConsForward= false;
            } else {
                this.consForward= rolloverRule.NumConsForward;
                this.usingRolloverRuleConsForward= true;
            }

            lookupSymbol= BuildLookupSymbol();

            if (log.IsDebugEnabled) {
                log.Debug("MyId:" + Id.ToString()+", lookupSymbol="+lookupSymbol);
            }
            DeregisterInstruments(true);
        } catch (Exception e) {
            log.Error(e, e);
        }
    }

    private void LogMatch(Match theMatch) {
        if (log.IsDebugEnabled) {
            log.Debug("Match:" + theMatch.ToString() + ", Prefix:" + theMatch.Groups["prefix"]?.ToString() +
                               "-, Rule:" + theMatch.Groups["rule"]?.ToString() + ", Mcode:" +
                theMatch.Groups["mcode"]?.ToString() + ", Fwd:" + theMatch.Groups["fwd"]?.ToString());
        }
    }

    /// <summary>
    /// lookupSymbol is cleared first so that a rejected call leaves the symbol empty; a null or
    /// empty prefix and a null rule both return false, and a negative consForward selects the
    /// rule's NumConsForward.
    /// </summary>
    internal bool SetParameters(string prefix, string monthCodes, int consForward, RolloverRules rolloverRule) {
        lookupSymbol= "";
        if (prefix == null || prefix.Length==0) {
            return false;
        }
        SetPrefix(prefix);

        if (rolloverRule == null) {
            return false;
        }
        this.rolloverRule= rolloverRule;

        if (monthCodes == null) {
            monthCodes= "";
        }
        SetMCodesAndSymbologyType(monthCodes, rolloverRule);

        if (consForward >= 0) {
            this.consForward= consForward;
            this.usingRolloverRuleConsForward= false;
        } else {
            this.consForward= rolloverRule.NumConsForward;
            this.usingRolloverRuleConsForward= true;
        }

        this.usingRolloverRuleConsForward= false;
        lookupSymbol= BuildLookupSymbol();
        DeregisterInstruments(true);

        return true;
    }

    /// <summary>
    /// The pattern is unanchored and uses *, so the first match is at index 0 and may be empty;
    /// only the leading run of valid codes survives, for example "hmx7" under Standard gives "HMX"
    /// and "7hm" gives "".
    /// </summary>
    private string ValidMonthCodes(string mCodes) {
        string defaultCodes = GetDefaultMonthCodes();
        Regex monthCodeReg = new Regex("(?<mcode>[" + defaultCodes + "]*)", RegexOptions.IgnoreCase);
        return monthCodeReg.Match(mCodes).Groups["mcode"].Value.ToUpper();
    }

    /// <summary>
    /// Bit i of the rule's Months stands for month i+1, so bits 2, 5, 8 and 11 set under the
    /// standard alphabet give "HMUZ"; the loop reads exactly 12 bits.
    /// </summary>
    internal string BuildMonthCodesFromRolloverRule(RolloverRules rule) {
        BitArray months= rule.Months;
        StringBuilder mCodes= new StringBuilder();
        for (int i= 0; i < 12; i++) {
            if (months.Get(i)) {
                char mCode= MonthNumToMonthCode(i+1);
                if (mCode != 0) {
                    mCodes.Append(mCode);
                }
            }
        }
        return mCodes.ToString();
    }

    /// <summary>
    /// Month cursor shared by BuildFirstSymbol, BuildNextSymbol and BuildSymbol; BuildBarSymbols
    /// reads it after each call to guess the expiration, so the calls must run in that order.
    /// </summary>
    DateTime curSymbolDateTime;

    /// <summary>
    /// Advances one month past the last symbol before BuildSymbol searches for the next selected
    /// month.
    /// </summary>
    string BuildNextSymbol(DateTime endTime) {
        curSymbolDateTime= curSymbolDateTime.AddMonths(1);
        return BuildSymbol(endTime);
    }

    /// <summary>
    /// For a test prefix only the other test symbol is returned, and the BuildSymbol calls that
    /// follow return null, so the list ends up with that single entry.
    /// </summary>
    string BuildFirstSymbol(DateTime startTime, out DateTime endTime) {
        endTime= AdjustedEndTime();

        if (IsTestSymbol()) {
            curSymbolDateTime= DateTime.Now;
            return OtherTestSymbol();
        }

        curSymbolDateTime= startTime;
        return BuildSymbol(endTime);
    }

    /// <summary>
    /// Moves the cursor forward until a month listed in monthCodes is found, returning null once it
    /// passes endTime, which also ends BuildBarSymbols; with empty monthCodes it walks straight to
    /// null.
    /// </summary>
    private string BuildSymbol(DateTime endTime) {
        if (IsTestSymbol()) {
            return null;
        }

        char mCode;
        while (true) {
            if (curSymbolDateTime > endTime) {
                return null;
            }
            int monthNum= curSymbolDateTime.Month;
            mCode = SelectedMonthNumToMonthCode (monthNum);
            if (mCode != 0) { // Did select this month
                break;
            }
            curSymbolDateTime= curSymbolDateTime.AddMonths(1);
        } 

        // Layouts for prefix CL, code H and year digits 27: Standard and Globex give CLH7, the
        // two-digit types give CLH27, BridgeEquities gives CL27H, KSE gives CL7H000, and Bloomberg
        // gives CLH00.
        switch (SymbolType) {
        case Continuation.SymbologyType.Standard:
        case Continuation.SymbologyType.Globex:
            return Prefix+mCode.ToString()+(curSymbolDateTime.Year % 10).ToString();
        case Continuation.SymbologyType.Standard2Yr:
        case Continuation.SymbologyType.Globex2Yr:
            return Prefix+mCode.ToString()+curSymbolDateTime.ToString(twoDigitYearFormat);
        case Continuation.SymbologyType.Bloomberg:
            return BuildBloombergSymbol(mCode);
        case Continuation.SymbologyType.BridgeEquities:
            return Prefix+curSymbolDateTime.ToString(twoDigitYearFormat) + mCode.ToString();
        case Continuation.SymbologyType.KSE:
            return Prefix+(curSymbolDateTime.Year%10).ToString()+mCode.ToString()+"000";
        default:
            log.Warn("Internal error: Unrecognized SymbolType:"+SymbolType.ToString());
            return null;
        }
    }

    /// <summary>
    /// exchangeCode is empty, so the result is the prefix, the month code and "00".
    /// </summary>
    private string BuildBloombergSymbol(char mCode) {
        string exchangeCode= "";
        string secFlag = "00";
        return Prefix+mCode.ToString()+secFlag+exchangeCode;
    }

    /// <summary>
    /// A start before the configured ContinuationStartDate is clamped to it and returned as is; a
    /// start in the future is replaced by seven months before now; otherwise the start is moved to
    /// the first of its month.
    /// </summary>
    DateTime AdjustedStartTime(DateTime startTime) {
        if (startTime <coreMain.GlobalConfig.ContinuationStartDate) {
            return coreMain.GlobalConfig.ContinuationStartDate;
        }
        if (startTime > DateTime.Now) {
            startTime= DateTime.Now.AddMonths(-7);
        }

        startTime= new DateTime(startTime.Year, startTime.Month, 1);
        return startTime;
    }

    /// <summary>
    /// The symbol horizon grows with the forward count: consForward 0 gives seven months ahead of
    /// the local clock and consForward 2 gives 13 months.
    /// </summary>
    DateTime AdjustedEndTime() {
        int addedMonths= 7+(3*consForward);

        return DateTime.Now.AddMonths(addedMonths);
    }

    private const string twoDigitYearFormat= "yy";
    /// <summary>
    /// Only IsEuroDollarKludge prefixes get a computed date from AspenDate.BusinessDaysBefore;
    /// other entries start with the cursor date, which SetWatchingFields and GetActualExpDate
    /// refine later.
    /// </summary>
    private DateTime ExpDateGuess(DateTime dt) {
        if (IsEuroDollarKludge()) {
            return AspenDate.BusinessDaysBefore(dt.Year, dt.Month, DayOfWeek.Wednesday, 3, 2);
        } else {
            return dt;
        }
    }

    /// <summary>
    /// Rebuilds the candidate list from the adjusted start up to the horizon from AdjustedEndTime
    /// and records the start in earliestStartTime, so later requests starting after it reuse this
    /// list while equal or earlier starts rebuild it.
    /// </summary>
    void BuildBarSymbols(DateTime startTime) {
        if (log.IsDebugEnabled) {
            log.Debug("BuildBarSymbols since:"+startTime.ToString());
        }

        symbolList.Clear();
        notFoundSymbols.Clear();

        DateTime endTime;
        string newSymbol= BuildFirstSymbol(startTime, out endTime);

        symbolList.Add(new SymbolListEntry(newSymbol, ExpDateGuess(curSymbolDateTime)));
        string lastSymbol= newSymbol;
        while ((newSymbol= BuildNextSymbol(endTime)) !=null) {
            if (lastSymbol != newSymbol) {
                symbolList.Add(new SymbolListEntry(newSymbol, ExpDateGuess(curSymbolDateTime)));
            }
        }

        earliestStartTime= startTime;

        if (log.IsDebugEnabled) {
            log.Debug("BuildBarSymbols count = " + symbolList.Count.ToString());
        }
    }

    /// <summary>
    /// monthNum must be 1-12 because it indexes the 12-character alphabet of the current symbology.
    /// </summary>
    private char MonthNumToMonthCode(int monthNum) {
        return GetDefaultMonthCodes()[monthNum - 1];
    }

    /// <summary>
    /// Returns the char 0 for months not in monthCodes, which BuildSymbol takes to mean skip this
    /// month.
    /// </summary>
    private char SelectedMonthNumToMonthCode(int monthNum) {
        char mcode = MonthNumToMonthCode(monthNum);
        if (monthCodes.IndexOf(mcode) >= 0) {
            return mcode;
        }
        return (char) 0; // i.e Not selected
    }

    /// <summary>
    /// Standard2Yr, BridgeEquities, Bloomberg, StandardOrGlobex and Unknown all fall through to the
    /// standard alphabet, while Globex2Yr shares the Globex one.
    /// </summary>
    private string GetDefaultMonthCodes() {
        switch (SymbolType) {
        case Continuation.SymbologyType.Standard:
            return STANDARD_MONTH_CODES;
        case Continuation.SymbologyType.Globex:
            return GLOBEX_MONTH_CODES;
        case Continuation.SymbologyType.KSE:
            return KSE_MONTH_CODES;
        case Continuation.SymbologyType.Globex2Yr:
            return GLOBEX_MONTH_CODES;
        default:
            return STANDARD_MONTH_CODES;
        }
    }

    const string TEST_SYM1= "TICKER2";
    const string TEST_SYM2= "FASTTICK";

    /// <summary>
    /// Exact, case-sensitive comparison against the stored prefix, which SetPrefix has already
    /// uppercased unless it was mixed case.
    /// </summary>
    private bool IsTestSymbol() {
        return prefix.Equals(TEST_SYM1) || prefix.Equals(TEST_SYM2);
    }

    private string OtherTestSymbol() {
        if (prefix.Equals(TEST_SYM1)) {
            return TEST_SYM2;
        }

        return TEST_SYM1;
    }

    /// <summary>
    /// These three are the types whose BuildSymbol layout uses only the last year digit.
    /// </summary>
    private bool IsOneDigitYear() {
        return symbologyType == Continuation.SymbologyType.Standard ||
               symbologyType == Continuation.SymbologyType.Globex ||
               symbologyType == Continuation.SymbologyType.KSE;
    }

    /// <summary>
    /// Prefix "ED" with a one-digit-year symbology changes both the expiration guess in
    /// ExpDateGuess and the search window in GetActualExpDate.
    /// </summary>
    private bool IsEuroDollarKludge() {
        return IsOneDigitYear() && this.prefix == "ED";
    }

    /// <summary>
    /// The rule number comes from a single 1-9 digit or from an existing rule, and is 1-based; a
    /// list shorter than ruleNum throws, which the callers catch and log.
    /// </summary>
    private RolloverRules GetRolloverRule(int ruleNum) {
        return RolloverSet.RolloverRulesList[ruleNum - 1];
    }

    void LogSymbolList(IEnumerable curList) {
        int count= 0;
        foreach (Object o in curList) {
            log.Info((++count).ToString()+"." +o.ToString());
        }
    }

/// <summary>
/// Returns entries that match the requested instrument
/// </summary>
/// <param name="baseInst"></param>
/// <returns></returns>
    private List<SymbolListEntry> SymbolListEntries(IInstrument baseInst) {
        // Matching is by reference, and several entries can share one instrument when their
        // symbols resolve to the same one.
        List<SymbolListEntry> entries= new List<SymbolListEntry>();
        foreach(SymbolListEntry e in symbolList) {
            if (e.Inst==baseInst) {
                entries.Add(e);
            }
        }

        return entries;
    }

    private List<SymbolListEntry> NotFoundSymbolListEntries(IInstrument baseInst) {
        List<SymbolListEntry> entries= new List<SymbolListEntry>();
        foreach(SymbolListEntry e in notFoundSymbols) {
            if (e.Inst==baseInst) {
                entries.Add(e);
            }
        }

        return entries;
    }

    /// <summary>
    /// Moving entries out of symbolList lets AllSymbolsWatching pass without them and keeps them
    /// out of rebuilds, while OnInstChanged still notices if they later become WATCHING or FOUND.
    /// </summary>
    void RemoveSymListEntries(List<SymbolListEntry> foundSymbols) {
        foreach(SymbolListEntry e in foundSymbols) {
            symbolList.Remove(e);
            notFoundSymbols.Add(e);
       }
    }

    /// <summary>
    /// Refreshes expiration, state and symbol of each entry from its instrument through
    /// SetWatchingFields.
    /// </summary>
    void SetSymListWatchingFields(List<SymbolListEntry> foundSymbols) {
        bool changed= false;
        foreach(SymbolListEntry e in foundSymbols) {
            if (SetWatchingFields(e)) {
                changed= true;
            }
        }
    }

/// <summary>
/// Get all of the symbols as BaseInst's
/// </summary>
    private void FindAllSymbols() {
        if (log.IsDebugEnabled) {
            log.Debug("FindAllSymbols count=" + symbolList.Count.ToString());
        }

        // Every entry gets its instrument from cacheMsgHandler, but StartWatching is called only
        // once per distinct instrument, tracked in watchedInstruments.
        List<BaseInst> watchedInstruments = new List<BaseInst>();
        foreach (SymbolListEntry sle in symbolList) {
            BaseInst foundInst= cacheMsgHandler.FindInstrument(sle.Symbol, instHandler.PresumeRealTime());

            sle.Inst = foundInst;

            if (!watchedInstruments.Contains(foundInst)) {
                instHandler.StartWatching(sle.Symbol, requiredContInstFields);
                watchedInstruments.Add(foundInst);
            }
        }
    }

    /// <summary>
    /// Does nothing once a pseudo instrument is held; a prefix that itself parses as a continuation
    /// makes this instance NOT_FOUND, otherwise prefix plus "#" is looked up, or the bare prefix
    /// for test symbols.
    /// </summary>
    void FindPseudoInst() {
        if (this.pseudoInst == null) {
            string symbolToFind;
            Continuation.SymbologyType symType = SymbologyType.Unknown;
            Match theMatch;
            if (Continuation.MatchSymbol(this.coreMain.ConInfo, this.prefix, ref symType, out theMatch)) {
                // Shouldn't get here
                SetState(InstState.NOT_FOUND, "Multiple continuations in symbol");
                return;
            } else {
                if (IsTestSymbol()) {
                    symbolToFind= prefix;
                } else {
                    symbolToFind= prefix+"#";
                }

                this.pseudoInst = (BaseInst)instHandler.FindInstrument(symbolToFind);
                if (log.IsDebugEnabled) {
                    log.Debug("startWatchingPseudoInst myId:"+Id.ToString()+"["+pseudoInst?.ToString()+"]");
                }
            }
        }
    }

    bool registeredForGlobalEvents= false;
    DQDelegate ConnectionInfoChangedDelegate;
    DQDelegate GlobalVariableChangedDelegate;
    DQDelegate RolloverRuleChangedDelegate;

    DQDelegate instEventDelegate;
    DQDelegate barCacheDelegate;

    /// <summary>
    /// With stopWatchingPseudo true everything watched through instHandler and the pseudo
    /// instrument are dropped; with false only the contracts are released. Either way the symbol
    /// lists and both request tables are emptied, so queued caller requests are discarded, and
    /// global events are dropped once nobody watches.
    /// </summary>
    void DeregisterInstruments(bool stopWatchingPseudo) {
        try {
            if (!isDisposed && log.IsDebugEnabled) {
                log.Debug("DeregisterInstruments myId:" + Id.ToString() + ", stopWatchingPseudo:" + stopWatchingPseudo.ToString() +
                                       ", numInstWatchers:" + NumInstFieldWatchers.ToString() + ", numCacheWatchers:" + NumBarCacheWatchers.ToString());
            }
            if (stopWatchingPseudo) {
                instHandler.EndWatchingAll();

                if (pseudoInst != null) {
                    pseudoInst.RemoveInstFieldWatcher(this);
                    pseudoInst = null;
                }
            } else {
                foreach (SymbolListEntry sle in this.symbolList) {
                    instHandler.EndWatching(sle.Inst);
                }
            }
            
            DeregisterSymbolList();
            outstandingRqstIds.Clear();
            outstandingRequests.Clear();

            if (!anyWatchers()) {
                DeRegisterForGlobalEvents();
            }
        } catch (Exception e) {
            // After Dispose, failures here are expected to be quiet, so the warning is logged only
            // while not disposed.
            if (!isDisposed) {
                log.Warn("DeregisterInstruments:" + e);
            }
        }
    }

    /// <summary>
    /// Removes this instance as bar cache watcher from both the live and the not-found contracts;
    /// resetting earliestStartTime to MaxValue makes the next DoBarRequest rebuild the list.
    /// </summary>
    void DeregisterSymbolList() {
        foreach (SymbolListEntry entry in symbolList) {
            if (entry.Inst != null) {
                entry.Inst.RemoveBarCacheWatcher(this);
            }
        }
        symbolList.Clear();

        foreach (SymbolListEntry entry in notFoundSymbols) {
            if (entry.Inst != null) {
                entry.Inst.RemoveBarCacheWatcher(this);
            }
        }
        notFoundSymbols.Clear();

        earliestStartTime = DateTime.MaxValue;
    }

/// <summary>
/// Sets the fields in the watched symbols.
/// </summary>
/// <param name="symEntry"></param>
/// <returns>Whether any fields were changed or not</returns>
    internal bool SetWatchingFields(SymbolListEntry symEntry) {
        // Returns true when any of expiration, state or symbol changed on the entry; exceptions
        // are logged and reported as no change.
        try {
            DateTime foundExpDate= DateTime.MinValue;

            Instrument foundInst= symEntry.Inst as Instrument;
            bool changed= false;
            if (foundInst != null) {
                foundExpDate= foundInst.InstData.Expire;
                if (foundExpDate != symEntry.ExpDate) {
                    DateTime expLowDt;
                    // The reported expiration is accepted only when the current guess lies within
                    // six months of it either way; MinValue and MaxValue are not shifted because
                    // AddMonths past the DateTime range throws. A guess two months off is
                    // replaced, one eight months off is kept.
                    expLowDt = foundExpDate == DateTime.MinValue ? foundExpDate : foundExpDate.AddMonths(-6);

                    DateTime expHiDt;
                    expHiDt = foundExpDate == DateTime.MaxValue ? foundExpDate : foundExpDate.AddMonths(6);

                    if (symEntry.ExpDate >= expLowDt && symEntry.ExpDate <= expHiDt) {
                        if (log.IsDebugEnabled) {
                            log.Debug("ExpDate changed from:" + symEntry.ExpDate.ToString() + ", to:" + foundExpDate.ToString() + " for:" + symEntry.Symbol);
                        }
                        symEntry.ExpDate= foundExpDate;
                        changed= true;
                    }
                }

                if (foundInst.State != symEntry.State) {
                    if (log.IsDebugEnabled) {
                        log.Debug("State changed from:" + symEntry.State.ToString() + ", to:" + foundInst.State.ToString() + " for:" + symEntry.Symbol);
                    }
                    symEntry.State= foundInst.State;
                    changed= true;
                }

                // The entry takes the instrument's own symbol, so later logs and events use the
                // resolved name rather than the generated one.
                if (foundInst.Symbol != symEntry.Symbol) {
                    if (log.IsDebugEnabled) {
                        log.Debug("Symbol changed from:" + symEntry.Symbol + ", to:" + foundInst.Symbol);
                    }
                    symEntry.Symbol= foundInst.Symbol;
                    changed= true;
                }
            }

            return changed;
        } catch (Exception e) {
            log.Warn(e,e);
            return false;
        }
    }

    /// <summary>
    /// Instrument data comes from the pseudo instrument once it is found, otherwise from this
    /// instance's own data.
    /// </summary>
    public override InstrumentData InstData {
        get {
            if (pseudoInst != null) {
                return pseudoInst.InstData;
            } else {
                return instData;
            }
        }
    }

    public override string ToString() {
        return "Continuation:" + base.ToString();
    }

    internal override VOCVBuilder VOCVBuild {
        get {
            if (pseudoInst != null) {
                return pseudoInst.VOCVBuild;
            } else {
                return vocvBuilder;
            }
        }
    }

    /// <summary>
    /// When the last bar cache watcher leaves, the contracts are released but the pseudo instrument
    /// is kept so field watchers still get updates; global events go only when no watchers of
    /// either kind remain.
    /// </summary>
    internal override bool RemoveBarCacheWatcher(IBarCacheWatcher tsc) {
        try {
            if (log.IsDebugEnabled) {
                log.Debug("RemoveBarCacheWatcher, myId=" + Id.ToString() + ", numWatchers" + NumBarCacheWatchers.ToString() + ", " + tsc);
            }
            bool retVal = base.RemoveBarCacheWatcher(tsc);
            if (NumBarCacheWatchers == 0) {
                DeregisterInstruments(false);
                if (!anyWatchers()) {
                    DeRegisterForGlobalEvents();
                }
            }
            return retVal;
        } catch (Exception e) {
            log.Warn(e,e);
            return false;
        }
    }

    internal override void StartWatching() {
        FindPseudoInst();
    }

    internal override void StartWatchingFundamentals() {
        
    }

    /// <summary>
    /// The pseudo instrument is subscribed to only if it has already been found.
    /// </summary>
    internal override void AddInstFieldWatcher(IInstrumentWatcher instWatcher) {
        base.AddInstFieldWatcher(instWatcher);
        if (pseudoInst != null) {
            pseudoInst.AddInstFieldWatcher(this);
        }
    }

    /// <summary>
    /// When the last field watcher leaves, the pseudo instrument is unsubscribed, no longer watched
    /// and forgotten, so a later FindPseudoInst looks it up again.
    /// </summary>
    internal override bool RemoveInstFieldWatcher(IInstrumentWatcher instWatcher) {
        if (log.IsDebugEnabled) {
            log.Debug("RemoveInstFieldWatcher, myId=" + Id.ToString() + ", numWatchers" + NumInstFieldWatchers.ToString() + ", " + instWatcher);
        }
        bool retVal= base.RemoveInstFieldWatcher(instWatcher);
        if (this.pseudoInst != null && NumInstFieldWatchers==0) {
            pseudoInst.RemoveInstFieldWatcher(this);
            instHandler.EndWatching(pseudoInst);
            this.pseudoInst= null;
        }
        if (!anyWatchers()) {
            DeRegisterForGlobalEvents();
        }
        return retVal;
    }

    /// <summary>
    /// Sends the tick to the contract whose period in instList covers its time, or to the pseudo
    /// instrument when no entry covers it; with neither, the tick is dropped.
    /// </summary>
    internal override void SendApplyTickRqst(TimeAndSalesTick tick) {
        try {
            BaseInst inst = this.pseudoInst;
            InstEntry inEntry = FindSymbolOnDate(tick.Time);
            if (inEntry != null && inEntry.Inst != null) {
                inst = (BaseInst)inEntry.Inst;
            }
            if (inst != null) {
                if (log.IsDebugEnabled) {
                    log.Debug("SendApplyTicks to:" + inst.Symbol + ", firstBarTm:" + tick.Time.ToString());
                }
                inst.SendApplyTickRqst(tick);
            }
        } catch (Exception e) {
            log.Warn(e, e);
        }
    }

    /// <summary>
    /// Routed by the first tick's time; an empty list makes ticks[0] throw, which is caught and
    /// logged, and a null first element is rejected with a warning.
    /// </summary>
    internal override void SendApplyTicksRqst(List<BaseBar> ticks) {
        try {
            BaseBar firstBar= ticks[0];
            BaseInst inst= this.pseudoInst;
            if (firstBar == null) {
                log.Warn("Can't SendApplyTicks, bad tick array size:" + ticks.Count.ToString() + ", firstBar:" + ticks[0]?.ToString());
                return;
            }
            InstEntry inEntry = FindSymbolOnDate(firstBar.Time);
            if (inEntry != null && inEntry.Inst != null) {
                inst = (BaseInst) inEntry.Inst;
            }
            if (inst != null) {
                if (log.IsDebugEnabled) {
                    log.Debug("SendApplyTicks to:" + inst.Symbol + ", firstBarTm:" + firstBar.Time.ToString());
                }
                inst.SendApplyTicksRqst(ticks);
            }
        } catch (Exception e) {
            log.Warn(e, e);
        }
    }

    /// <summary>
    /// Same routing as the tick variants, keyed on the first packed bar's time.
    /// </summary>
    internal override void SendApplyBarsRqst(List<ApplyBarsDataRqst.PackedBar> packedBars, int bw) {
        try {
            ApplyBarsDataRqst.PackedBar firstBar= packedBars[0];
            if (firstBar == null) {
                log.Warn("Can't SendApplyBars, bad bar array size:" + packedBars.Count.ToString() + ", firstBar:" + packedBars[0]?.ToString());
                return;
            }

            BaseInst inst= this.pseudoInst;
            InstEntry inEntry= FindSymbolOnDate(firstBar.Time);
            if (inEntry != null && inEntry.Inst != null) {
                inst= (BaseInst)inEntry.Inst;
            }
            if (inst != null) {
                if (log.IsDebugEnabled) {
                    log.Debug("SendApplyBars to:" + inst.Symbol+", firstBarTm:"+firstBar.Time.ToString());
                }
                inst.SendApplyBarsRqst(packedBars, bw);
            }
        } catch (Exception e) {
            log.Warn(e,e);
        }
    }

    internal override void SendApplyBarsRqstSingle(ApplyBarsDataRqst.PackedBar packedBar, int bw) {
        try {
            InstEntry inEntry = FindSymbolOnDate(packedBar.Time);
            BaseInst inst= this.pseudoInst;
            if (inEntry != null && inEntry.Inst != null) {
                inst= (BaseInst)inEntry.Inst;
            }
            if (inst != null) {
                if (log.IsDebugEnabled) {
                    log.Debug("SendApplyBar to:" + inst.Symbol + ", BarTm:" + packedBar.Time.ToString());
                }
                inst.SendApplyBarsRqstSingle(packedBar, bw);
            }
        } catch (Exception e) {
            log.Warn(e,e);
        }
    }

    /// <summary>
    /// Passes this rather than tsc, because the contracts know this Continuation as their watcher,
    /// not the outer caller.
    /// </summary>
    internal override void ClearPreviousBarRequests(IBarCacheWatcher tsc) {
        foreach (InstEntry instEntry in instList) {
            BaseInst inst = instEntry.Inst as BaseInst;
            if (inst != null) {
                inst.ClearPreviousBarRequests(this);
            }
        }
    }

    /// <summary>
    /// Returns the caller-facing request id, or 0 when the request throws.
    /// </summary>
    internal override int RequestBars(IBarCacheWatcher tsc, DateTime startTime, DateTime endTime, PrimitiveBarWidth pbw) {
        try {
            int requestId = DoBarRequest(tsc, startTime, endTime, null, pbw);
            if (log.IsDebugEnabled) {
                log.Debug("RequestBars, st:" + startTime.ToString() + ", end:" + endTime.ToString() + ", PBW:" + pbw.ToString() + ", id:" + requestId.ToString());
            }

            return requestId;
        }
        catch (Exception e) {
            log.Warn(e,e);
            return 0;
        }
    }

    /// <summary>
    /// The symbol list is built from a year before the window's reference bar, and the end is open
    /// so DoBarRequest clamps it to the usual future limit.
    /// </summary>
    internal override int RequestBarWindow(IBarCacheWatcher tsc, BarWindowState barWindowState, PrimitiveBarWidth pbw) {
        try {
            DateTime earlyDt = barWindowState.RefBarTime;
            if (earlyDt != DateTime.MinValue) {
                earlyDt = earlyDt.AddYears(-1);
            }
            int requestId= DoBarRequest(tsc, earlyDt, DateTime.MaxValue, barWindowState, pbw);
            if (log.IsDebugEnabled) {
                log.Debug("RequestBarWindow, barWindow:" + barWindowState + ", PBW:" + pbw.ToString() + ", id:" + requestId.ToString());
            }
            return requestId;
        } catch (Exception e) {
            log.Warn(e, e);
            return 0;
        }
    }

    /// <summary>
    /// Registers for global events, finds the pseudo instrument, rebuilds the symbol list if
    /// needed, records the request and the widened date union, then tries to dispatch. The stored
    /// request keeps MaxValue for a future end, while latestDateRequested only receives the end
    /// clamped to two days past today UTC.
    /// </summary>
    private int DoBarRequest(IBarCacheWatcher tsc, DateTime startTime, DateTime endTime,
                             BarWindowState barWindowState, PrimitiveBarWidth pbw) {
        RegisterForGlobalEvents();
        FindPseudoInst();
        
        DateTime adjStTm= AdjustedStartTime(startTime);
        if (log.IsDebugEnabled) {
            log.Debug("DoBarRequest stTm:" + adjStTm.ToString() + ", earliest:" + earliestStartTime.ToString());
        }
        // The list is rebuilt only when the adjusted start is at or before the start it was built
        // from; after DeregisterSymbolList that start is MaxValue, so any request rebuilds.
        if (adjStTm <= earliestStartTime) {
            BuildBarSymbols(adjStTm);
            FindAllSymbols();
        }

        if (endTime > coreMain.TimeKeeper.UtcNow) {
            endTime= DateTime.MaxValue;
        }

        int reqId = NextBarRequestId();
        // For the top-level request both ids are the same; per-contract copies get their own
        // symReqId in RequestSymbolListBars.
        BarRequest rqst= new BarRequest(reqId, reqId, startTime, endTime, barWindowState, pbw, tsc);
        this.lastBarRequest = rqst;
        // The unadjusted start widens the union, so DoLastBarRequest replays from the earliest
        // date any caller asked for.
        if (startTime < earliestDateRequested) {
            earliestDateRequested= startTime;
        }

        //Always take Date from UTC,  otherwise we might get into a problem because of the condition
        if (endTime > coreMain.TimeKeeper.UtcNow.Date.AddDays(MAX_DAYS_IN_FUTURE)) {
            endTime = coreMain.TimeKeeper.UtcNow.Date.AddDays(MAX_DAYS_IN_FUTURE);
        }

        if (endTime > latestDateRequested) {
            latestDateRequested= endTime;
        }

        if (log.IsDebugEnabled) {
            log.Debug("LastBarRequest:" + this.lastBarRequest.ToString() + ", earliest:" + earliestDateRequested.ToString() + ", latest:" + latestDateRequested.ToString());
        }

        // The request is sent only if every contract is already WATCHING; otherwise it stays
        // queued until OnInstChanged or OnPseudoInstEvent calls RequestSymbolListBars again.
        outstandingRequests.Enqueue(rqst);
        RequestSymbolListBars();

        return reqId;
    }

    private BarCache timeAndSalesCache;
    private BarCache zeroMinuteCache;
    private BarCache oneMinuteCache;
    private BarCache fifteenMinuteCache;
    private BarCache fiveMinuteCache;
    private BarCache dailyCache;

    internal override BarCache TimeAndSalesCache { get { return timeAndSalesCache; } }
    internal override BarCache ZeroMinuteCache   { get { return zeroMinuteCache; } }
    internal override BarCache OneMinuteCache    { get { return oneMinuteCache; } }
    /// <summary>
    /// The server's intraday width picks the 15-minute cache when it is 15 and the 5-minute one for
    /// any other value; SetBarCache uses the same test, so reads and writes agree.
    /// </summary>
    internal override BarCache IntradayCache  {
        get {
            if (coreMain.ServerIntradayBarWidth == 15) {
                return fifteenMinuteCache;
            } else {
                return fiveMinuteCache;
            }
        }
    }
    internal override BarCache DailyCache     { get { return dailyCache; } }

    /// <summary>
    /// Swaps the whole cache object for the given width, so anything still holding the previous
    /// object keeps seeing the old bars.
    /// </summary>
    private void SetBarCache(BarCache barCache, PrimitiveBarWidth pbw) {
        switch (pbw) {
        case PrimitiveBarWidth.DAILY:
            this.dailyCache= barCache;
            break;
        case PrimitiveBarWidth.INTRADAY:
            if (coreMain.ServerIntradayBarWidth == 15) {
                this.fifteenMinuteCache = barCache;
            } else {
                this.fiveMinuteCache = barCache;
            }
            break;
        case PrimitiveBarWidth.ONE_MINUTE:
            this.oneMinuteCache= barCache;
            break;
        case PrimitiveBarWidth.TIME_AND_SALES:
            this.timeAndSalesCache= barCache;
            break;
        case PrimitiveBarWidth.ZERO_MINUTE:
            this.zeroMinuteCache= barCache;
            break;
        default:
            log.Error("Can't SetBarCache, unsupported PrimitiveBarWidth:"+pbw.ToString());
            break;
        }
    }
/***************** IBarCacheWatcher methods *******************/
    bool IBarCacheWatcher.RequiresBarWidth(PrimitiveBarWidth barWidth) {
        return (pbw.Equals(barWidth));
    }

    /// <summary>
    /// True while caller requests are still queued waiting for the contracts.
    /// </summary>
    bool IBarCacheWatcher.WaitRequestSatisfied { get { return outstandingRequests.Count>0; } }

    DQDelegate IBarCacheWatcher.BarCacheChangedDelegate { get { return barCacheDelegate; } }

    DelegateQueue IBarCacheWatcher.OwnQueue { get { return null; } }

    DelegateQueue IInstrumentWatcher.OwnQueue { get { return null; } }

    /// <summary>
    /// Keeps the entry's date when it already equals the instrument's expiration; otherwise looks
    /// for the cache bar closest to the guess plus six months (or the guess itself for the
    /// IsEuroDollarKludge case) and takes its time if it falls within six months either side. If a
    /// contract's last bar is two months after the guess, that bar's time becomes the expiration.
    /// </summary>
    private DateTime GetActualExpDate(SymbolListEntry symEntry, BarCache curCache) {
        if (symEntry.ExpDate == symEntry.Inst.InstData.Expire) {
            return symEntry.ExpDate;
        }

        DateTime lastPossibleExpire;
        if (IsEuroDollarKludge()) {
            lastPossibleExpire= symEntry.ExpDate;
        } else {
            lastPossibleExpire= symEntry.ExpDate.AddMonths(6);
        }
        DateTime firstPossibleExpire = symEntry.ExpDate.AddMonths(-6);

        BaseBar closestBar= curCache.BarClosestToDate(lastPossibleExpire);
        if (closestBar == null) {
            return symEntry.ExpDate;
        }

        if (log.IsDebugEnabled && IsEuroDollarKludge()) {
            log.Debug(symEntry.Symbol+", lastPossibleExpire:"+lastPossibleExpire.ToString()+", curBar:"+closestBar.Time.ToString());
        }
        if (closestBar.Time >= firstPossibleExpire && closestBar.Time <= lastPossibleExpire) {
            return closestBar.Time;
        }
        return symEntry.ExpDate;
    }

    /// <summary>
    /// Gives the last day a contract is used: with NumDaysBefore 5 that is five days before
    /// expiration; Volume and OpenInterest keep the expiration because AdjustForVOI moves the
    /// switch afterwards.
    /// </summary>
    private DateTime AdjustForRolloverRule(DateTime expDate) {
        RolloverRules.RolloverType roType = rolloverRule.Rollover;

        switch (roType) {
        case RolloverRules.RolloverType.DaysBeforeExpiration:
            return expDate.AddDays(-rolloverRule.NumDaysBefore);
        case RolloverRules.RolloverType.PriorWeek:
            return expDate.AddDays(-7);
        case RolloverRules.RolloverType.PriorMonth:
            return expDate.AddMonths(-1);
        case RolloverRules.RolloverType.Volume:
        case RolloverRules.RolloverType.OpenInterest:
            return expDate;
        default:
            log.Warn("AdjustForRolloverRule Unknown rolloverType:" +rolloverRule.Rollover.ToString());
            return expDate;
        }
    }


    /// <summary>
    /// A missing open falls back to the close, a time and sales tick uses its price, and any other
    /// bar type gives BAD_ID with a warning.
    /// </summary>
    int GetOpen(BaseBar curBar) {
        PlainBar plainBar= curBar as PlainBar;
        if (plainBar != null) {
            if (InstEnums.IsNotANumber(plainBar.Open)) {
                return plainBar.Close;
            } else {
                return plainBar.Open;
            }
        }
        TimeAndSalesTick TASTick= curBar as TimeAndSalesTick;
        if (TASTick != null) {
            return TASTick.Price;
        }
        log.Warn("Unknown type of bar:" + curBar);
        return BAD_ID;
    }

    /// <summary>
    /// Mirror of GetOpen: a missing close falls back to the open.
    /// </summary>
    int GetClose(BaseBar curBar) {
        PlainBar plainBar= curBar as PlainBar;
        if (plainBar != null) {
            if (InstEnums.IsNotANumber(plainBar.Close)) {
                return plainBar.Open;
            } else {
                return plainBar.Close;
            }
        }
        TimeAndSalesTick TASTick= curBar as TimeAndSalesTick;
        if (TASTick != null) {
            return TASTick.Price;
        }
        log.Warn("Unknown type of bar:" + curBar);
        return BAD_ID;
    }

/// <summary>
/// To use for tick volume or open interest - index will define which to use (and can't look for both
/// opint isn't really open interest anymore.
/// </summary>
/// <param name="bar"></param>
/// <returns></returns>
    int GetVOIVal(PlainBar bar) {
        // A null bar, as returned when a contract has no bar on a date, gives BAD_ID; otherwise
        // the rule decides between open interest and ticks or volume.
        if (bar == null) {
            return BAD_ID;
        }

        if (rolloverRule.Rollover== RolloverRules.RolloverType.OpenInterest) {
             return (int)bar.OpenInterest;
        }
        return (int)bar.TicksOrVol;
    }

    /// <summary>
    /// Back-adjusts from newest to oldest: at each bar older than the current entry's first bar,
    /// the gap is the following (already adjusted) bar's open minus this bar's close, and that gap
    /// is added to this bar and everything older. A close of 100 followed by an open of 103 shifts
    /// all older bars by 3, and later gaps are measured against shifted bars.
    /// </summary>
    void AdjustBars(BarCache barCache) {
        BaseBar nextBar= barCache.NewestBar;

        if (nextBar == null) {
            return;
        }
        int instEntryIdx= FindInstEntryIndexOnDate(nextBar.Time);
        // No entry covers the newest bar, so there is no contract to anchor the adjustment and the
        // cache is left unchanged.
        if (instEntryIdx < 0) {
            return;
        }

        InstEntry curInstEntry= instList[instEntryIdx];
        
        int adjustment = 0;
        for (int i = barCache.Count - 1; i >= 0; i--) {
            BaseBar curBar= barCache[i];
            if (curBar.Time < curInstEntry.DateOfFirstBar) {
                // We are switching instruments
                int close= GetClose(curBar);
                adjustment= GetOpen(nextBar) - close;

                if (log.IsDebugEnabled) {
                    log.Debug("Adjustment:"+adjustment.ToString()+", curBar:"+curBar+", nextBar:"+nextBar);
                }

                // Moving to the previous entry means the next switch is found when bars cross that
                // entry's first date.
                instEntryIdx--;
                if (instEntryIdx >= 0) {
                    curInstEntry= instList[instEntryIdx];
                }
            }

            if (adjustment != 0) {
                curBar= curBar.AddAdjustmentFactory(adjustment);
                barCache.ReplaceBar(curBar, i);
            }

            nextBar= curBar;
        }
    }

    /// <summary>
    /// Returns 1 when the next contract's value beats the current one on bar barIdx and on the bar
    /// after it, and the next contract has bars on every date up to lastIdx; -1 when the next
    /// contract lacks a value on either of the first two dates or has a gap later; 0 otherwise.
    /// Volumes 500 vs 600 then 450 vs 700 give 1.
    /// </summary>
    int ShouldDoVOISwitch(BarCache barCache, BarCache nextBarCache,
                           int barIdx, int lastIdx, InstEntry sym1, InstEntry sym2) {
        PlainBar curBar= (PlainBar)barCache[barIdx];
        
        int bar1Val= GetVOIVal(curBar);
        PlainBar nextBar= (PlainBar)nextBarCache.BarExactlyOnDate(curBar.Time);
        int bar2Val= GetVOIVal(nextBar);

        // The next contract has no usable bar on this date, so no switch can be decided from here.
        if (InstEnums.IsNotANumber(bar2Val)) {
            return -1;
        }

        barIdx++;
        
        PlainBar curBar1= (PlainBar)barCache[barIdx];
        if (curBar1 == null) {
            return -1;
        }

        int nextBar1Val= GetVOIVal(curBar1);

        PlainBar nextBar2= (PlainBar)nextBarCache.BarExactlyOnDate(curBar1.Time);
        int nextBar2Val= GetVOIVal(nextBar2);

        if (InstEnums.IsNotANumber(nextBar2Val)) {
            return -1;
        }
        
        if (bar1Val < bar2Val) {
            if (nextBar1Val < nextBar2Val) {
                // Every bar from barIdx+1 up to the next contract's own start must exist in the
                // next contract, since SwitchVOI replaces that whole range.
                for (int i= barIdx+1; i < lastIdx; i++) {
                    PlainBar curBarCacheBar= (PlainBar)barCache[i];
                    if ((PlainBar)nextBarCache.BarExactlyOnDate(curBarCacheBar.Time) == null) {
                        if (log.IsDebugEnabled) {
                            log.Debug("Can't SwitchVOI FROM:"+sym1.Inst.Symbol+" TO:"+sym2.Inst.Symbol+
                                           " Range:" +barCache[barIdx+1].Time.ToString() +
                                           "-" +barCache[lastIdx].Time.ToString() + ", null bar at:" + curBarCacheBar.Time.ToString());
                        }
                        return -1;
                    }
                }
                if (log.IsDebugEnabled) {
                    log.Debug("ShouldDoVOISwitch @" + curBar.Time.ToString() +
                                   " FROM:"+sym1.Inst.Symbol+" TO: "+sym2.Inst.Symbol+
                                   ", bar1Val:" + bar1Val.ToString() + ", ncBar1Val:"+bar2Val.ToString() +
                                   ", bar2Val:" + nextBar1Val.ToString() + ", ncBar2Val:" + nextBar2Val.ToString());
                }
                return 1;
            } else if (log.IsDebugEnabled) {
                log.Debug("DONTShouldDoVOISwitch @" + curBar.Time.ToString() +
                               " FROM:" + sym1.Inst.Symbol + " TO: " + sym2.Inst.Symbol +
                               ", bar1Val:" + bar1Val.ToString() + ", ncBar1Val:" + bar2Val.ToString() +
                               ", bar2Val:" + nextBar1Val.ToString() + ", ncBar2Val:" + nextBar2Val.ToString());
            }
        }
        return 0;
    }

    /// <summary>
    /// Overwrites bars barIdx to lastIdx-1 with the next contract's bars of the same dates, which
    /// ShouldDoVOISwitch has checked exist.
    /// </summary>
    void SwitchVOI (BarCache barCache, BarCache nextBarCache,
                     int barIdx, int lastIdx) {
        for (int i= barIdx; i < lastIdx; i++) {
            PlainBar curBar= (PlainBar)barCache[i];
            PlainBar nextBar= (PlainBar)nextBarCache.BarExactlyOnDate(curBar.Time);
            barCache.ReplaceBar(nextBar, i);
        }
    }

    /// <summary>
    /// After nextEntry's range changes, trims the others so ranges do not overlap: an earlier entry
    /// reaching into it now ends the day before its first bar, and a later entry starting inside it
    /// now starts the day after its last bar; MinValue and MaxValue are left unshifted to stay in
    /// range.
    /// </summary>
    private void AdjustInstEntryDateTimes(InstEntry nextEntry, List<InstEntry> instEntries) {
        DateTime firstBar = nextEntry.DateOfFirstBar;
        if (firstBar != DateTime.MinValue) {
            firstBar = firstBar.AddDays(-1);
        }
        
        DateTime lastBar = nextEntry.DateOfLastBar;
        if (lastBar != DateTime.MaxValue) {
            lastBar = lastBar.AddDays(1);
        }

        for (int i = 0; i < instEntries.Count; i++) {
            InstEntry inEntry = instEntries[i];
            if (inEntry != nextEntry) {
                if (inEntry.DateOfFirstBar < nextEntry.DateOfFirstBar) {
                    if (inEntry.DateOfLastBar >= nextEntry.DateOfFirstBar) {
                        if (log.IsDebugEnabled) {
                            log.Debug("Set DateOfLastBar to:" + firstBar.ToString() + " for:" + inEntry);
                        }
                        inEntry.DateOfLastBar = firstBar;
                    }
                } else if (inEntry.DateOfFirstBar <= nextEntry.DateOfLastBar) {
                    if (log.IsDebugEnabled) {
                        log.Debug("Set DateOfFirstBar to:" + lastBar.ToString() + " for:" + inEntry);
                    }
                    inEntry.DateOfFirstBar = lastBar;
                }
            }
        }
    }

    /// <summary>
    /// Keeps only entries whose first bar is strictly before their last, so entries emptied or
    /// inverted by a switch, and those whose first and last bar are the same, are removed.
    /// </summary>
    private List<InstEntry> PruneInstEntries(List<InstEntry> oldInstEntries) {
        List<InstEntry> returnList = new List<InstEntry>();

        foreach (InstEntry inEntry in oldInstEntries) {
            if (inEntry.DateOfFirstBar < inEntry.DateOfLastBar) {
                returnList.Add(inEntry);
            }
        }
        return returnList;
    }

    /// <summary>
    /// For each live entry s1, later entries s2 are tried in order; at the first bar where
    /// ShouldDoVOISwitch says yes, s2's bars replace s1's from there, s2's start moves to that bar
    /// and neighbours are trimmed. Setting i to j resumes the outer loop after s2, and s1 = s2
    /// makes the remaining j iterations compare s2 with later entries.
    /// </summary>
    void AdjustForVOI(PrimitiveBarWidth pbw, BarCache barCache, List<InstEntry> instEntries) {
        if (!(pbw == PrimitiveBarWidth.DAILY)) {
  // In only daily bars right now.
            return;
        }
        
        for (int i = 0; i < instEntries.Count; i++) {
            InstEntry s1= instEntries[i];
            if (s1.DateOfFirstBar > s1.DateOfLastBar) {
                continue;  // Already switched this one out
            }

            for (int j = i+1; j < instEntries.Count; j++) {
                InstEntry s2= instEntries[j];
                
                if (s2.DateOfFirstBar > s2.DateOfLastBar) {
                    continue;  // Already switched this one out
                }

                // Each entry's instrument is a BaseInst here, since GetBarCache is called on it.
                BarCache s2BarCache= ((BaseInst)s2.Inst).GetBarCache(pbw);

                if (s2BarCache.Count == 0) {
                    continue;
                }

                int s1StartIdx= barCache.IndexClosestToDate(s1.DateOfFirstBar);
                // IndexClosestToDate gives the index of the last bar; adding 1 makes the end
                // exclusive for the loops below.
                int s1EndIdx= barCache.IndexClosestToDate(s1.DateOfLastBar)+1; // To function on ranges
                if (log.IsDebugEnabled) {
                    log.Debug("s1:"+s1.Inst.Symbol+", next:"+s2.Inst.Symbol+" FROM:"+barCache[s1StartIdx].Time.ToString()+
                                   ", TO:"+barCache[s1EndIdx-1].Time.ToString());
                }

                int s2StartIdx= barCache.IndexClosestToDate(s2.DateOfFirstBar);

                if (s2StartIdx < 0) {
                    log.Warn("Can't find bar on:"+ s2.DateOfFirstBar.ToString()+", for:"+s2);
                    continue;
                }

                // A mismatched start that lies before today is logged, but the switch scan still
                // runs with the closest index.
                if (barCache[s2StartIdx].Time != s2.DateOfFirstBar &&
                    barCache[s2StartIdx].Time < timeKeeper.UtcNow.Date) { // nasty situation!
                    log.Warn("Can't switch FROM:" + s1 + " TO:" + s2 + " on " + barCache[s2StartIdx].Time.ToString());
                }
                for (int k= s1StartIdx; k < s1EndIdx; k++) {
                    int switchNow= ShouldDoVOISwitch(barCache,s2BarCache,k,s2StartIdx,s1,s2);
                    if (switchNow < 0) { // can't switch
                        break;
                    }

                    if (switchNow > 0)  {
                        SwitchVOI(barCache, s2BarCache, k, s2StartIdx);
                        // s2 now starts at the first switched bar, and AdjustInstEntryDateTimes
                        // pulls the end of s1 back to the day before.
                        s2.DateOfFirstBar = barCache[k].Time;
                        AdjustInstEntryDateTimes(s2, instEntries);
                        if (log.IsDebugEnabled) {
                            log.Debug("SwitchedVOI FROM:" + s1 + " TO:" + s2);
                        }
                        i= j;
                        s1 = s2;
                        // Start comparing next symbol to this new one for switching,
                        // and break out to start loop over again
                        break;
                    }
                }
            }
        }
    }
    /// <summary>
    /// First refines each entry's expiration and rollover end; then, for each contract i from
    /// consForward on, appends its bars from firstBarTime up to the rollover end of contract
    /// i-consForward, so with consForward 1 the second contract's bars run until the front contract
    /// rolls. Then volume or open interest switching, instList, back-adjustment and installing the
    /// cache follow.
    /// </summary>
    void RebuildBarCache(PrimitiveBarWidth pbw) {
        BarCache barCache= new BarCache(this.coreMain, pbw);

        DateTime firstBarTime= DateTime.MinValue;

        if (log.IsDebugEnabled) {
            log.Debug("RebuildBarCache1 mCodes:" + this.monthCodes + ", consFwd:" + this.consForward.ToString());
        }
        foreach (SymbolListEntry sle in symbolList) {
            if (sle.Inst == null) {
                // A single entry without an instrument aborts the rebuild, leaving the previous
                // cache and instList in place.
                log.Error("RebuildBarCache attempted with null instrument:" + sle);
                return;
            }

            BarCache curCache= sle.Inst.GetBarCache(pbw);
            if (curCache != null) {
                sle.ExpDate = GetActualExpDate(sle, curCache);
                sle.AdjustedEndTime= AdjustForRolloverRule(sle.ExpDate);
            }
        }

        List<InstEntry> instEntries= new List<InstEntry>();
        if (log.IsDebugEnabled) {
            LogSymbolList(symbolList);
        }
        bool addedBars= false;
        InstEntry lastInstOnDate= null;
        // With no more entries than consForward the loop never runs and an empty cache is
        // installed.
        for (int i= this.consForward; i < symbolList.Count; i++) {
            SymbolListEntry sle= symbolList[i];
            SymbolListEntry nextSle= symbolList[i-this.consForward];

            BarCache symCache= sle.Inst.GetBarCache(pbw);

            // Existing comment aside, skipping keeps firstBarTime unchanged, so the next contract
            // fills from the same point.
            if (symCache == null) { // e.g. Not entitled to the symbols bar data
                if (log.IsDebugEnabled) {
                    log.Debug("RebuildBarCache2: " +sle.Symbol+", EMPTY BAR CACHE");
                }
                continue;
            }

            DateTime endTime= nextSle.AdjustedEndTime;

            int cacheCount= barCache.Count;
            if (log.IsDebugEnabled) {
                log.Debug("RebuildBarCache3 :" +sle.Symbol+", stTm:" + firstBarTime.ToString() +
                               ", endTm:" + endTime.ToString() +
                               ", SymCache:" +symCache.ToString() + ", fullCache:" +barCache.ToString());
            }
            
            // In the true branch barCache[cacheCount] is read as the first bar this contract
            // added, so a true result is taken to mean bars were appended.
            if (barCache.AppendRangeFromFullCache(symCache, firstBarTime, endTime)) {
                DateTime lastBarTime= barCache.NewestBar.Time;
                // When the contract's last bar is today or later but before the latest requested
                // date, its entry is stretched to the earlier of that date and its rollover end so
                // live bars after the stored ones still route to it; otherwise the entry ends at
                // its last bar.
                if (lastBarTime >= timeKeeper.UtcNow.Date && lastBarTime < latestDateRequested) {
                    endTime = (latestDateRequested < endTime) ? latestDateRequested : endTime;
                    if (log.IsDebugEnabled) {
                        log.Debug("RebuildBarCache4:" + sle.Symbol + " EndTimeInFuture:" + endTime.ToString());
                    }
                } else {
                    endTime = lastBarTime;
                }
                firstBarTime= barCache[cacheCount].Time;

                InstEntry curEntry= new InstEntry(sle.Inst, endTime, firstBarTime, sle.ExpDate);
                instEntries.Add(curEntry);

                if (log.IsDebugEnabled) {
                    log.Debug("RebuildBarCache5 #:" + barCache.Count.ToString() +
                                   ", st:" + firstBarTime.ToString() + ", end;" + endTime.ToString() +
                                   ", First:" + barCache[cacheCount]?.ToString() +
                                   ", Newest:" + barCache.NewestBar?.ToString() +
                                   ", instEntry:" + curEntry);
                }

                // The next contract picks up the day after this one's entry ends.
                firstBarTime= endTime.AddDays(1);
                addedBars= true;
                lastInstOnDate= null;

                if (log.IsDebugEnabled) {
                    log.Debug("RebuildBarCache6 StTime:" + firstBarTime.ToString() +
                                   ", endDate:"+ this.lastBarRequest.EndDate.ToString()+
                                   ", latest: "+latestDateRequested.ToString()+", "+curEntry);
                }
                // Once the next start reaches the latest requested date, no further contracts are
                // needed.
                if (firstBarTime >= latestDateRequested) {
                    break;
                }
                continue;
            } else {
                // The first contract that adds nothing after a run of successes is kept as a
                // candidate open-ended entry starting where the last one stopped; it is added at
                // the end only if no later contract adds bars, since a success resets it.
                if (addedBars) {
                    addedBars= false;

                    lastInstOnDate= new InstEntry(sle.Inst, DateTime.MaxValue, firstBarTime, sle.ExpDate);
                    if (log.IsDebugEnabled) {
                        log.Debug("RebuildBarCache7 #:" + barCache.Count.ToString() +
                                   ", st:"+firstBarTime.ToString()+" , end;" + endTime.ToString() +
                                   ", sym:" + sle);
                    }
                }
            }
        }

        if (lastInstOnDate != null) {
            instEntries.Add(lastInstOnDate);
        }

        if (log.IsDebugEnabled) {
            LogSymbolList(instEntries);
        }
        
        // For Volume and OpenInterest rules the date-based splits are only a starting point;
        // AdjustForVOI may move them and PruneInstEntries drops entries left empty.
        if (rolloverRule.Rollover == RolloverRules.RolloverType.Volume ||
            rolloverRule.Rollover == RolloverRules.RolloverType.OpenInterest) {
            AdjustForVOI(pbw, barCache, instEntries);
            instEntries = PruneInstEntries(instEntries);
        }

        // instList has to be assigned before AdjustBars, which looks up entries through
        // FindInstEntryIndexOnDate.
        this.instList= instEntries.ToArray();

        if (rolloverRule.Adjust) {
            AdjustBars(barCache);
        }

        SetBarCache(barCache, pbw);
    }

/// <summary>
/// Returns the symbol that is currently around on the given day, 
/// given the day that the symbol wasn't trading
/// </summary>
/// <param name="dt"></param>
/// <returns></returns>
    private InstEntry FindSymbolOnDate(DateTime dt) {
        // Returns null when dt is later than every entry's last bar.
        int index= FindInstEntryIndexOnDate(dt);

        if (index < 0) {
            return null;
        }
        return instList[index];
    }

/// <summary>
/// Returns the symbol that is currently around on the given day, 
/// given the day that the symbol wasn't trading
/// </summary>
/// <param name="dt"></param>
/// <returns></returns>
    private int FindInstEntryIndexOnDate(DateTime dt) {
        // Relies on instList being in ascending date order: the first entry whose last bar is on
        // or after dt wins, so with entries ending at D1 < D2 a date between them maps to the
        // second, and an open-ended final entry catches every later date.
        InstEntry curInstEntry= null;
        for (int i= 0; i < instList.Length; i++) {
            curInstEntry= instList[i];
            if (curInstEntry.DateOfLastBar >= dt) {
                return i;
            }
        }

        // Too late to switch
        return -1;
    }

    /// <summary>
    /// Ignored while contract requests are outstanding, because satisfying them rebuilds the cache
    /// anyway; otherwise the width is taken from the sender's cache and the whole continuation is
    /// rebuilt and broadcast.
    /// </summary>
    private void HandleBarCacheReplace(BarCacheEventArgs eventArgs) {
        if (log.IsDebugEnabled) {
            log.Debug("Got bar cache replace:" + eventArgs);
        }
        if (outstandingRqstIds.Count > 0) {
            return;
        }

        // We always send the bar cache with the event args;
        if (eventArgs.CurBarCache == null) {
            return;
        }

        PrimitiveBarWidth pbw = ((BarCache)eventArgs.CurBarCache).PBW;

        BuildAndSendBarCacheReplace(pbw);
    }

    /// <summary>
    /// The event array has one slot per primitive width, indexed by the enum value, and only the
    /// rebuilt width's slot is filled.
    /// </summary>
    private void BuildAndSendBarCacheReplace(PrimitiveBarWidth pbw) {
        BarCacheEventArgs[] barCacheArgsArray = new BarCacheEventArgs[5];
        RebuildBarCache(pbw);

        BarCache barCache = GetBarCache(pbw);
        BarCacheEventArgs args = new BarCacheEventArgs(BAD_ID,
                                                       BarCacheEventArgs.ChangedVals.REPLACE,
                                                       barCache, 0, instList);
        barCacheArgsArray[(int)pbw] = args;

        if (log.IsDebugEnabled) {
            log.Debug("Sending Replace event:" + args);
        }

        SendBarCacheChanged(barCacheArgsArray);
    }

    /// <summary>
    /// Each contract reply removes its own id; when no sibling with the same caller id remains (see
    /// BarRequest.Equals) the cache is rebuilt and REQUEST_SATISFIED goes to the original caller
    /// under its own id, plus a REPLACE to all watchers if a replay is pending. Once nothing is
    /// outstanding, the next queued caller request is sent.
    /// </summary>
    private void HandleBarCacheRequestSatisfied(BaseInst sender, BarCacheEventArgs eventArgs) {
        BarRequest barRqst= null;

        if (!outstandingRqstIds.TryGetValue(eventArgs.RequestID, out barRqst)) {
            if (anyWatchers() && log.IsInfoEnabled) {
                log.Info("Unexpected RequestSatisfied, outstandingRqstCount: 0, " + eventArgs);
            }
            return;
        }
        outstandingRqstIds.Remove(eventArgs.RequestID);

        if (!outstandingRqstIds.Values.Contains(barRqst)) {
            if (log.IsDebugEnabled) {
                log.Debug("ListRequestSatisfied:, " + eventArgs + ", sender:" + sender + ", barRqst:" + barRqst);
            }

            RebuildBarCache(barRqst.PBW);
            BarCache barCache= GetBarCache(barRqst.PBW);
            BarCacheEventArgs args = new BarCacheEventArgs(eventArgs.CurBar, eventArgs.ChangedVal,
                                                     barCache, barRqst.MyReqId, instList);
            if (log.IsDebugEnabled) {
                log.Debug("Sending Rqst satisfied, barCacheCount:" + barCache.Count.ToString() + ", " + args);
            }
            coreMain.CoreDQ.Enqueue(barRqst.TSC.BarCacheChangedDelegate, this, args);
            if (numReplaceEventsToSend > 0) {
                if (log.IsDebugEnabled) {
                    log.Debug("Forcing replace event");
                }
                // Uses the pbw field, set by RequestSymbolListBars to the width of the request
                // just completed.
                BuildAndSendBarCacheReplace(pbw);
                numReplaceEventsToSend--;
            }
        } else if (log.IsDebugEnabled) {
            log.Debug("Partial request satisfied count:" + outstandingRqstIds.Count.ToString() + ", " + eventArgs + ", sender:" + sender);
        }
        if (outstandingRqstIds.Count == 0) {
            RequestSymbolListBars();
            if (log.IsDebugEnabled) {
                if (outstandingRqstIds.Count == 0) {
                    log.Debug("OnBarCacheChanged All requests satisfied on id" + eventArgs.RequestID.ToString());
                } else {
                    log.Debug("OnBarCacheChanged, Processing next request");
                }
            }
        }
    }

    /// <summary>
    /// Live updates pass through only when no contract request is pending, and only from the
    /// contract whose period covers the bar; updates from earlier contracts are dropped. A newer
    /// bar is appended, a bar with the newest time replaces it, and an older one is logged and
    /// ignored; the bar is added as received, without the back-adjustment.
    /// </summary>
    private void HandleCurBarNewBar(BaseInst sender, BarCacheEventArgs eventArgs) {
        if (!(outstandingRqstIds.Count == 0)) // Waiting for a bar, don't need it now.
        {
            return;
        }

        PrimitiveBarWidth pbw = ((BarCache)eventArgs.CurBarCache).PBW;

        BarCacheEventArgs[] barCacheArgsArray = new BarCacheEventArgs[5];
        BaseBar curBar = eventArgs.CurBarCache[eventArgs.CurBar];
        InstEntry instEntry = FindSymbolOnDate(curBar.Time);
        if (instEntry == null || instEntry.Inst != sender) {
            // Ignore for previous period outside of range
            return;
        }
        BarCache barCache = GetBarCache(pbw);

        BarCacheEventArgs.ChangedVals changedVal;
        if (barCache.Count == 0 || curBar.Time > barCache.NewestBar.Time) {
            barCache.AddBar(curBar);
            changedVal = BarCacheEventArgs.ChangedVals.NEW_BAR_ADDED;
        } else if (barCache.NewestBar.Time == curBar.Time) {
            barCache.ReplaceBar(curBar, barCache.NewestIndex);
            changedVal = BarCacheEventArgs.ChangedVals.CUR_BAR_CHANGED;
        } else {
            log.Warn("Ignoring out of sequence bar, curbar:" + curBar + ", newestBar:" + barCache.NewestBar + ", " + eventArgs);
            return;
        }

        //Always request a cur bar so don't need to worry about request id changing

        eventArgs = new BarCacheEventArgs(barCache.NewestIndex, changedVal, barCache, eventArgs.RequestID, instList);

        barCacheArgsArray[(int)pbw] = eventArgs;

        if (log.IsDebugEnabled) {
            log.Debug("SendBarCacheChanged:" + instEntry.Inst.Symbol + ", " + eventArgs);
        }
        SendBarCacheChanged(barCacheArgsArray);
    }

    /// <summary>
    /// Runs on the delegate queue for every watched contract's cache; after Dispose all events are
    /// dropped, and VOCV changes are forwarded only while the contract covering the current UTC
    /// time is WATCHING.
    /// </summary>
    protected void OnBarCacheChanged(IAspenDisposable sender, Object parms) {
        if (isDisposed) {
            return;
        }

        try {
            BarCacheEventArgs eventArgs = (BarCacheEventArgs)parms;

            switch (eventArgs.ChangedVal) {
            case BarCacheEventArgs.ChangedVals.CUR_BAR_CHANGED:
            case BarCacheEventArgs.ChangedVals.NEW_BAR_ADDED:
                HandleCurBarNewBar((BaseInst)sender, eventArgs);
                break;
            case BarCacheEventArgs.ChangedVals.REPLACE:
                HandleBarCacheReplace(eventArgs);
                break;
            case BarCacheEventArgs.ChangedVals.REQUEST_SATISFIED:
                HandleBarCacheRequestSatisfied((BaseInst)sender, eventArgs);
                break;
            case BarCacheEventArgs.ChangedVals.VOCV_CHANGED:
                InstEntry instEntry = FindSymbolOnDate(timeKeeper.UtcNow);
                if (instEntry == null || instEntry.Inst == null || instEntry.Inst.State != InstState.WATCHING) {
                    return;
                }
                if (log.IsDebugEnabled) {
                    log.Debug("SendVOCVChanged for:" + instEntry.Inst.Symbol);
                }
                SendVOCVChanged();
                break;
            default:
                log.Error("OnBarCacheChanged Internal error: undefined changed val:" + eventArgs.ChangedVal.ToString());
                break;
            }
        } catch (Exception e) {
            log.Warn("OnBarCacheChanged Sender:" + sender + ", parms:" + (parms != null ? parms.ToString() : null) + ", exception:" + e, e);
        }
    }


    private void onGlobalVariableChanged(IAspenDisposable sender, object parms) {
        // Cont doesn't care about time zone change- doesn't really have anything to do with it.
    }

    /// <summary>
    /// Once the connection is ready, every contract and the pseudo instrument are dropped and the
    /// last request is replayed over the whole requested range; on disconnect FOUND and WATCHING
    /// become STALE_DATA and PENDING becomes NOT_FOUND.
    /// </summary>
    protected void OnConnectionChanged(IAspenDisposable sender, Object parms) {
        if (isDisposed) {
            return;
        }

        try {
            if (log.IsDebugEnabled) {
                log.Debug("OnConnectionChanged, connected = " + parms);
            }
            if (coreMain.ConInfo.Ready) {
                DeregisterInstruments(true); // Done with existing pseudo instrument and instruments
                DoLastBarRequest();  //This will refresh bars for new server preferences
            } else if (!coreMain.Connected) {
                switch (State) {
                case InstState.STALE_DATA:
                    break; // Remain stale.
                case InstState.FOUND:
                case InstState.WATCHING:
                    SetState(InstState.STALE_DATA, "Lost server connection");
                    break;
                case InstState.PENDING:
                    SetState(InstState.NOT_FOUND, "Lost server connection");
                    break;
                }
            }
        } catch (Exception e) {
            log.Warn("OnConnectionChanged:" + e);
        }
    }

    /// <summary>
    /// The rule is re-read from the list under the same number, and only a rule that compares
    /// unequal triggers work; passing null codes and -1 makes SetParameters take both month codes
    /// and forward count from the new rule before the last request is replayed.
    /// </summary>
    protected void OnRolloverRuleChanged(IAspenDisposable sender, Object parms) {
        if (isDisposed) {
            return;
        }

        try {
            if (rolloverRule != null) {
                RolloverRules newRule = RolloverSet.RolloverRulesList[rolloverRule.RuleNum - 1];
                if (!newRule.Equals(rolloverRule)) {
                    if (log.IsDebugEnabled) {
                        log.Debug("Rollover rule changed from:" + rolloverRule?.ToString() + ", TO:" + newRule);
                    }
                    rolloverRule = newRule;
                    SetParameters(prefix, null, -1, newRule); // Keep previous everything else
                    DoLastBarRequest();
                }
            }
        } catch (Exception e) {
            log.Warn("OnRolloverRuleChanged:" + e);
        }
    }

    /// <summary>
    /// Replays the last caller's target, window and width over the union of all requested dates,
    /// and counts one more forced REPLACE so every watcher receives the rebuilt series, not just
    /// that caller.
    /// </summary>
    private void DoLastBarRequest() {
        if (lastBarRequest != null) {
            DoBarRequest(lastBarRequest.TSC, earliestDateRequested, latestDateRequested,
                         lastBarRequest.BarWindow, lastBarRequest.PBW);
            numReplaceEventsToSend++;
            if (log.IsDebugEnabled) {
                log.Debug("DoLastBarRequest, numReplaceEventsToSend");
            }
        }
    }

    /// <summary>
    /// Pseudo instrument events go to OnPseudoInstEvent; contract events update entries and retry
    /// dispatch of queued requests; a not-found contract that becomes WATCHING or FOUND resets
    /// earliestStartTime so the replayed request rebuilds the symbol list.
    /// </summary>
    internal void OnInstChanged(Object o, InstEventArgs e) {
        if (isDisposed) {
            return;
        }

        // Note that SymbolListEntries are matched to inst by reference, while instEntries use actual symbol strings
        try {
            if (e.BaseInst == pseudoInst) {
                OnPseudoInstEvent(e);
                return;
            }

            List<SymbolListEntry> foundSymbols = SymbolListEntries(e.BaseInst);
            if (foundSymbols.Count > 0) {
                switch (e.WhatChanged) {
                case InstEventArgs.ChangedVals.STATE_CHANGED:
                    switch (e.State) {
                    case InstState.NOT_FOUND:
                        RemoveSymListEntries(foundSymbols);
                        break;
                    case InstState.WATCHING:
                        SetSymListWatchingFields(foundSymbols);
                        break;
                    case InstState.PENDING:
                        break;
                    case InstState.FOUND:
                        break;
                    case InstState.STALE_DATA:
                        break;
                    default:
                        log.Warn("Unexpected InstState:" + e);
                        break;
                    }

                    RequestSymbolListBars();

                    break;
                case InstEventArgs.ChangedVals.DATA_CHANGED:
                    SetSymListWatchingFields(foundSymbols);
                    RequestSymbolListBars();
                    break;
                default:
                    log.Warn("Unknown event:" + e);
                    break;
                }
            } else {
                foundSymbols = NotFoundSymbolListEntries(e.BaseInst);
                if (foundSymbols.Count > 0 && e.WhatChanged == InstEventArgs.ChangedVals.STATE_CHANGED) {
                    if (e.State == InstState.WATCHING || e.State == InstState.FOUND) {
                        log.Info("NotFoundSymbol " + e.BaseInst.Symbol + " changed to " + e.State.ToString());
                        earliestStartTime= DateTime.MaxValue;
                        DoLastBarRequest();
                    }
                }
            }
        } catch (Exception ex) {
            log.Error(ex, ex);
        }
    }

    /// <summary>
    /// An empty list counts as all watching.
    /// </summary>
    private bool AllSymbolsWatching() {
        foreach(SymbolListEntry sle in symbolList) {
            if (sle.State != InstState.WATCHING) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Sends at most one queued caller request, and only when every contract is WATCHING; each
    /// distinct instrument is asked once, and each non-zero reply id is registered with a copy of
    /// the request keyed by that id.
    /// </summary>
    private void RequestSymbolListBars() {
        if (outstandingRequests.Count==0) {
            return;
        }

        if (!AllSymbolsWatching()) {
            return;
        }
        
        BarRequest curRqst= outstandingRequests.Dequeue();

        // From here RequiresBarWidth reports this request's width.
        this.pbw = curRqst.PBW;

        if (log.IsDebugEnabled) {
            log.Debug("RequestSymbolListbars:" + curRqst);
        }
        List<BaseInst> requestedSymbols= new List<BaseInst>();
        foreach (SymbolListEntry sym in symbolList) {
            if (sym.Inst == null) {
                log.Warn("RequestSymbolListBars found null instrument:" + sym);
                continue;
            }
            if (!requestedSymbols.Contains(sym.Inst)) {
                requestedSymbols.Add(sym.Inst);
            } else {
                if (log.IsDebugEnabled) {
                    log.Debug("Not requesting:"+sym);
                }
                continue;
            }

            int retVal;
            if (curRqst.BarWindow == null) {
                retVal= sym.Inst.RequestBars(this, curRqst.StartDate, curRqst.EndDate, curRqst.PBW);
            } else {
                retVal= sym.Inst.RequestBarWindow(this, curRqst.BarWindow, curRqst.PBW);
            }
            if (retVal != 0) {
                sym.Inst.AddBarCacheWatcher(this);
                BarRequest newRqst= new BarRequest(retVal, curRqst.MyReqId, curRqst.StartDate, curRqst.EndDate,
                                                   curRqst.BarWindow, curRqst.PBW, curRqst.TSC);
                outstandingRqstIds[retVal]= newRqst;
                if (log.IsDebugEnabled) {
                    log.Debug("RequestSymListBars for:"+sym.Symbol+", "+newRqst);
                }
            }
        }
        if (log.IsDebugEnabled) {
            log.Debug("Requested "+requestedSymbols.Count.ToString()+" symbols out of "+symbolList.Count.ToString());
        }
    }

    /// <summary>
    /// The same field bit array is returned whatever the instrument id.
    /// </summary>
    public BitArray GetInstFieldsBitArray(int instId) { return currentlyWatchedBitArray; }
    public DQDelegate InstrumentChangedDelegate { get { return instEventDelegate; } }

    /// <summary>
    /// Looks at the pseudo instrument's symbol: a digit second from last, as in "XH12", counts as a
    /// two-digit year, while "XH1" does not; symbols of two characters or fewer never do.
    /// </summary>
    bool IsTwoDigitYearSymbol() {
        string symbol= pseudoInst.InstData.Symbol;
        int len= symbol.Length;
        if (len <= 2) {
            return false;
        }
        char secondFromLast = symbol[len-2];
        return (secondFromLast >= '0' && secondFromLast <= '9');
    }

    /// <summary>
    /// A WATCHING pseudo instrument is accepted only if it is a future (test symbols excepted),
    /// otherwise this instance becomes NOT_FOUND; on acceptance it forwards VOCV, may switch
    /// Standard or Globex to the two-digit form, and retries dispatch of queued requests.
    /// </summary>
    internal void OnPseudoInstEvent (InstEventArgs e) {
        if (isDisposed) {
            return;
        }

        try {
            if (log.IsDebugEnabled) {
                log.Debug("pseudoInst changed myId:"+Id.ToString()+", myState: " + State.ToString()+", "+e);
            }
            switch (e.WhatChanged) {
            case InstEventArgs.ChangedVals.STATE_CHANGED:
                if (State != e.State) {
                    if (e.State == InstState.WATCHING) {
                        if (pseudoInst.InstData.InstType != InstrumentType.FUTURE && !IsTestSymbol()) {
                            SetState(InstState.NOT_FOUND, "Continuation must be a Future: " +
                                      Prefix+" is a "+pseudoInst.InstData.InstType?.ToString());
                        } else {
                            SetState(e.State, e.Message);
                            if (log.IsDebugEnabled) {
                                log.Debug("PseudoInst became watching: sending VOCVChanged");
                            }
                            SendVOCVChanged();
                            // Switch to two digit year symbols when the pseudo instrument's symbol uses them
                            if (symbologyType == SymbologyType.Standard) {
                                if (IsTwoDigitYearSymbol()) {
                                    symbologyType= SymbologyType.Standard2Yr;
                                }
                            } else if (symbologyType == SymbologyType.Globex) {
                                if (IsTwoDigitYearSymbol()) {
                                    symbologyType= SymbologyType.Globex2Yr;
                                }
                            }
                            RequestSymbolListBars();
                        }
                    } else {
                        SetState(e.State, e.Message);
                    }
                }
                break;
            case InstEventArgs.ChangedVals.DATA_CHANGED:
                // Field changes on the pseudo instrument are forwarded unchanged to this
                // instance's own field watchers.
                BitArray changedFields = InstField.buildBitArray(e.WhatDataChanged);
                NotifyChangedInstFields(changedFields); // just passthrough
                break;
            default:
                log.Warn("Unknown event:" + e);
                break;
            }
        }
        catch (Exception ex) {
            log.Warn("OnPseudoInstEvent:" + e, ex);
        }
    }


/***************** IInstrumentWatcher methods *******************/
    private void OnInstrumentEvent(IAspenDisposable sender, Object parms) {
        if (isDisposed) {
            return;
        }

        try {
            InstEventArgs e= (InstEventArgs)parms;
            if (e.BaseInst== pseudoInst) {
                OnPseudoInstEvent(e);
            } else {
                log.Warn("Unexpected instrument event:" + (parms != null ? parms.ToString() : null) + ", pseudoInst:" + pseudoInst);
            }
        }
        catch (Exception e) {
            log.Error(e, e);
        }
    }

    bool isDisposed= false;
    public bool IsDisposed { get { return isDisposed; } }

    /// <summary>
    /// The flag is set first so the handlers and the logging in DeregisterInstruments stay quiet
    /// during teardown, and a second call returns at once.
    /// </summary>
    public override void Dispose() {
        if (isDisposed) {
            return;
        }

        isDisposed = true;
        base.Dispose();
        DeregisterInstruments(true);
        DeRegisterForGlobalEvents();
    }
}
}
