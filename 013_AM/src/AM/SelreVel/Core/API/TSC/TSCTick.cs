/*
 * Holds one tick as an integer price, a size and a bate, and formats it as text. ToString prints
 * the raw integer price, while ToScaledString turns it into an AspenPrice using the scale from
 * AspenScale.scaleFactory. Both append the bate letter from FormatBate.
 */
using SelreVel.Core.API.Price;
using AM.SelreVel.Core.API.Util;

namespace AM.SelreVel.Core.API.TSC
{
	/// <summary>
	/// Summary description for TSCTick.
	/// </summary>
	public class TSCTick
	{
		private int price;
		private int size;
		private AspenBate bate;

		public TSCTick(int price, int size, AspenBate bate)
		{
			this.price = price;
			this.size = size;
			this.bate = bate;
		}

		public int Price
		{
			get{return price;}
		}
		public int Size
		{
			get{return size;}
		}
		public AspenBate Bate
		{
			get{return bate;}
		}

		public override string ToString()
		{
			// For example, price 12345 as a bid with size 10 gives "TSCTick: 12345b:10".
			return "TSCTick: " + price.ToString() + FormatBate() + ":" + size.ToString();
		}

		/// <summary>
		/// Builds a string with price decimalized by the given scale factor.
		/// </summary>
		/// <param name="scaleFactor">Scale factor to use.</param>
		/// <returns></returns>
		public string ToScaledString(InstEnums.ScaleFactors scaleFactor)
		{
			AspenScale aspenScale = AspenScale.scaleFactory(scaleFactor);
			AspenPrice aspenPrice = new AspenPrice(price, aspenScale);
			return "TSCTick: " + aspenPrice + FormatBate() + ":" + size;
		}

		public string FormatBate()
		{
			string bateStr = null;
			// ASK, BID and SETTLE map to a, b and s, and TRADE to a space; any other code returns
			// null, which string concatenation prints as nothing.
			switch(bate.MyBateCode)
			{
				case AspenBate.BateCode.ASK:
					bateStr = "a";
					break;
				case AspenBate.BateCode.BID:
					bateStr = "b";
					break;
				case AspenBate.BateCode.TRADE:
					bateStr = " ";
					break;
				case AspenBate.BateCode.SETTLE:
					bateStr = "s";
					break;
			}
			return bateStr;
		}
	}
}
