/*
 * Decodes one price notice from a nybble-packed message into volume, price, price digit count,
 * time and exchange. NybbleReader walks the bytes high half first, starting at byte 5, and the
 * constructor reads length-prefixed fields from it in a fixed order. Reading stops at the first
 * field that would start past the data, and later fields keep their defaults: 0, or -1 for exch.
 * FlexSingleContractNotice.factory builds instances and supplies the inum and notice type.
 */
namespace AM.SelreVel.Core.Msg.FlexNetNotice
{
    class FlexPriceNotice : FlexSingleContractNotice
    {
        private int volume;         // volume is scaled before populating
        private int price;
        private int priceCnt;       // number of nybbles in the price
        private int time;
        private int exch;

        // Multipliers to obtain full-precision volume.
        // vmult: 0=1, 1=10, 2=100, 3=1000
        private static int[] vmult_tab = { 1, 10, 100, 1000 };
        
        // A simple nybble-reader
        class NybbleReader
        {
            private byte[] msg;
            private int nybbleCount;
            private int currentNybble;
            /// <summary>
            /// Index of the byte that holds the next nybble; it moves on only after that byte's low
            /// half has been read.
            /// </summary>
            private int indx;

            internal NybbleReader(byte[] msg)
            {
                this.msg = msg;
                nybbleCount = msg.Length * 2;
                // Nybble 10 is the high half of byte 5, so indx and currentNybble start in step.
                indx = 5;
                currentNybble = 10;

            }

            internal bool HasNextNybble()
            {
                return currentNybble < nybbleCount;
            }

            internal byte NextNybble()
            {
                byte result = 0;

                if (currentNybble < nybbleCount)
                {
                    // Odd positions take the low four bits and then step to the next byte; even
                    // positions take the high four bits of the same byte.
                    if (currentNybble % 2 == 1)
                    {
                        result = (byte)(msg[indx] & 15);
                        indx++;
                    }
                    else
                    {
                        result = (byte)((msg[indx] >> 4) & 15);
                    }

                    currentNybble++;
                }

                // Past the end it returns 0 without moving. A field whose count runs past the data
                // therefore gets zero digits appended: a count of 3 with only the nybble 7 left
                // gives 0x700, which is 1792.
                return result;
            }
        }

        // Constructor
        internal FlexPriceNotice(byte[] msg, int inum, NOTICE_TYPE type) : base(inum, type)
        {
            // initialization
            volume = 0;
            // headByte is reused as the count nybble for each field in turn.
            int headByte = 0;
            price = 0;
            priceCnt = 0;
            time = 0;
            exch = -1;

            NybbleReader nbr = new NybbleReader(msg);
            headByte = nbr.NextNybble();
            // The top two bits of the first nybble index vmult_tab, so the index is always 0 to 3.
            // Example: a first nybble of 0x9 (binary 1001) selects 100 and a count of 1, so a
            // following nybble of 5 gives volume 500.
            int vmult = FlexPriceNotice.vmult_tab[headByte >> 2];
            // The low two bits give 0 to 2 volume nybbles directly; the value 3 is replaced by a
            // full count nybble from 0 to 15.
            headByte &= 3;
            if (headByte == 3)
            {
                // If size mask indicates literal, we should have next byte available
                headByte = nbr.NextNybble();
            }

            // volume
            if (headByte > 0)
            {
                for (int i = 0; i < headByte; i++)
                {
                    volume = (volume << 4) + nbr.NextNybble();
                }
                volume = volume * vmult;
            }

            // price
            if (!nbr.HasNextNybble())
            {
                return;
            }

            // One count nybble allows up to 15 price nybbles; a count of 0 leaves price at 0 and
            // moves straight on to time.
            priceCnt = nbr.NextNybble();
            if (priceCnt > 0)
            {
                for (int i = 0; i < priceCnt; i++)
                {
                    price = (price << 4) + nbr.NextNybble();
                }
            }
            
            // time
            if (!nbr.HasNextNybble())
            {
                return;
            }

            // Time uses the same count-then-digits layout as price.
            headByte = nbr.NextNybble();
            if (headByte > 0)
            {
                for (int i = 0; i < headByte; i++)
                {
                    time = (time << 4) + nbr.NextNybble();
                }
            }

            // exch
            if (!nbr.HasNextNybble())
            {
                return;
            }
            headByte = nbr.NextNybble();
            if (headByte > 0)
            {
                // Only this branch starts exch from 0, so -1 keeps meaning "no exchange", whether
                // the data ends first or the count is 0.
                exch = 0;
                for (int i = 0; i < headByte; i++)
                {
                    exch = (exch << 4) + nbr.NextNybble();
                }
            }

        } // End of constructor
 
        internal int Volume { get => volume; }
        internal int Price { get => price; }
        internal int PriceCnt { get => priceCnt; }
        internal int Time { get => time; }
        internal int Exch { get => exch; }

        internal override string BigString()
        {
            return GetType().Name + base.BigString() + " Volume: " + Volume.ToString() +
                    " Price: " + Price.ToString() + " PriceCnt: " + PriceCnt.ToString() +
                    " Time: " + Time.ToString() + " Exch: " + Exch.ToString();
        }
    } // End of class FlexPriceNotice
}
