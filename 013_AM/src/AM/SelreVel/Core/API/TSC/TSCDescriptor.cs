using System;
using System.Collections.Generic;

namespace AM.SelreVel.Core.API.TSC
{
    /// <summary>
    /// Represents description for each computation in TSC.
    /// </summary>
    public class TSCDescriptor : IEquatable<TSCDescriptor>
    {
        // Built-in description IDs.
        // NOTE: It is essential that the IDs appear in the same sequence below.
        // i.e static TSCDescriptor OPEN description will have ID equal to 1 and so forth.
        // Web API treats this same.
        public const int OPEN_ID = 1;
        /// <summary>
        /// Built-in IDs run from 1 upward in the same order as the static fields below.
        /// </summary>
        public const int HIGH_ID = 2;
        public const int LOW_ID = 3;
        public const int LAST_ID = 4;
        public const int VOLUME_ID = 5;
        public const int OPEN_INT_ID = 6;
        public const int PF_DIRECTION_ID = 7;
        public const int DOT_TICK_ID = 8;
        public const int AVG_TICK_ID = 9;
        public const int MID_POINT_ID = 10;
        public const int AVG_ID = 11;			// Avg (h, l, c), 3 day
        public const int TRUE_HIGH_ID= 12;
        public const int TRUE_LOW_ID = 13;
        public const int TRUE_RANGE_ID = 14;
        public const int FIRST_STUDY_ID = 15;
        // Custom IDs start here.
        protected const int CUSTOM_ID = 2000;

        /// <summary>
        /// Must be declared before the static descriptor fields, because their initializers add to
        /// it in textual order; moving it below them leaves it null at that point.
        /// </summary>
        private static List<TSCDescriptor> allFields = new List<TSCDescriptor>();
        /// <summary>
        /// Custom IDs begin at 2000, well clear of the built-in range 1 to 15.
        /// </summary>
        private static int tscId = CUSTOM_ID;
        public static TSCDescriptor OPEN = TSCDescriptorFactory(OPEN_ID, "Open", "", true);
        public static TSCDescriptor HIGH = TSCDescriptorFactory(HIGH_ID, "High", "", true);
        public static TSCDescriptor LOW = TSCDescriptorFactory(LOW_ID, "Low", "", true);
        public static TSCDescriptor LAST = TSCDescriptorFactory(LAST_ID, "Last", "", true);
        public static TSCDescriptor VOLUME = TSCDescriptorFactory(VOLUME_ID, "Volume", "", false);
        public static TSCDescriptor OPEN_INT = TSCDescriptorFactory(OPEN_INT_ID, "OpenInt", "", false);
        public static TSCDescriptor PF_DIRECTION = TSCDescriptorFactory(PF_DIRECTION_ID, "PFDirection", "", false);
        public static TSCDescriptor DOT_TICK = TSCDescriptorFactory(DOT_TICK_ID, "DotTick", "", true);
        public static TSCDescriptor AVG_TICK = TSCDescriptorFactory(AVG_TICK_ID, "AvgTick", "", true);
        public static TSCDescriptor MID_POINT = TSCDescriptorFactory(MID_POINT_ID, "MidPoint", "", true);
        public static TSCDescriptor AVG = TSCDescriptorFactory(AVG_ID, "Average", "", true);
        public static TSCDescriptor TRUE_HIGH = TSCDescriptorFactory(TRUE_HIGH_ID, "TrueHigh", "", true);
        public static TSCDescriptor TRUE_LOW = TSCDescriptorFactory(TRUE_LOW_ID, "TrueLow", "", true);
        public static TSCDescriptor TRUE_RANGE = TSCDescriptorFactory(TRUE_RANGE_ID, "TrueRange", "", true);
        public static TSCDescriptor FIRST_STUDY = TSCDescriptorFactory(FIRST_STUDY_ID, "FirstStudy", "", true);

        protected string mappingName;
        protected string displayName;
        protected string description;
        protected int id;
        private bool isScaleable;

        // Constructors made private so that new TSCDescriptors are created
        // only by TSCDescriptorFactory method.
        private TSCDescriptor(int myId, string mappingName, string displayName, bool isScaleable)
        {
            id = myId;
            this.mappingName = mappingName;
            this.displayName = displayName;
            this.isScaleable = isScaleable;
        }

