/*
 * Holds the values of one series tied to a descriptor: a list of field updates and a separate list
 * of doubles, both starting empty and replaceable through their setters. Equality compares the
 * descriptor by reference and the hash is the descriptor's Id, so series that share a descriptor
 * object count as one in hashed collections.
 */
using System;
using System.Collections.Generic;
using SelreVel.Core.API.Price;
using SelreVel.Core.API.TSC;

namespace SelreVel.Core.BaseCache.TimeSeries.DataManagers
{
	internal class TSCSeries: IEquatable<TSCSeries>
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

		internal TSCDescriptor Descriptor {
			get {return descriptor;}
		}
				
		internal List<BaseFieldUpdate> Vals {
			get {return vals;}
			set {vals = value;}
		}
		
		internal List<double> DoubleVals {
			get { return doubleVals; }
			set { doubleVals = value; }
		}
					
		public override int GetHashCode() {
			return descriptor.Id;
		}		
		
		public bool Equals(TSCSeries other) {
			if (other == null)
				return false;
			return object.ReferenceEquals(this.descriptor, other.descriptor);
		}
	}
}
