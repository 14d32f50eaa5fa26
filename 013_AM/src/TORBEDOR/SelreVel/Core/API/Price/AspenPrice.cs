/*
 * Holds a price as a sign, a whole part and up to two numerator/denominator pairs, built either
 * from an integer feed value plus an AspenScale or from a double. The feed constructor picks a
 * sub2tab row and a frac2tab count from the scale, then peels digits off the integer with repeated
 * DivRem calls to fill whole, numerator1 and numerator2. DoubleValue turns those fields back into
 * whole + n1/d1 + n2/(d1*d2), times sign, and caches the result. ComputeFeedPrice goes the other
 * way: it binary-searches feed integers and decodes a fresh AspenPrice at each probe. Feed values
 * below -2147483640 mark a gap, which reads as NaN and prints as "Gap". DoubleString and ToString
 * are cached on first read; only the constructors set the other fields.
 */
using System;
using System.Globalization;
using System.Text;
using TORBEDOR.SelreVel.Core.API.FieldDat;
using TORBEDOR.SelreVel.Core.API.Util;

namespace TORBEDOR.SelreVel.Core.API.Price
{
    /// <summary>This class contains the representaion of an 
    /// SelreVel PRICE instrument. 
    /// 
    /// 
    /// An aspen Price may be in frac32s, 256ths, and 64ths. 
    /// It may also have two numerators. The feed representation
    /// from a TRE may also contain code for a gap.
    /// 
    /// The class contains the calculations necessary
    /// to port this seemingly diverse representation of 
    /// a price, to decimal and fractional representations.
    /// 
    /// </summary>
    public sealed class AspenPrice : BaseFieldUpdate
    {

        /// <summary>
        /// Integer the price was built from. The feed constructor's sign handling and scaling act
        /// on its parameter of the same name, so this field keeps the input as passed. The double
        /// constructor stores the truncated double here.
        /// </summary>
        private int feedPrice;
        private AspenScale scale;

        /// <summary>
        /// Magnitude of the integer part; the sign is kept in sign, and Whole multiplies the two
        /// back together.
        /// </summary>
        private int whole;
        private int sign;
        /// <summary>
        /// numerator2 counts units of 1/(denominator1*denominator2), a sub-fraction below one step
        /// of numerator1, as DoubleValue shows.
        /// </summary>
        private int numerator1;
        private int numerator2;
        private int denominator1;
        private int denominator2;

        /// <summary>
        /// Cached result of DoubleValue; it is valid only while doubleValCalculated is true.
        /// </summary>
        private double doubleVal;

        private bool isGap = false;

        /// <summary>
        /// Int32.MaxValue, used as a sentinel entry in sub2tab rows and as the upper bound of the
        /// ComputeFeedPrice search.
        /// </summary>
        private const int HN = Int32.MaxValue;
        private bool doubleValCalculated = false;

        private string priceString;

        private static string cultureName = "en-US";
        /// <summary>
        /// A fixed en-US format is used both to print DoubleString and to parse it back in
        /// ToPrimitiveObject, so the round trip does not depend on the current thread culture.
        /// </summary>
        public static NumberFormatInfo AspenPriceNumberFormat = CultureInfo.CreateSpecificCulture(cultureName).NumberFormat;

