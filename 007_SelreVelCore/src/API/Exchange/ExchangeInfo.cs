namespace SelreVel.Core.API.Exchange {
	using System;
	using System.Text;
	using System.ComponentModel;

	using Instruments;
	using Main;
	using SelreVel.Core.API.Util;

	/// <summary>
	/// Wrapper for the actual ExchangeInfo structure.
	/// </summary>
	[TypeConverter(typeof(LocalizableTypeConverter))]
	public class ExchangeInfo : IComparable {
		/// <summary>
		/// Copies every field out of the response so the entry does not depend on the message
		/// object afterwards.
		/// </summary>
		internal ExchangeInfo(Msg.asapServerResp.GetExchangeInfoResp resp) {
			this.index = resp.Index;
			this.exchange = resp.Exchange;
			this.holidayID = resp.HolidayID;
			this.filter = resp.Filter;
			this.type = resp.Type;
			this.name = resp.Name;
			this.description = resp.Description;
			// The array is cloned, so later changes to the response's array do not reach this
			// entry.
			this.oca = (OpenCloseTime[])resp.OCA.Clone();
		}
		
		/// <summary>
		/// Index of the exchange
		/// </summary>
		[LocalizableCategory("Exchange Information", typeof(ExchangeInfo))]
		[LocalizableDescription("Index.Description", typeof(ExchangeInfo))]
		[ReadOnly(true)]
		public int Index {
			get { return index; }
		}
		private int index;

		/// <summary>
		/// Exchange Number
		/// </summary>
		[LocalizableCategory("Exchange Information", typeof(ExchangeInfo))]
		[LocalizableDescription("Exchange.Description", typeof(ExchangeInfo))]
		[ReadOnly(true)]
		public int Exchange {
			get { return exchange; }
		}
		private int exchange;

		/// <summary>
		/// ID of this exchanges holidays.
		/// </summary>
		[LocalizableCategory("Exchange Information", typeof(ExchangeInfo))]
		[LocalizableDescription("HolidayID.Description", typeof(ExchangeInfo))]
		[ReadOnly(true)]
		public int HolidayID {
			get { return holidayID; }
		}
		private int holidayID;

		/// <summary>
		/// Filter bitmap of this exchanges attributes
		/// </summary>
		[LocalizableCategory("Exchange Information", typeof(ExchangeInfo))]
		[LocalizableDescription("Filter.Description", typeof(ExchangeInfo))]
		[ReadOnly(true)]
		public int Filter {
			get { return filter; }
		}
		private int filter;

		/// <summary>
		/// Type of exchange
		/// </summary>
		[LocalizableCategory("Exchange Information", typeof(ExchangeInfo))]
		[LocalizableDescription("Type.Description", typeof(ExchangeInfo))]
		[ReadOnly(true)]
		public int Type { 
			get { return type; }
		}
		private int type;

		/// <summary>
		/// Abbreviation for the exchange
		/// </summary>
		[LocalizableCategory("Exchange Information", typeof(ExchangeInfo))]
		[LocalizableDescription("Name.Description", typeof(ExchangeInfo))]
		[ReadOnly(true)]
		public string Name { 
			get { return name; }
		}
		private string name;

		/// <summary>
		/// Fullname for the exchange
		/// </summary>
		[LocalizableCategory("Exchange Information", typeof(ExchangeInfo))]
		[LocalizableDescription("Description.Description", typeof(ExchangeInfo))]
		[ReadOnly(true)]
		public string Description { 
			get { return description; }
		}
		private string description;

		/// <summary>
		/// Display codes for a day of the week.
		/// </summary>
		[LocalizableCategory("Exchange Information", typeof(ExchangeInfo))]
		[LocalizableDescription("OCA.Description", typeof(ExchangeInfo))]
		[ReadOnly(true)]
		public OpenCloseTime[] OCA { 
			get { return oca; }
		}
		private OpenCloseTime[] oca;

		/// <summary>
		/// Returns a <see cref="System.String"/> that represents the current <see cref="SelreVel.Core.API.Exchange.ExchangeInfo"/>.
		/// </summary>
		/// <remarks></remarks>
		/// <returns>
		/// A <see cref="System.String"/> that represents the current <see cref="SelreVel.Core.API.Exchange.ExchangeInfo"/>.
		/// </returns>
		public override string ToString () {
			StringBuilder buf = new StringBuilder("ExchangeInfo [");
			buf.Append("Name : " + this.Name);
			buf.Append(" - " + this.Description) ;
			buf.Append(", Exchange : " + this.Exchange);
			buf.Append(", HolidayID : " + this.HolidayID);
			buf.Append(", Filter : " + this.Filter);
			buf.Append(", Type : " + this.Type);

			OpenCloseTime[] oca = this.OCA;
			buf.Append(", OCA = ");
			// Only sessions whose open time is before their close time are printed. Any other
			// entry is skipped, but its position number is kept in the output.
			for (int i = 0; i < oca.Length; i++) {
				if (oca[i].OpenTimeMSM < oca[i].CloseTimeMSM) {
					buf.Append("oca[" + i + "] = " + oca[i] + " ");
				}
			}
			buf.Append("]");
			
			return buf.ToString();
		}

		/// <summary>
		/// Determines whether the specified <see cref="System.Object"/> is equal to the current <see cref="SelreVel.Core.API.Exchange.ExchangeInfo"/>.
		/// </summary>
		/// <remarks></remarks>
		/// <returns>
		/// <c>true</c> if the specified <see cref="System.Object"/> is equal to the current
		/// <see cref="SelreVel.Core.API.Exchange.ExchangeInfo"/>; otherwise, <c>false</c>.
		/// </returns>
		/// <param name="obj">
		/// The <see cref="System.Object"/> to compare with the current <see cref="SelreVel.Core.API.Exchange.ExchangeInfo"/>.
		/// </param>
		public override bool Equals (object obj) {
			ExchangeInfo ei = obj as ExchangeInfo;
			if (ei != null) {
				// Identity is the exchange number alone. Name, times and the other fields are
				// ignored.
				return this.exchange == ei.exchange;
			} else {
				return false;
			}
		}

		/// <summary>
		/// Serves as a hash function for a particular type. <see cref="M:System.Object.GetHashCode"/> is suitable for use in hashing algorithms and data structures such as a hash table.
		/// </summary>
		/// <remarks></remarks>
		/// <returns>
		/// A <see cref="System.Int32"/> that is a hash code for this instance.
		/// </returns>
		public override int GetHashCode () {
			return this.exchange.GetHashCode ();
		}

		#region IComparable implementation
		/// <summary>
		/// Compares to.
		/// </summary>
		/// <remarks></remarks>
		/// <returns>
		/// A <see cref="System.Int32"/> based on the exchange name.
		/// </returns>
		/// <param name="obj">
		/// A <see cref="System.Object"/>
		/// </param>
		public int CompareTo(object obj) {
			ExchangeInfo that = obj as ExchangeInfo;
			// Anything that is not an ExchangeInfo, including null, sorts before this one.
			if(null == that) {
				// Can't compare apples to oranges.
				return -1;
			}

			// Orders by Name using culture-sensitive String.Compare. A null name sorts before any
			// non-null name.
			return String.Compare(this.name, that.name);
		}
		#endregion
	}
}
