namespace SelreVel.Core.API.Exchange {

	using System;
	using System.Collections.Generic;
	using Main;
	using SelreVel.Logging;

	/// <summary>
	/// Holds all exchange information exchanged via EXCH messages.
	///	This is a singleton class.
	/// </summary>
	public class ExchangeCollection {
		/// <summary>
		/// One logger shared by every instance, named after the declaring type.
		/// </summary>
		private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
		/// <summary>
		/// Only accessor for the singleton.
		/// </summary>
		public static ExchangeCollection Instance = new ExchangeCollection ();

		/// <summary>
		/// Keyed by exchange number, so a later part with the same number replaces the earlier
		/// entry rather than adding a second one.
		/// </summary>
		private IDictionary<int, ExchangeInfo> exchangeInfoSet;

		// Used to keep track of what messages we've received for this mult-ple part exchange
		// info msg from the server.
		private int expectedMessageCount = 0;
		/// <summary>
		/// Initializes a new instance of the <see cref="SelreVel.Core.API.Exchange.ExchangeCollection"/> class.
		/// </summary>
		private ExchangeCollection() {
			this.exchangeInfoSet = new Dictionary<int, ExchangeInfo>();
			this.emptyExchangeInfo = new ExchangeInfo[0];
			this.printableInfoSet = emptyExchangeInfo;
		}

		private ExchangeInfo[] printableInfoSet;
		private ExchangeInfo[] emptyExchangeInfo;

		/// <summary>
		/// A snapshot of the Exchange information.
		/// </summary>
		public ExchangeInfo[] ExchangeInfoSet {
			get {
				// The snapshot is rebuilt only while the cached array is empty. Parse puts the
				// shared empty array back, so the first read after any update copies the table
				// again. An empty table keeps returning the empty array, never null.
				if (printableInfoSet.Length == 0 && exchangeInfoSet != null && exchangeInfoSet.Count > 0) {
					ICollection<ExchangeInfo> values = exchangeInfoSet.Values;
					this.printableInfoSet = new ExchangeInfo[values.Count];
					values.CopyTo(this.printableInfoSet, 0);
				}
				return this.printableInfoSet;
			}
		}

		/// <summary>
		/// Determines whether the specified exchNum is in house exchange.
		/// </summary>
		/// <remarks></remarks>
		/// <returns><c>true</c> if the specified exchNum is in house exchange; otherwise, <c>false</c>.</returns>
		/// <param name="exchNum">
		/// A <see cref="System.Int32"/>
		/// </param>
		public static bool IsInHouseExchange(int exchNum) {
			// In-house numbers are 0 and 250 through 255 inclusive. For example, 252 gives true
			// and 249 gives false.
			return (exchNum == 0 || (exchNum >= 250 && exchNum <= 255));
		}

		/// <summary>
		/// Determines whether this instance is parse success.
		/// </summary>
		/// <remarks></remarks>
		/// <returns>
		/// A <see cref="System.Boolean"/>
		/// </returns>
		public bool IsParseSuccess() {
			// Counts distinct exchange numbers, because duplicates replace each other. Receiving
			// every part still fails this check if two parts share a number.
			return this.exchangeInfoSet.Count == this.expectedMessageCount;
		}

