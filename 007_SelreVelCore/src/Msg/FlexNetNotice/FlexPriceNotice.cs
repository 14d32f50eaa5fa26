/*
 * Decodes a single-contract price notice either from a nybble stream packed into the raw message
 * or from the fields of an already parsed extended notice. The byte constructor reads through the
 * private NybbleReader in a fixed order: volume, price, time, exchange and then a flag nybble.
 * Each field has its own digit count, and decoding stops as soon as the stream runs out, so later
 * fields keep their defaults. The extended constructor copies values by field id instead. The
 * accessors expose the results, and Volume strips the round-up marker that the flag nybble can
 * set.
 */
namespace SelreVel.Core.Msg.FlexNetNotice
{
	internal class FlexPriceNotice : FlexSingleContractNotice
	{
        /// <summary>
        /// -1 means no volume was sent; when the round-up flag is set, bit 31 carries a marker
        /// instead of magnitude.
        /// </summary>
        private long volume;
        private int price;
        private int priceCnt;
        private int time;
        private int exch;
        private bool hasVolRndUp;

        internal FlexPriceNotice(byte[] msg, int inum, NOTICE_TYPE type) : base(inum, type, false, false)
        {
            // Defaults of -1 for volume and exch mark "absent", while price and time default to 0,
            // so a notice cut short still reads consistently.
            volume = -1;
            price = 0;
            priceCnt = 0;
            time = 0;
            exch = -1;
            hasVolRndUp = false;
            NybbleReader nr = new NybbleReader(msg);

            int nybCount;
            long vmult;

            // The first nybble packs two things: its upper two bits index vmult_tab, and its lower
            // two bits give the digit count. For example, 0x6 (0110) gives multiplier vmult_tab[1]
            // = 10 and a count of 2.
            nybCount = nr.NextNybble();
            vmult = vmult_tab[nybCount >> 2];
            nybCount &= 3;

            // A count of 3 is an escape: the real count (0 to 15) is in the next nybble.
            if (nybCount == 3)
            {
                nybCount = nr.NextNybble();
            }
            if (nybCount > 0)
            {
                volume = 0;
                for (int cnt = 0; cnt < nybCount; ++cnt)
                {
                    // Digits arrive most significant first, so the nybbles 1 and 2 build 0x12 =
                    // 18, which times a multiplier of 10 gives 180.
                    volume = (volume << 4) + nr.NextNybble();
                }
                volume *= vmult;
            }

            // Checking before each field lets a short message end cleanly after any field.
            if (!nr.HasNextNybble())
                return;

            // The price digit count is kept as read and exposed through PriceCnt.
            priceCnt = nr.NextNybble();

            if (priceCnt > 0)
            {
                for (int cnt = 0; cnt < priceCnt; ++cnt)
                {
                    price = (price << 4) + nr.NextNybble();
                }
            }

            if (!nr.HasNextNybble())
                return;

            nybCount = nr.NextNybble();
            if (nybCount > 0)
            {
                for (int cnt = 0; cnt < nybCount; ++cnt)
                {
                    time = (time << 4) + nr.NextNybble();
                }
            }

            if (!nr.HasNextNybble())
                return;

            nybCount = nr.NextNybble();
            if (nybCount > 0)
            {
                exch = 0;
                for (int cnt = 0; cnt < nybCount; ++cnt)
                {
                    exch = (exch << 4) + nr.NextNybble();
                }
            }

            if (!nr.HasNextNybble())
                return;
            
            // Bit 0 of the flag nybble marks a rounded-up volume and is only applied when a volume
            // was actually decoded.
            byte flags = nr.NextNybble();
            if (volume >= 0)
            {
                if ((flags & 0x01) != 0)
                {
                    hasVolRndUp = true;
                    // Casting the result back to int and then into the long sign-extends it, so
                    // the stored volume becomes negative. Volume masks it back to the low 31 bits,
                    // while VolumeRaw keeps the marker bit.
                    volume = unchecked((int)((uint)volume | 0x80000000));
                }
            }
        }