        #region IDable Members

        public int Id
        {
            get
            {
                return id;
            }
        }

        public string MappingName
        {
            get { return mappingName; }
        }

        #endregion

        #region Localizeable Members

        public string DisplayName
        {
            get
            {
                return displayName;
            }
            set
            {
                displayName = value;
            }
        }

        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                description = value;
            }
        }

        public bool IsScaleable
        {
            get { return isScaleable; }
        }

        #endregion

        #region IEquatable<TSCDescriptor> Members

        /// <summary>
        /// Manages how to compare to other TSCDescriptors.
        /// Overloads the default object equal operator.
        /// Two TSCDescriptors are equal iff their internal ids are equal.
        /// </summary>
        /// <param name="other">TSCDescriptor to compare to.</param>
        /// <returns>Whether they are equal stating both refer to the same item in datum store.</returns>
        public bool Equals(TSCDescriptor other)
        {
            return other != null && id == other.id;
        }

        /// <summary>
        /// Sealed so subclasses cannot break the rule that equality and hash code both come from id
        /// alone.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            TSCDescriptor other = obj as TSCDescriptor;
            return other != null && other.id == id;
        }

        public sealed override int GetHashCode()
        {
            return id;
        }

        #endregion

        public override string ToString()
        {
            return "DispName:" + displayName + ", MapName:" + mappingName + ", Desc:" + description;
        }

        /// <summary>
        /// For internal use only.
        /// Call this only via TSCDescriptorFactory method.
        /// </summary>
        /// <returns>The next incremented id for new descriptor.</returns>
        private static int GetNextId()
        {
            // Hands out ids from 2000 upward, and returns -1 once int.MaxValue is reached.
            if (tscId < int.MaxValue)
                return tscId++;
            else
                return -1;
        }

        private static TSCDescriptor TSCDescriptorFactory(int myId,
            string mappingName, string displayName, bool isScaleable)
        {
            // Every descriptor created here is appended to allFields, and nothing removes it, so
            // the registry only grows.
            TSCDescriptor newObj = new TSCDescriptor(myId, mappingName, displayName, isScaleable);
            allFields.Add(newObj);
            return newObj;
        }

        /// <summary>
        /// Builds external name for each descriptor.
        /// </summary>
        /// <remarks>Should be called from BuildLocalizedStrings()</remarks>
        internal static void BuildLocalizedDescriptors()
        {
        }

        #region static NamedComputationDataImpl accessors

        /// <summary>
        /// Returns number of fields defined.
        /// </summary>
        public static int TSCDescriptorCount
        {
            get
            {
                return allFields.Count;
            }
        }

        /// <summary>
        /// Returns numeric name at given index.
        /// </summary>
        /// <param name="index">Numeric name to retrieve.</param>
        /// <returns>Numeric name at the given index.</returns>
        public static TSCDescriptor GetTSCDescriptor(int index)
        {
            // Out-of-range indexes give null rather than throwing.
            if (index >= 0 && index < allFields.Count)
            {
                return (TSCDescriptor)allFields[index];
            }
            else
            {
                return null;
            }
        }

        public static TSCDescriptor GetByInvariantName(string invariantName)
        {
            foreach (TSCDescriptor c in allFields)
            {
                // Compares the lowercased forms under the current culture; a null argument throws
                // NullReferenceException.
                if (String.Compare(c.MappingName.ToLower(), invariantName.ToLower()) == 0)
                {
                    return c;
                }
            }
            return null;
        }

        public static TSCDescriptor GetByDisplayName(string dispName)
        {
            foreach (TSCDescriptor c in allFields)
            {
                // Returns the first case-insensitive match in registration order, so duplicate
                // display names resolve to the earliest descriptor.
                if (String.Compare(c.DisplayName.ToLower(), dispName.ToLower()) == 0)
                {
                    return c;
                }
            }
            return null;
        }

        /// <summary>
        /// Linear scan; returns null for ids not registered.
        /// </summary>
        public static TSCDescriptor FromId(int id)
        {
            foreach (TSCDescriptor c in allFields)
                if (c.id == id)
                    return c;
            return null;
        }

        #endregion
    }
}
