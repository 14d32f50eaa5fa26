/*
 * Defines the fixed set of Time and Sales Cache field descriptors, plus TSCTick, a price, size and
 * bate triple with text formatting. Each public static descriptor is built by
 * TSCDescriptorFactory, which also appends it to the shared static list. Lookup by list position,
 * id, mapping name or display name reads that list. BuildLocalizedDescriptors rewrites display
 * names and descriptions in place, so every holder of a descriptor sees the new text.
 */
using SelreVel.Core.API.Main;
using System;
using System.Collections.Generic;


namespace SelreVel.Core.API.TSC {

    /// <summary>
    /// TSCDescriptor is an ID for a Time and Sales Cache(TSC) field type.
    /// The class also contains a collection of all defined TSCDescriptors.
    /// </summary>
	public class TSCDescriptor : IEquatable<TSCDescriptor> {

        // this list is how this class maintains its state.
        private static List<TSCDescriptor> allFields = new List<TSCDescriptor>();

        // these are the TSC field IDs.

        // OPEN_ID through LAST_ID must be contiguous and in order. They must also be scalable.
        public const int OPEN_ID = 1;
        /// <summary>
        /// Static initializers run in textual order, so allFields must stay declared above this
        /// line or the factory would add to a null list. Each call appends in order, so the 22
        /// built-in descriptors sit at list index id - 1.
        /// </summary>
        public static TSCDescriptor OPEN = TSCDescriptorFactory(OPEN_ID, "Open", "", true);

        public const int HIGH_ID = 2;
        public static TSCDescriptor HIGH = TSCDescriptorFactory(HIGH_ID, "High", "", true);

        public const int LOW_ID = 3;
        public static TSCDescriptor LOW = TSCDescriptorFactory(LOW_ID, "Low", "", true);

        public const int LAST_ID = 4;
		public static TSCDescriptor LAST = TSCDescriptorFactory( LAST_ID, "Last", "", true );

        public const int VOLUME_ID = 5;
        public static TSCDescriptor VOLUME = TSCDescriptorFactory(VOLUME_ID, "Volume", "", false);

        public const int OPEN_INT_ID = 6;
        public static TSCDescriptor OPEN_INT = TSCDescriptorFactory(OPEN_INT_ID, "OpenInt", "", false);

        public const int PF_DIRECTION_ID = 7;
        public static TSCDescriptor PF_DIRECTION = TSCDescriptorFactory(PF_DIRECTION_ID, "PFDirection", "", false);

        public const int DOT_TICK_ID = 8;
        public static TSCDescriptor DOT_TICK = TSCDescriptorFactory(DOT_TICK_ID, "DotTick", "", true);

        public const int AVG_TICK_ID = 9;
        public static TSCDescriptor AVG_TICK = TSCDescriptorFactory(AVG_TICK_ID, "AvgTick", "", true);

        public const int MID_POINT_ID = 10;
        public static TSCDescriptor MID_POINT = TSCDescriptorFactory(MID_POINT_ID, "MidPoint", "", true);

        public const int AVG_ID = 11;
		public static TSCDescriptor AVG = TSCDescriptorFactory( AVG_ID, "Average", "", true );

        public const int TRUE_HIGH_ID = 12;
        public static TSCDescriptor TRUE_HIGH = TSCDescriptorFactory(TRUE_HIGH_ID, "TrueHigh", "", true);

        public const int TRUE_LOW_ID = 13;
        public static TSCDescriptor TRUE_LOW = TSCDescriptorFactory(TRUE_LOW_ID, "TrueLow", "", true);

        public const int TRUE_RANGE_ID = 14;
        public static TSCDescriptor TRUE_RANGE = TSCDescriptorFactory(TRUE_RANGE_ID, "TrueRange", "", true);

        public const int FIRST_STUDY_ID = 15;    
        public static TSCDescriptor FIRST_STUDY = TSCDescriptorFactory(FIRST_STUDY_ID, "FirstStudy", "", true);

        public const int BUY_VOLUME_ID = 16;
        public static TSCDescriptor BUY_VOLUME = TSCDescriptorFactory(BUY_VOLUME_ID, "BuyVolume", "", false);

        public const int SELL_VOLUME_ID = 17;
        public static TSCDescriptor SELL_VOLUME = TSCDescriptorFactory(SELL_VOLUME_ID, "SellVolume", "", false);

        public const int ATO_VOLUME_ID = 18;
        public static TSCDescriptor ATO_VOLUME = TSCDescriptorFactory(ATO_VOLUME_ID, "ATOVolume", "", false);