		/// <summary>
		/// Update this class with the response from the workstation.
		/// </summary>
		/// <remarks></remarks>
		/// <returns>
		/// A <see cref="System.Int32"/>
		/// </returns>
		/// <param name="resp">
		/// A <see cref="SelreVel.Core.Msg.asapServerResp.GetExchangeInfoResp"/>
		/// </param>
		internal int Parse(Msg.asapServerResp.GetExchangeInfoResp resp) {
			// Drop the cached snapshot first, so no read after this call sees the table as it was
			// before.
			this.printableInfoSet = emptyExchangeInfo;
			// A main message starts a new round. It empties the table and records how many parts
			// follow. It returns 0 because no entry has been added yet.
			if(resp.IsMain) {
				exchangeInfoSet.Clear();
				this.expectedMessageCount = resp.Count;
				return 0;
			} else {
				ExchangeInfo ei = new ExchangeInfo(resp);

				// The newer entry wins. The old one is logged and removed before the index check
				// below, so it does not count toward the expected position.
				if(exchangeInfoSet.ContainsKey(ei.Exchange)) {
					log.Warn("Duplicate exchange found old: " + exchangeInfoSet[ei.Exchange] + " new: " + ei);
					exchangeInfoSet.Remove(ei.Exchange);
				}

				int parseStatus = 0;
				// Parts are expected in index order starting at 0, so the next index should equal
				// the number of entries already held. A larger index means a part was skipped. The
				// entry is still stored, but the call reports -1.
				if (resp.Index > exchangeInfoSet.Count) {
					log.Warn ("Expecting ExchInfo Index " + exchangeInfoSet.Count + ", receiving " + resp.Index + " [" + resp.Exchange + "]");
					parseStatus = -1;
				}
				exchangeInfoSet.Add(ei.Exchange, ei);
				// Returns 1 only when the part with the last index arrives with no gap detected in
				// this call. For example, when Count is 3 that is index 2. Every other part
				// returns 0 or -1.
				if (parseStatus == 0 && resp.Index == this.expectedMessageCount-1) {
					return 1;	// this indicates a successful parse.
				} else {
					return parseStatus;
				}
			}
		}

		// public methods

		/// <summary>
		/// Gets the exchange info.
		/// </summary>
		/// <remarks></remarks>
		/// <returns>
		/// A <see cref="ExchangeInfo"/>
		/// </returns>
		/// <param name="exchange">
		/// A <see cref="System.Int32"/>
		/// </param>
		public ExchangeInfo GetExchangeInfo(int exchange) {
			ExchangeInfo val;
			
			// Unknown numbers give null rather than an exception.
			if (!exchangeInfoSet.TryGetValue(exchange, out val)) {
				return null;
			}
			
			return val;
		}

		/// <summary>
		/// Gets all of the exchange info.
		/// </summary>
		/// <remarks></remarks>
		/// <returns>
		/// A <see cref="ExchangeInfo[]"/>
		/// </returns>
		public ExchangeInfo[] GetExchangeInfo(){
			// Unlike ExchangeInfoSet, this returns null and not an empty array when no exchanges
			// are held. Each call returns a new array.
			if (exchangeInfoSet != null && exchangeInfoSet.Count > 0){
				ExchangeInfo[] ex = new ExchangeInfo[exchangeInfoSet.Values.Count];
				exchangeInfoSet.Values.CopyTo(ex, 0);
				return ex;
			}
			return null;
		}

		/// <summary>
		/// Gets the exchange info by description.
		/// </summary>
		/// <remarks>
		/// A description of the exchange (of the exchange display code).  Examples: NZ, AL; TA; CN, etc.
		/// </remarks>
		/// <returns>
		/// A <see cref="ExchangeInfo"/>
		/// </returns>
		/// <param name="description">
		/// A <see cref="System.String"/>
		/// </param>
		public ExchangeInfo GetByDescription(string description) {
			
			// Linear scan with exact, case-sensitive string equality. If descriptions repeat,
			// which entry is returned depends on dictionary enumeration order.
			foreach(KeyValuePair<int, ExchangeInfo> kvp in exchangeInfoSet) {
				ExchangeInfo ei = kvp.Value;
				if (ei.Description == description) {
					return ei;
				}
			}
			
			return null;
		}

		/// <summary>
		/// Returns a <see cref="System.String"/> that represents the current <see cref="SelreVel.Core.API.Exchange.ExchangeCollection"/>.
		/// </summary>
		/// <remarks>
		/// Since this is a huge dataset, ToString does not actually print out anything.
		/// </remarks>
		/// <returns>
		/// A <see cref="System.String"/> that represents the current <see cref="SelreVel.Core.API.Exchange.ExchangeCollection"/>.
		/// </returns>
		public override string ToString() {
			// Always empty.
			return String.Empty;
		}
	}
}
