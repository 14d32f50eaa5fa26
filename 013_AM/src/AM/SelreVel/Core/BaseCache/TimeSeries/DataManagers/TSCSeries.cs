/*
 * Holds a list of BaseFieldUpdate values and a list of doubles for one TSCDescriptor; both lists
 * start empty and can be replaced through their setters. Identity comes from the descriptor:
 * hashing uses its Id, and equality needs the very same descriptor instance.
 */
using SelreVel.Core.API.Price;
using AM.SelreVel.Core.API.TSC;
using System;
using System.Collections.Generic;

namespace AM.SelreVel.Core.BaseCache.TimeSeries.DataManagers
{
    internal class TSCSeries : IEquatable<TSCSeries>
    {
        private TSCDescriptor descriptor;
        private List<BaseFieldUpdate> vals;
        private List<double> doubleVals;

        internal TSCSeries(TSCDescriptor descriptor)
        {
            this.descriptor = descriptor;
            vals = new List<BaseFieldUpdate>();
            doubleVals = new List<double>();
        }

        internal TSCDescriptor Descriptor { get => descriptor; }

        internal List<BaseFieldUpdate> Vals { get => vals; set => vals = value; }
        internal List<double> DoubleVals { get => doubleVals; set => doubleVals = value; }

        // For finding seriesMap entry
        public override int GetHashCode()
        {
            // A null descriptor makes this throw NullReferenceException. Series that are equal
            // always hash alike, because they share one descriptor object.
            return descriptor.Id;
        }

        // For RemoveAll
        public bool Equals(TSCSeries other)
        {
            if (other == null)
                return false;
            return ReferenceEquals(descriptor, other.descriptor);
        }
    }
}
