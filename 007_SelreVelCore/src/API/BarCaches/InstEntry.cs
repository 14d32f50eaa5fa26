/*
 * Holds one instrument with the dates of its first and last bars and its expiration date. The two
 * bar dates can be changed after construction; the instrument and expiration cannot.
 */
using SelreVel.Core.API.Instruments;
using System;
namespace SelreVel.Core.API.BarCaches {
    
    public class InstEntry {
		/// <summary>
		/// The parameters put the last-bar date before the first-bar date, so callers must pass
		/// them in that order.
		/// </summary>
		internal InstEntry(IInstrument inst,  DateTime dateOfLastBar, DateTime dateOfFirstbar, DateTime expDate) {
			this.inst = inst;
			this.dateOfLastBar = dateOfLastBar;
			this.dateOfFirstBar = dateOfFirstbar;
			this.expDate = expDate;
		}

        public DateTime ExpDate {
			get { return expDate; }
		}

		public IInstrument Inst {
			get { return inst; }
		}

		public DateTime DateOfLastBar {
			get { return dateOfLastBar; }
			set { dateOfLastBar = value;}
		}

		public DateTime DateOfFirstBar {
			get { return dateOfFirstBar; }
			set { dateOfFirstBar = value;}
		}

		public override string ToString() {
			string hyphen = "";
			// A leading "-" marks an entry whose first-bar date is later than its last-bar date;
			// all three dates print as M/d/yy.
			if (dateOfFirstBar > dateOfLastBar) 
				hyphen = "-";

			return hyphen + inst.Symbol + ", " + dateOfFirstBar.ToString(format1) + "-" + dateOfLastBar.ToString(format1) + ", Exp:" + expDate.ToString(format1);
		}


		private static readonly string format1 = "M/d/yy";

		private IInstrument inst;
		private System.DateTime dateOfLastBar;
		private System.DateTime dateOfFirstBar;
		private System.DateTime expDate;
		

	}
}