        public const int VALUE_ID = 19;
        public static TSCDescriptor VALUE = TSCDescriptorFactory(VALUE_ID, "Value", "", false);

        public const int BUY_VALUE_ID = 20;
        public static TSCDescriptor BUY_VALUE = TSCDescriptorFactory(BUY_VALUE_ID, "BuyValue", "", false);

        public const int SELL_VALUE_ID = 21;
        public static TSCDescriptor SELL_VALUE = TSCDescriptorFactory(SELL_VALUE_ID, "SellValue", "", false);

        public const int ATO_VALUE_ID = 22;
        public static TSCDescriptor ATO_VALUE = TSCDescriptorFactory(ATO_VALUE_ID, "ATOValue", "", false);
        
        protected const int CUSTOM_ID = 2000;
        // The price series of point-and-figure, Renko and line-break bars are the plain price
        // series; their direction series is PF_DIRECTION.
        public const int PF_OPEN_ID = OPEN_ID;
        public const int PF_HIGH_ID = HIGH_ID;
        public const int PF_LOW_ID = LOW_ID;
        public const int PF_CLOSE_ID = LAST_ID;
        /// <summary>
        /// These aliases carry the same ids, so FromId(pitCloseID) returns LAST rather than a
        /// separate descriptor.
        /// </summary>
        public const int pitOpenID = OPEN_ID;
        public const int pitHighID = HIGH_ID;
        public const int pitLowID = LOW_ID;
        public const int pitCloseID = LAST_ID;
        public const int pitPFDirectionID = PF_DIRECTION_ID;
        private static int tscId = CUSTOM_ID;
        
        protected string mappingName;
        /// <summary>
        /// Every built-in descriptor starts with an empty display name and a null description until
        /// localization or a setter fills them in.
        /// </summary>
        protected string displayName;
        protected string description;
        protected int id;
        private bool isScaleable;

        /// <summary>
        /// The constructor is private, so instances are only created inside this class;
        /// TSCDescriptorFactory is what registers them in allFields.
        /// </summary>
        private TSCDescriptor(int myId, string mappingName, string displayName, bool isScaleable) {
            this.id = myId;
            this.mappingName = mappingName;
            this.displayName = displayName;
            this.isScaleable = isScaleable;
        }

        public int Id {
            get { return id; }
        }
        public string MappingName {
			get { return mappingName; }
		}
		public string DisplayName {
			get { return displayName; }
			set { displayName = value; }
		}
		public string Description {
			get { return description; }
			set { description = value; }
		}
		public bool IsScaleable {
			get { return isScaleable; }
		}
		
        /// <summary>
        /// Equality looks only at id; names, description and scalability are ignored.
        /// </summary>
        public bool Equals(TSCDescriptor other) {
            return other != null && this.id == other.id;
        }
        public sealed override bool Equals(Object obj) {
			TSCDescriptor tscInfo = obj as TSCDescriptor;
			return (tscInfo != null) && (tscInfo.id == this.id);
		}

        // returning a unique int computed from the TSCDescriptor ID of this class satisfies the unique requirement of GetHashCode.
        public sealed override int GetHashCode() {
            // Returning the id keeps the hash consistent with Equals: equal descriptors share an
            // id and so hash alike, for example LAST hashes to 4.
            return id;
        }

        /// <summary>
        /// Before localization this prints an empty display name, and a null description adds
        /// nothing after "Desc:".
        /// </summary>
        public override String ToString() {
            return "DispName:" + displayName + ", MapName:" + mappingName + ", Desc:" + description;
        }

        private static int GetNextId(){
            if (tscId < int.MaxValue) {
                return tscId++;
            } else {
                return -1;
            }
        }

        /// <summary>
        /// Creates the descriptor and registers it, so every instance made here becomes visible to
        /// the static lookups.
        /// </summary>
        private static TSCDescriptor TSCDescriptorFactory(int myId, string mappingName, string displayName, bool isScaleable) {
            TSCDescriptor tscDescriptor = new TSCDescriptor(myId, mappingName, displayName, isScaleable);
            allFields.Add(tscDescriptor);
            return tscDescriptor;
        }
        /// <summary>
        /// Looks up keys such as "TSCDescriptor.Open.DisplayName" for each registered descriptor. A
        /// null result keeps the current text, so missing entries leave the empty default in place.
        /// </summary>
        internal static void BuildLocalizedDescriptors() {
            foreach (TSCDescriptor desc in allFields) {
                string locDescName = CoreMain.GetLocalizedString("TSCDescriptor." + desc.MappingName + ".DisplayName");
                if (locDescName != null) {
                    desc.displayName = locDescName;
                }
                string locDescDesc = CoreMain.GetLocalizedString("TSCDescriptor." +   desc.MappingName + ".Description");
                if (locDescDesc != null) {
                    desc.Description = locDescDesc;
                }
            }
        }
        public static int TSCDescriptorCount {
            get { return allFields.Count; }
        }