        // maximum value for output as a decimal fraction with X bits
        // of precision
        private static int[][] sub2tab = new int[][]{

				        new int[] {1,10,100,1000,10000,100000,1000000,10000000,100000000,
					        1000000000,HN,0,0,0,0,0},   // 5
				        new int[] {1,2,20,200,2000,20000,200000,2000000,20000000,
					        200000000,2000000000,0,0,0,0,0},	// 4
				        new int[] {1,4,40,400,4000,40000,400000,4000000,40000000,
					        400000000,HN,0,0,0,0,0},    // 3
				        new int[] {1,8,80,800,8000,80000,800000,8000000,80000000,
					        800000000,HN,0,0,0,0,0},    // 2
				        new int[] {1,10,16,160,1600,16000,160000,1600000,16000000,
					        160000000,1600000000,0,0,0,0,0},    // 12
				        new int[] {1,10,32,320,3200,32000,320000,3200000,32000000,
					        320000000,HN,0,0,0,0,0},    // 7
				        new int[] {1,10,64,640,6400,64000,640000,6400000,64000000,
					        640000000,HN,0,0,0,0,0},    // 6
				        new int[] {1,10,100,128,1280,12800,128000,1280000,12800000,
					        128000000,1280000000,0,0,0,0,0},    // 11
				        new int[] {1,10,100,256,2560,25600,256000,2560000,25600000,
					        256000000,HN,0,0,0,0,0},    // 8
				        new int[] {1,10,100,512,5120,51200,512000,5120000,51200000,
					        512000000,HN,0,0,0,0,0},    // 9
				        new int[] {1,10,100,1000,1024,10240,102400,1024000,10240000,
					        102400000,1024000000,0,0,0,0,0},    // 10
				        new int[] {1,10,100,1000,2048,20480,204800,2048000,20480000,
					        204800000,2048000000,0,0,0,0,0},    // 13
				        new int[] {1,8,80,256,2560,25600,256000,2560000,25600000,
					        256000000,HN,0,0,0,0,0},    // 15
				        new int[] {1,10,8,800,8000,80000,800000,8000000,80000000,
					        800000000,HN,0,0,0,0,0},    // 16
				        new int[] {1,10,2,128,1280,12800,128000,1280000,12800000,
					        128000000,HN,0,0,0,0,0},    // 17
				        new int[] {1,10,8,256,2560,25600,256000,2560000,25600000,
					        256000000,HN,0,0,0,0,0},    // 18
				        new int[] {1,10,2,64,640,6400,64000,640000,6400000,
					        64000000,640000000,0,0,0,0,0},  // 14
				        new int[] {1,10,4,128,1280,12800,128000,1280000,12800000,
					        128000000,HN,0,0,0,0,0}};   // 19

        // Exponent for divisor ("anded") for decimal into frac representation
        private static int[] frac2tab = new int[]{
			        0,1,1,1,2,2,2,3,3,3,
			        4,4,3,3,3,3,3,3};

        /// <summary>
        /// Builds the shared Gap instance: integer scale, gap flag set and a NaN value already
        /// marked as computed.
        /// </summary>
        private AspenPrice() : base(FieldType.ASPEN_PRICE)
        {
            feedPrice = Int32.MinValue;
            isGap = true;
            scale = AspenScale.AspenScaleInteger;
            whole = 1;
            sign = 1;
            numerator1 = 0;
            numerator2 = 0;
            denominator1 = scale.Denominator1;
            denominator2 = scale.Denominator2;
            // 0.0 / 0.0 evaluates to NaN.
            doubleVal = 0.0 / 0.0;
            doubleValCalculated = true;
        }