        /// <summary>
        /// Fields are matched by id and any other field is ignored. Within each group (prices,
        /// volumes, exchange ids), a later field overwrites an earlier one, and priceCnt is fixed
        /// at 8.
        /// </summary>
        internal FlexPriceNotice(int inum, NOTICE_TYPE type, FlexExtendedNotice ext) : base(inum, type, false, false)
        {
            volume = -1;
            price = 0;
            priceCnt = 8; //maximumPriceCount = 8; not currently configurable
            time = 0;
            exch = -1;
            hasVolRndUp = false;
            foreach (FlexMTabField f in ext.Fields)
            {
                switch(f.Field)
                {
                    case  FlexMTabField.LAST_PRICE:
                    case  FlexMTabField.BID_PRICE:
                    case  FlexMTabField.ASK_PRICE:
                    case  FlexMTabField.SETTLEMENT_PRICE:
                        price = (f as FlexMTabField.IntField).Value;
                        break;
                    case  FlexMTabField.LAST_TIME:
                        time = (f as FlexMTabField.LastTime).Value;
                        break;
                    case  FlexMTabField.LAST_VOLUME:
                    case  FlexMTabField.BID_VOLUME:
                    case  FlexMTabField.ASK_VOLUME:
                        volume = (f as FlexMTabField.IntField).Value;
                        break;
                    case  FlexMTabField.LAST_EXCHANGE_ID:
                    case  FlexMTabField.BID_EXCHANGE_ID:
                    case FlexMTabField.ASK_EXCHANGE_ID:
                        exch = (f as FlexMTabField.IntField).Value;
                        break;
                }
            }
        }



		internal long Volume
		{
            get
            {
                if (!hasVolRndUp)
                {
                    return volume;
                }
                return volume & 0x7fffffff;
            }
		}

        /// <summary>
        /// Truncates the stored value to int, so the round-up marker appears as the sign bit.
        /// </summary>
        internal int VolumeRaw
        {
            get
            {
                return (int)volume;
            }
        }

		internal int Price
		{
			get
			{
                return price;
			}
		}

		internal int PriceCnt
		{
			get
			{
                return priceCnt;
			}
		}

		internal int Time
		{
			get
			{
                return time;
			}
		}

		internal int Exch
		{
			get
			{
                return exch;
			}
		}

        /// <summary>
        /// Power-of-ten volume multipliers, indexed by the two high bits of the first nybble.
        /// </summary>
        static readonly long[] vmult_tab = { 1, 10, 100, 1000 };

		/// <summary>
		/// Yields the high nybble of each byte first, then the low one, and moves to the next byte
		/// only after the low nybble.
		/// </summary>
		private class NybbleReader
		{
            byte[] msg;
            int nybbleCount;
			int currentNybble;
			int indx;

            internal NybbleReader(byte[] msg)
			{
                this.msg = msg;
                nybbleCount = msg.Length * 2;
				// Byte index 5 and nybble index 10 point at the same spot, skipping the five
				// header bytes; the two counters must stay in step.
				indx = 5;
				currentNybble = 10;
			}

			internal bool HasNextNybble()
			{
                return currentNybble < nybbleCount;
			}

			/// <summary>
			/// Past the end it returns 0 rather than throwing, so a digit loop that overruns the
			/// message pads with zero digits.
			/// </summary>
			internal byte NextNybble()
			{
                byte n = 0;
                if (currentNybble < nybbleCount)
				{
					if (currentNybble % 2 == 1)
					{
                        n = (byte)((msg[indx]) & 0x0f);
						indx++;
					}
					else
					{
						n = (byte)((msg[indx] >> 4) & 0x0f);
					}
					currentNybble++;
				}
                return n;
			}
		}

        internal override string BigString()
        {
            return GetType().Name + base.BigString() + " Volume: " + Volume.ToString() +
            " Price: " + Price.ToString() + " PriceCnt: " + PriceCnt.ToString() + " Time: " + Time.ToString() +
            " Exch: " + Exch.ToString();
        }
	}
}