        /// <summary>
        /// The argument is a list position, not an id: GetTSCDescriptor(0) returns OPEN, whose id
        /// is 1. An out-of-range index returns null.
        /// </summary>
        public static TSCDescriptor GetTSCDescriptor(int index) {
            if (index >= 0 && index < allFields.Count) {
                return allFields[index];
            } else {
                return null;
            }
        }
        /// <summary>
        /// Gets the TSCDescriptor with the invariant name. Used for reading properties files which require en-US culture representation.
        /// </summary>
        /// <param name="invariantName">Name of the invariant.</param>
        /// <returns></returns>
        public static TSCDescriptor GetByInvariantName(string invariantName) {
            // Case is ignored by lowercasing both sides. The first match in registration order
            // wins, and no match returns null.
            foreach (TSCDescriptor var in allFields) {
                if (String.Compare(var.MappingName.ToLower(), invariantName.ToLower()) == 0) {
                    return var;
                }
            }
            return null;
        }
        
        public static TSCDescriptor GetByDisplayName(String dispName) {
            // Until display names are localized, all of them are empty, so GetByDisplayName("")
            // returns OPEN as the first entry. A null argument throws when ToLower is called on
            // it.
            foreach (TSCDescriptor var in allFields) {
                if (String.Compare(var.DisplayName.ToLower(), dispName.ToLower()) == 0) {
                    return var;
                }
            }
            return null;
        }
        /// <summary>
        /// This is a linear scan by id. An unknown id, such as a value in the custom range, returns
        /// null.
        /// </summary>
        public static TSCDescriptor FromId(int id) {
			foreach (TSCDescriptor var in allFields) {
				if (var.id == id) {
					return var;
				}
			}
			return null;
        }
        
    }

    /// <summary>
    /// A price, a size, and Bate. All APIs in the FE, including those in the Vendor interface, should use this class for ticks.
    /// Bate can be created from a TickSale message, a TickBid message, or a TickAsk message.
    /// </summary>
	public class TSCTick {
		/// <summary>
		/// The price is kept as a raw integer and is only converted through a scale in
		/// ToScaledString.
		/// </summary>
		private int price;
		private int size;
		private SelreVel.Core.API.Util.AspenBate bate;

		public TSCTick( int price, int size, SelreVel.Core.API.Util.AspenBate bate ) {
			this.price = price;
			this.size = size;
			this.bate = bate;
		}

        public int Price {
            get { return price; }
        }

        public int Size {
            get { return size; }
        }

        public SelreVel.Core.API.Util.AspenBate Bate {
            get { return bate; }
        }

        public override string ToString() {
            // For example, price 12345, a BID bate and size 10 give "TSCTick: 12345b:10".
            return "TSCTick: " + price.ToString() + FormatBate() + ":" + size.ToString();
        }

        public string ToScaledString(SelreVel.Core.API.Util.InstEnums.ScaleFactors scaleFactor) {
            // Builds the scale from the given factor, and AspenPrice renders the raw price with it
            // in place of the bare integer.
            SelreVel.Core.API.Price.AspenScale scaleInfo = SelreVel.Core.API.Price.AspenScale.scaleFactory(scaleFactor);
            SelreVel.Core.API.Price.AspenPrice displayPrice = new SelreVel.Core.API.Price.AspenPrice(this.price, scaleInfo);

            return "TSCTick: " + displayPrice + FormatBate() + ":" + size.ToString();
        }

		public string FormatBate() {
			string bateString = null;
			// ASK, BID and SETTLE map to a letter and TRADE maps to a space. Any other code leaves
			// null, which adds nothing when concatenated, so the output becomes "TSCTick:
			// 12345:10".
			switch ( this.bate.MyBateCode ) {
                case SelreVel.Core.API.Util.AspenBate.BateCode.ASK:    bateString = "a"; break;
                case SelreVel.Core.API.Util.AspenBate.BateCode.BID: bateString = "b"; break;
                case SelreVel.Core.API.Util.AspenBate.BateCode.TRADE: bateString = " "; break;
                case SelreVel.Core.API.Util.AspenBate.BateCode.SETTLE: bateString = "s"; break;
			}
			return bateString;
		}
	}

}