        /// <summary>
        /// Returns the quotient of Math.DivRem and writes the remainder; for example, DivRem(1234,
        /// 100, out r) gives 12 with r = 34. Callers often pass n as both the dividend and the
        /// remainder target, so n shrinks at each digit step.
        /// </summary>
        int DivRem(int numerator, int denominator, out int remainder)
        {
            int retVal;

            retVal = System.Math.DivRem(numerator, denominator, out remainder);

            return retVal;

        }
        /// <summary>
        /// Decodes an integer feed price under a scale. The fields start in the gap state and are
        /// overwritten unless the value is a gap code. Scales whose code is shifted by 14 or 12, or
        /// forced to 16, take the first path. The others branch on frac: below 9 they read decimal
        /// digits from row 0, and otherwise their code is mapped to a row index first.
        /// </summary>
        public AspenPrice(int feedPrice, AspenScale mtScale) : base(FieldType.ASPEN_PRICE)
        {

            this.feedPrice = feedPrice;
            isGap = true;
            scale = mtScale;

            whole = 1;
            sign = 1;

            numerator1 = 0;
            numerator2 = 0;
            denominator1 = scale.Denominator1;
            denominator2 = scale.Denominator2;
            doubleVal = 0.0 / 0.0;
            doubleValCalculated = true;

            int hd;							// decimal digits of whole part
            int[] subptr;
            int dt, te, i, n, nf, numf;
            int ndmax;					// used in loops

            int dp;							// Exponent for divisor ('and'ed)
            // Set once the first whole-part digit is taken; later branches use it to decide how
            // the leftover remainder is split between the numerators.
            bool headsup = false;
            bool gap = false;

            int frac = 0;

            // We are already gap
            if (feedPrice < -2147483640)
            {
                // Feed values from Int32.MinValue up to -2147483641 are gap codes, so the fields
                // keep their gap state: IsGap is true and DoubleValue is NaN.
                return;
            }

            // We didn't return so this isn't a gap price.
            isGap = false;
            // From here DoubleValue must compute its result from the decoded fields on first read.
            doubleValCalculated = false;


            // frac starts as the scale's enum value and, after adjustment, indexes sub2tab and
            // frac2tab.
            frac = (int)mtScale.Scale;
            // Removing the sign first keeps all later digit arithmetic non-negative. Gap codes
            // have already returned, so negating cannot overflow.
            if (feedPrice < 0)
            {
                sign = -1;
                feedPrice = -feedPrice;
            }

            if (mtScale.Scale == InstEnums.ScaleFactors.SCALE_BF_HALF_32_PLUS)
            {
                frac = 16;
            }

            if (mtScale.Scale == InstEnums.ScaleFactors.SCALE_HALF_32NDS ||
                mtScale.Scale == InstEnums.ScaleFactors.SCALE_QUARTER_32NDS)
            {
                // Subtracting 14, or 12 in the next branch, maps these scale codes onto row
                // indexes of sub2tab and frac2tab.
                frac = frac - 14;
            }
            else if (mtScale.Scale == InstEnums.ScaleFactors.SCALE_8TH_32NDS ||
                    mtScale.Scale == InstEnums.ScaleFactors.SCALE_HALF_64THS ||
                    mtScale.Scale == InstEnums.ScaleFactors.SCALE_8THS_OF_CENTS)
            {
                frac = frac - 12;
            }

            // frac differs from the scale code only for the adjusted scales above. Those split the
            // value into whole, numerator1 and numerator2 using their own row.
            if (frac != (int)mtScale.Scale && (int)mtScale.Scale != 0)
            {

                headsup = false;

                // dt is the number of DivRem steps later spent on the fraction. dp starts at 3 -
                // dt, clamped at zero.
                dt = frac2tab[frac];
                dp = 3 - dt;
                dp = (dp < 0 ? 0 : dp);

                nf = 8 + dp;
                subptr = sub2tab[frac];
                hd = frac;
                te = 3;

                // Walks up the row from index 3 while entries stay below the value, bounded by nf.
                // te then names the highest divisor to use, and dp counts the whole-part steps.
                while ((++dp < nf) && (subptr[te] < feedPrice))
                {
                    te++;
                }

                n = feedPrice;
                whole = 0;

                // Divides from the top divisor down, appending each quotient as a decimal digit of
                // whole while n keeps the remainder. Zero quotients before the first nonzero one
                // are not appended, unless it is the last step.
                for (dp--; dp >= 0; dp--, te--)
                {
                    i = DivRem(n, subptr[te], out n);
                    if (headsup)
                        whole = whole * 10 + i;
                    else if (i != 0 || dp == 0)
                    {
                        whole = whole * 10 + i;
                        headsup = true;
                    }
                }

                // For eighths of cents, the first division below the whole part splits off numf as
                // numerator2. Its quotient is then broken into decimal digits for numerator1, one
                // step fewer than frac2tab gave.
                if (mtScale.Scale == SelreVel.Core.API.Util.InstEnums.ScaleFactors.SCALE_8THS_OF_CENTS)
                {
                    int num1 = 0;

                    if (n > 0)
                    {
                        i = DivRem(n, subptr[te], out n);
                        te--;
                        numf = n;
                        // --dt lowers dt first, so dp = dt - 1 uses the lowered value and the loop
                        // runs dt times with that new value.
                        dp = --dt - 1;
                        n = i;
                        for (; dp >= 0; dp--, te--)
                        {
                            i = DivRem(n, subptr[te], out n);
                            num1 = num1 * 10 + i;
                        }
                        if (numf > 0)
                            numerator2 = numf;
                    }
                    numerator1 = num1;
                }
                else
                {
                    // Same split as above. The gap flag here only records that the digit loop ran:
                    // when dt was 1, numerator1 stays 0 while numerator2 still receives the
                    // remainder.
                    if (n > 0)
                    {
                        i = DivRem(n, subptr[te], out n);
                        te--;
                        numf = n;
                        gap = false;
                        ndmax = 0;
                        n = 0;
                        dp = --dt - 1;
                        n = i;
                        for (; dp >= 0; dp--, te--)
                        {
                            i = DivRem(n, subptr[te], out n);
                            ndmax = ndmax * 10 + i;
                            gap = true;
                        }
                        if (gap)
                            numerator1 = ndmax;
                        numerator2 = numf;
                    }
                }
            }
            else
            {
                // Reduce scales divide the value and denominator1 by 8 (or by 2 below) before
                // decoding; for example, a feed of 808 becomes 101 and a denominator of 256 would
                // become 32. The integer division drops any remainder. frac 16 then sends decoding
                // to the 9-bit branch.
                if (mtScale.Scale == SelreVel.Core.API.Util.InstEnums.ScaleFactors.SCALE_REDUCE_256THS)
                {

                    feedPrice /= 8;
                    denominator1 /= 8;
                    frac = 16;
                }

                if (mtScale.Scale == SelreVel.Core.API.Util.InstEnums.ScaleFactors.SCALE_REDUCE_64THS)
                {

                    feedPrice /= 2;
                    denominator1 /= 2;
                    frac = 16;
                }

                // Small scales read plain decimal digits from row 0: whole digits first, then frac
                // digits for numerator1.
                if (frac < 9)
                {
                    if (frac > 10)
                    {
                        frac = 10;
                    }

                    dp = 3 - frac;
                    nf = 8 + dp;
                    subptr = sub2tab[0];
                    hd = 0;		/* starting value */
                    te = 3;
                    n = feedPrice;
                    whole = 0;

                    // The scan up then back down leaves te on the largest power of ten not above
                    // the value. Example: with frac 2 and feed 12345, dp ends at 3 and te at 4,
                    // giving whole 123 from divisors 10000, 1000 and 100.
                    while ((++dp < nf) && (subptr[te] < feedPrice))
                    {
                        te++;
                    }
                    while ((dp > 0) && (feedPrice < subptr[te]))
                    {
                        te--;
                        dp--;
                    }
                    // A value with no whole digits drives dp to 0 first, so whole stays 0 and te
                    // stays at frac - 1 for the fraction loop.
                    if (dp > 0)
                    {
                        for (dp-- ; dp >= 0; dp--, te--)
                        {
                            i = DivRem(n, subptr[te], out n);
                            whole = whole * 10 + i;
                        }
                    }

                    // Continuing the example, frac is reset to te = 1, so 45 is divided by 10 and
                    // 1, giving numerator1 = 45, that is 123 45/denominator1. frac 0 is an integer
                    // scale and gets no numerator.
                    if (frac != 0)
                    {
                        int num1 = 0;
                        frac = te;
                        for (; frac >= 0; frac--, te--)
                        {
                            i = DivRem(n, subptr[te], out n);
                            num1 = num1 * 10 + i;
                        }

                        numerator1 = num1;
                    }
                }
                else
                {		// scale is 9 bit or greater (usually 32nds)

                    // Maps 9-bit scale codes to row indexes: 10 to 7, 11 to 8 and 9 to 6.
                    if (frac == 10)
                        frac = 7;

                    else if (frac == 11)
                        frac = 8;

                    else if (frac == 9)
                        frac = 6;

                    else if ((frac = frac - 16) >= 12)
                    {

                        if (frac == 13)
                        {
                            // Code 13 becomes row 4 with the value and denominator halved. With
                            // Reduce, an even value is halved once more and uses row 3: the mask
                            // is (1 << 1) - 1 = 1.
                            frac = frac - 9;
                            feedPrice /= 2;
                            denominator1 /= 2;

                            if (mtScale.Reduce)
                            {

                                if ((feedPrice &
                                                ((1 << (frac - 3))
                                                            - 1)) == 0)
                                {
                                    feedPrice >>= frac - 3;
                                    denominator1 >>= frac - 3;
                                    frac = 3;
                                }
                            }
                        }
                        else if (frac == 12)
                        {
                            // Case 12 keeps row 12 and marks nonzero values, but headsup is
                            // cleared again below, so only the row choice carries forward.
                            if (feedPrice != 0)
                            {
                                headsup = true;
                            }
                        }
                        else
                        {
                            // Other codes of 12 or more, after the first subtraction, drop by a
                            // further 8; for example, 14 becomes row 6.
                            frac -= 8;
                        }
                    }

                    // With headsup cleared for every case except 12, the only change made here is
                    // frac 0 becoming row 5.
                    if (!headsup && (frac == 0 || !(frac < 7)))
                    {
                        if (frac == 0)
                        {
                            frac = 5;
                        }
                    }
                    gap = false;
                    // headsup is reset so it again tracks whether the whole-part loop below took a
                    // digit.
                    headsup = false;

                    if (frac < 0)
                    {
                        frac = 0;
                    }

                    // Same row lookup, upward scan and whole-digit loop as the first path, now
                    // using the mapped row.
                    subptr = sub2tab[frac];
                    dt = frac2tab[frac];
                    dp = (3 - dt);
                    dp = (dp < 0 ? 0 : dp);
                    nf = 8 + dp;

                    te = 3;
                    hd = frac;
                    while ((++dp < nf) && subptr[te] < feedPrice)
                    {
                        te++;
                    }

                    n = feedPrice;
                    whole = 0;

                    for (dp = dp - 1; dp >= 0; dp--, te--)
                    {
                        i = DivRem(n, subptr[te], out n);
                        if (headsup)
                            whole = whole * 10 + i;
                        else if (i != 0 || dp == 0)
                        {
                            whole = whole * 10 + i;
                            headsup = true;
                        }
                    }

                    // A nonzero remainder is the fractional part. How it is split depends on
                    // whether any whole digit was taken.
                    if (n != 0)
                    {
                        if (!headsup)
                        {
                            // With no whole digits and a row of 3 or less, the remainder is
                            // rescaled to eighths. For example, with frac 2, n = 3 becomes 3 << 1
                            // = 6 and the result is 6/8.
                            if (frac <= 3)
                            {
                                if (dt != 0)
                                {
                                    n = n << (3 - frac);
                                    denominator1 = 8;
                                    numerator1 = n;
                                }
                            }
                            else
                            {
                                // Otherwise the remaining dt decimal steps build numerator1; x is
                                // stored only if the loop ran.
                                int x = 0;
                                for (dp = dt - 1; dp >= 0; dp--, te--)
                                {
                                    i = DivRem(n, subptr[te], out n);
                                    x = x * 10 + i;
                                    gap = true;
                                }
                                if (gap)
                                    numerator1 = x;
                            }
                        }
                        else
                        {
                            // With a whole part present, dt - 1 steps (the loop stops at dp > 0)
                            // build numerator1 and the final remainder becomes numerator2.
                            int num1 = 0;
                            for (dp = dt - 1; dp > 0; dp--, te--)
                            {
                                i = DivRem(n, subptr[te], out n);
                                num1 = num1 * 10 + i;
                            }

                            numerator2 = n;
                            numerator1 = num1;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses the integer scale, whose denominators decide the numerators below.
        /// </summary>
        public AspenPrice(double dPrice) : this(dPrice, AspenScale.AspenScaleInteger)
        {
        }

        /// <summary>
        /// The whole part is the truncated double. The fractional part times denominator1,
        /// truncated, gives numerator1, and what is left times denominator2 gives numerator2. For
        /// example, 3.421875 with denominators 32 and 2 gives 13.5, so numerator1 is 13 and
        /// numerator2 is 2 * 0.5 = 1.
        /// </summary>
        public AspenPrice(double dPrice, AspenScale theScale) : base(FieldType.ASPEN_PRICE)
        {

            isGap = true;
            doubleVal = dPrice;
            // DoubleValue returns the passed double itself rather than a value rebuilt from the
            // truncated numerators.
            doubleValCalculated = true;
            scale = theScale;

            // The cast truncates toward zero; a result below -2147483640 is treated as a gap, as
            // in the feed constructor.
            feedPrice = (int)doubleVal;
            if (feedPrice < -2147483640)
            {
                return;
            }

            isGap = false;

            whole = feedPrice;
            sign = 1;

            if (doubleVal < 0)
            {
                sign = -1;
                // whole holds the magnitude and the fraction below uses Math.Abs, so all parts
                // stay non-negative with the sign kept apart.
                whole *= -1;
            }

            denominator1 = scale.Denominator1;
            denominator2 = scale.Denominator2;

            double fraction = System.Math.Abs(doubleVal - (int)doubleVal);
            numerator1 = (int)(denominator1 * fraction);
            numerator2 = (int)(denominator2 * (denominator1 * fraction - numerator1));
        }

        /// <summary>
        /// Returns the feed integer whose decoded value under scale best matches inputPrice.
        /// Decimal scales first try round(inputPrice * 10^NumDigits); Math.Round's default rounding
        /// sends 1234.5 to 1234. Otherwise the method binary-searches [0, Int32.MaxValue], or
        /// [Int32.MinValue, 0] for negative input, decoding each probe and remembering the closest.
        /// It returns Int32.MinValue when the best difference is not within tolerance.
        /// </summary>
        public static int ComputeFeedPrice(AspenScale scale, double inputPrice, double initialTolerance)
        {

            // This sentinel equals the default initialTolerance. Passing it means no tolerance
            // check is applied and the best candidate is returned as is.
            double DEFAULT_TOLERANCE_IS_SUGGESTION = Double.MinValue;
            double DEFAULT_TOLERANCE = 0.01;

            double tolerance = initialTolerance;
            // The sentinel and any zero or negative tolerance are replaced by 0.01 for the
            // comparisons below.
            if (tolerance == double.MinValue || tolerance <=0)
            {
                tolerance = DEFAULT_TOLERANCE;
            }

            if (scale.IsDecimal)
            {
                int directResult = (int)System.Math.Round(System.Math.Pow(10, scale.NumDigits) * inputPrice);
                AspenPrice directPrice = new AspenPrice(directResult, scale);
                if (initialTolerance == DEFAULT_TOLERANCE_IS_SUGGESTION ||
                    directPrice.DoubleValue - inputPrice < tolerance)
                {
                    return directResult;
                }
            }

            double lastDiff = Double.MaxValue;

            // Kept as a double and cast back to int on return.
            double lastDiffPrice = Int32.MinValue;

            int highRange = HN;
            int lowRange = 0;
            int currFeedPrice = (int)System.Math.Round((double)(highRange / 2));

            if (inputPrice < 0)
            {
                lowRange = Int32.MinValue;
                highRange = 0;
                currFeedPrice = (int)System.Math.Round((double)(lowRange / 2));
            }

            AspenPrice currPrice = new AspenPrice(currFeedPrice, scale);
            // Runs until the range is empty; an exact decoded match returns at once.
            while (lowRange <= highRange - 1)
            {

                if (currPrice.DoubleValue == inputPrice)
                {
                    return currFeedPrice;
                }
                else if (currPrice.DoubleValue < inputPrice)
                {
                    // A decoded value that is too low moves the lower bound above the probe, and
                    // the next probe is the midpoint of what remains.
                    lowRange = currFeedPrice + 1;
                    currFeedPrice = (int)System.Math.Round((double)((currFeedPrice + highRange + 1) / 2));
                }
                else
                {
                    highRange = currFeedPrice - 1;
                    currFeedPrice = (int)System.Math.Round((double)((lowRange + currFeedPrice) / 2));
                }

                currPrice = new AspenPrice(currFeedPrice, scale);

                double currDiff = System.Math.Abs((double)(currPrice.DoubleValue - inputPrice));

                // The smallest absolute difference among the probes made after each step is kept,
                // along with its feed value.
                if (currDiff < lastDiff)
                {
                    lastDiff = currDiff;
                    lastDiffPrice = currFeedPrice;
                }
            }

            if (initialTolerance == DEFAULT_TOLERANCE_IS_SUGGESTION ||
                lastDiff < tolerance)
            {

                return (int)lastDiffPrice;
            }

            return Int32.MinValue;
        }

        public static int ComputeFeedPrice(AspenScale scale, double inputPrice)
        {
            // Passes the sentinel, so the result is returned without a tolerance check.
            return ComputeFeedPrice(scale, inputPrice, double.MinValue);
        }

        public override bool IsGap
        {
            get
            {
                return isGap;
            }
        }

        /// <summary>
        /// Gaps read as NaN. Otherwise the value is whole + n1/d1 + n2/(d1*d2), times sign,
        /// computed once. For example, sign -1, whole 3, 13/32 and 1/2 gives -(3 + 0.40625 + 1/64)
        /// = -3.421875.
        /// </summary>
        public double DoubleValue
        {
            get
            {
                if (isGap)
                {
                    return 0.0 / 0.0;
                }

                if (!doubleValCalculated)
                {
                    doubleVal = whole;
                    // A zero denominator1 leaves only the whole part, with no fraction terms
                    // added.
                    if (denominator1 != 0)
                    {
                        doubleVal += ((double)numerator1) / denominator1;
                        if (denominator2 != 0)
                        {
                            doubleVal += ((double)numerator2) / (denominator1 * denominator2);
                        }
                    }
                    doubleVal = doubleVal * sign;

                    doubleValCalculated = true;
                }
                return doubleVal;
            }
        }

        /// <summary>
        /// Cached text of DoubleValue, built on first read.
        /// </summary>
        private string doubleString;
        public string DoubleString
        {
            get
            {
                if (doubleString == null)
                {

                    // This feed value prints as "N/A" instead of a number.
                    if (feedPrice == -2147483639)
                    {
                        doubleString = "N/A";
                    }
                    else
                    {
                        // Uses the scale's format string with the fixed en-US number format.
                        doubleString = DoubleValue.ToString(scale.Format, AspenPriceNumberFormat);
                    }
                }
                return doubleString;
            }
        }

        public int FeedPrice
        {
            get
            {
                return feedPrice;
            }
        }

        public int Whole
        {
            get
            {
                // whole is stored as a magnitude, so the sign is applied here.
                return whole * sign;
            }
        }

        public int Numerator1
        {
            get
            {
                return numerator1;
            }
        }

        public int Numerator2
        {
            get
            {
                return numerator2;
            }
        }


        public AspenScale Scale
        {
            get
            {
                return scale;
            }
        }

        public int Denominator1
        {
            get
            {
                return denominator1;
            }
        }

        public int Denominator2
        {
            get
            {
                return denominator2;
            }
        }

        /// <summary>
        /// Divides out the largest power of two that divides the numerator, when the scale asks for
        /// reduction or the caller forces it. For example, 12 gives 3 after dividing by 4.
        /// Numerators of 0 and 1 are returned at once; 0 would otherwise divide evenly by every
        /// power and never leave the loop.
        /// </summary>
        private int calcReducedNumerator(int numerator, int denominator, bool forceReduce)
        {
            if (numerator <= 1)
            {
                return numerator;
            }

            // This tracks our denominator in relation to the scale we were created from
            int mult = 1;
            if (scale.Reduce || forceReduce)
            {
                while (numerator % (mult * 2) == 0)
                {
                    mult *= 2;
                }
            }
            return numerator / mult;
        }

        public int ReducedNumerator1
        {
            get
            {
                return calcReducedNumerator(numerator1, denominator1, false);
            }
        }

        /// <summary>
        /// The second fraction is always reduced, whatever the scale says.
        /// </summary>
        public int ReducedNumerator2
        {
            get
            {
                return calcReducedNumerator(numerator2, denominator2, true);
            }
        }

        /// <summary>
        /// Divides the denominator by the same power of two that calcReducedNumerator removes, so
        /// 12/32 becomes 3/8. It is left unchanged when the numerator is 0 or 1.
        /// </summary>
        private int calcReducedDenominator(int numerator, int denominator, bool forceReduce)
        {
            if (numerator <= 1)
            {
                return denominator;
            }

            int mult = 1;
            if (scale.Reduce || forceReduce)
            {
                while (numerator % (mult * 2) == 0)
                {
                    mult *= 2;
                }
            }
            return denominator / mult;
        }
        public int ReducedDenominator1
        {
            get
            {
                return calcReducedDenominator(numerator1, denominator1, false);
            }
        }

        public int ReducedDenominator2
        {
            get
            {
                return calcReducedDenominator(numerator2, denominator2, true);
            }
        }

        /// <summary>
        /// Objects that are not AspenPrice go to the base comparison, and a gap sorts before any
        /// real price. Two gaps compare as 0, because NaN minus NaN is neither below nor above
        /// zero.
        /// </summary>
        public override int CompareTo(Object o)
        {
            AspenPrice rhs = o as AspenPrice;

            if (rhs == null)
                return base.CompareTo(o);

            if (IsGap && !rhs.IsGap)
                return -1;

            if (!IsGap && rhs.IsGap)
                return 1;

            double diff = this.DoubleValue - rhs.DoubleValue;

            if (diff < 0) return -1;
            if (diff > 0) return 1;
            return 0;
        }

        /// <summary>
        /// Two gaps are equal to each other. Otherwise, both prices need the same scale and an
        /// equal DoubleValue.
        /// </summary>
        public override bool Equals(Object obj)
        {
            AspenPrice rhs = obj as AspenPrice;

            if (rhs == null) return false;
            if (isGap && rhs.isGap) return true;
            if (isGap || rhs.isGap) return false;
            if (scale != rhs.scale) return false;

            return (DoubleValue == rhs.DoubleValue);

        }
        public override int GetHashCode()
        {
            // Uses the truncated value, so prices that are equal under Equals give the same hash.
            return (int)DoubleValue;
        }

        /// <summary>Utility routine to build a string off the reduced version of this AspenPrice.
        /// 
        /// Used by ToString to build this price to it's display format.
        /// </summary>
        private void BuildPriceString()
        {

            // Decimal scales print their formatted DoubleString. Other scales print a sign, the
            // whole part and the reduced fractions, for example "-3 13/32 1/2".
            if (scale.IsDecimal)
            {
                priceString = DoubleString;
            }
            else
            {

                StringBuilder sb = new StringBuilder();
                // whole is a magnitude, so the minus sign is written separately.
                if (sign < 0)
                {
                    sb.Append("-");
                }

                sb.Append(whole);

                if (ReducedDenominator1 != 0)
                {
                    sb.Append(" " + ReducedNumerator1.ToString() + "/" + ReducedDenominator1.ToString());

                    if (ReducedDenominator2 != 0)
                    {
                        sb.Append(" " + ReducedNumerator2.ToString() + "/" + ReducedDenominator2.ToString());
                    }
                }

                priceString = sb.ToString();
            }
        }

        public override Object ToPrimitiveObject()
        {
            // Gaps and the "N/A" feed value become an int 0. Other prices are parsed back from
            // DoubleString, so the result carries the display precision of the scale format.
            if(IsGap || feedPrice == -2147483639)
            {
                return (int)0;
            }
            return Double.Parse(DoubleString, AspenPriceNumberFormat);
        }

        /// <summary>Returns a string formatted to the original Aspen
        /// price format of the data used to create this AspenPrice.</summary>
        public override String ToString()
        {
            // Built once and cached; gaps print as "Gap".
            if (priceString == null)
            {
                if (isGap)
                {
                    priceString = "Gap";
                }
                else
                {
                    BuildPriceString();
                }
            }

            return priceString;
        }

        /// <summary>
        /// Shared gap instance, built by the private constructor.
        /// </summary>
        public static AspenPrice Gap = new AspenPrice();
    }
}
