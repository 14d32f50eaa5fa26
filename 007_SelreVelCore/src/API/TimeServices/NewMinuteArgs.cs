/*
 * Event argument that carries the DateTime of a new minute, set once by its internal constructor
 * and read-only afterwards.
 */
using System;

namespace SelreVel.Core.API.TimeServices {
	public class NewMinuteArgs : EventArgs {
		DateTime newMinute;

		internal NewMinuteArgs(DateTime newMinute) {
			this.newMinute = newMinute;
		}
		
		public DateTime NewMinute {
			get { return this.newMinute; }
		}

		public override string ToString() {
			return "NewMinute = " + newMinute.ToString();
		}
	}
}
