/*
 * Decodes an integer feed value under an AspenScale, or splits a double, into a sign, a whole part
 * and up to two stacked fractions, and rebuilds a double and display text from those parts. The
 * feed constructor picks a sub2tab row and a decoding path from the scale factor, then peels
 * digits off with repeated DivRem calls. DoubleValue, DoubleString and ToString compute their
 * results lazily and cache them in private fields that only the constructors and these getters
 * set. ComputeFeedPrice runs the reverse direction by binary-searching feed values whose decoded
 * DoubleValue is nearest a target. Feed values below -2147483640 become gaps, which yield NaN,
 * sort first and equal only other gaps.
 */
using SelreVel.Core.API.Util;
using SelreVel.Logging;
using System;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace SelreVel.Core.API.Price
{
    /// <summary>
    /// Price field created with FieldType.ASPEN_PRICE; IsGap, CompareTo and ToPrimitiveObject
    /// override the base field so that gaps and decoded values take part in comparisons and
    /// exports.
    /// </summary>
    public sealed class AspenPrice : BaseFieldUpdate
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private static readonly string cultureName = "en-US";
        /// <summary>
        /// Formatting and parsing always use the en-US number format, so DoubleString and
        /// ToPrimitiveObject round-trip the same text whatever the thread culture is.
        /// </summary>
        public static NumberFormatInfo AspenPriceNumberFormat = CultureInfo.CreateSpecificCulture(cultureName).NumberFormat;

        private int feedPrice;
        private AspenScale scale;
        private int whole;
        private int sign;
        private int numerator1;
        private int numerator2;
        private int denominator1;
        private int denominator2;
        private double doubleVal;
        private bool isGap;
        /// <summary>
        /// The feed constructor clears this flag so DoubleValue builds the value from the parts on
        /// first read; the double and gap constructors store the value up front and set it.
        /// </summary>
        private bool doubleValCalculated;
        /// <summary>
        /// priceString and doubleString stay null until ToString or DoubleString first builds them.
        /// </summary>
        private string priceString;
        /// <summary>
        /// HN equals int.MaxValue; it appears as a cell in several sub2tab rows and is the upper
        /// bound of the non-negative search in ComputeFeedPrice.
        /// </summary>
        private const int HN = 0x7fffffff;
        private const double DEFAULT_TOLERANCE = 0.01;
        /// <summary>
        /// double.MinValue acts as a sentinel: passed as the tolerance to ComputeFeedPrice, it
        /// skips the tolerance check and the closest candidate is returned.
        /// </summary>
        private const double DEFAULT_TOLERANCE_IS_SUGGESTION = double.MinValue;
        private string doubleString;
        /// <summary>
        /// Each row is a list of place divisors. The constructor picks a row by the adjusted index
        /// temp, moves column i0 upward while the divisor is below the value, then walks back down,
        /// splitting off one digit per DivRem. The 18 rows match frac2tab's 18 entries.
        /// </summary>
        private static readonly int[][] sub2tab = new int[][] {
                    new int[] {1, 10, 100, 1000, 10000, 100000, 1000000, 10000000, 100000000, 1000000000, HN, 0, 0, 0, 0, 0},
                    new int[] {1, 2, 20, 200, 2000, 20000, 200000, 2000000, 20000000, 200000000, 2000000000, 0, 0, 0, 0, 0},
                    new int[] {1, 4, 40, 400, 4000, 40000, 400000, 4000000, 40000000, 400000000, HN, 0, 0, 0, 0, 0},
                    new int[] {1, 8, 80, 800, 8000, 80000, 800000, 8000000, 80000000, 800000000, HN, 0, 0, 0, 0, 0},
                    new int[] {1, 10, 16, 160, 1600, 16000, 160000, 1600000, 16000000, 160000000, 1600000000, 0, 0, 0, 0, 0},
                    new int[] {1, 10, 32, 320, 3200, 32000, 320000, 3200000, 32000000, 320000000, HN, 0, 0, 0, 0, 0},
                    new int[] {1, 10, 64, 640, 6400, 64000, 640000, 6400000, 64000000, 640000000, HN, 0, 0, 0, 0, 0},
                    new int[] {1, 10, 100, 128, 1280, 12800, 128000, 1280000, 12800000, 128000000, 1280000000, 0, 0, 0, 0, 0},
                    new int[] {1, 10, 100, 256, 2560, 25600, 256000, 2560000, 25600000, 256000000, HN, 0, 0, 0, 0, 0},
                    new int[] {1, 10, 100, 512, 5120, 51200, 512000, 5120000, 51200000, 512000000, HN, 0, 0, 0, 0, 0},
                    new int[] {1, 10, 100, 1000, 1024, 10240, 102400, 1024000, 10240000, 102400000, 1024000000, 0, 0, 0, 0, 0},
                    new int[] {1, 10, 100, 1000, 2048, 20480, 204800, 2048000, 20480000, 204800000, 2048000000, 0, 0, 0, 0, 0},
                    new int[] {1, 8, 80, 256, 2560, 25600, 256000, 2560000, 25600000, 256000000, HN, 0, 0, 0, 0, 0},
                    new int[] {1, 10, 8, 800, 8000, 80000, 800000, 8000000, 80000000, 800000000, HN, 0, 0, 0, 0, 0},
                    new int[] {1, 10, 2, 128, 1280, 12800, 128000, 1280000, 12800000, 128000000, HN, 0, 0, 0, 0, 0},
                    new int[] {1, 10, 8, 256, 2560, 25600, 256000, 2560000, 25600000, 256000000, HN, 0, 0, 0, 0, 0},
                    new int[] {1, 10, 2, 64, 640, 6400, 64000, 640000, 6400000, 64000000, 640000000, 0, 0, 0, 0, 0},
                    new int[] {1, 10, 4, 128, 1280, 12800, 128000, 1280000, 12800000, 128000000, HN, 0, 0, 0, 0, 0},
                };

        /// <summary>
        /// frac2tab[temp] gives i2, which sets where the whole-digit count starts (3 - i2, not
        /// below 0) and how many fraction digits are read after the whole part.
        /// </summary>
        private static readonly int[] frac2tab = new int[] {
            0, 1, 1, 1, 2, 2, 2, 3, 3, 3, 4, 4, 3, 3, 3, 3
                    ,3, 3
        };

        /// <summary>
        /// Shared gap instance; its DoubleValue is NaN, and it compares and equals like any other
        /// gap.
        /// </summary>
        public static AspenPrice Gap = new AspenPrice();

        /// <summary>
        /// Sets the gap state directly, using integer-scale denominators and a NaN value already
        /// marked as computed.
        /// </summary>
        private AspenPrice() :
            base(FieldType.ASPEN_PRICE)
        {
            feedPrice = int.MinValue;
            isGap = true;
            scale = AspenScale.AspenScaleInteger;
            whole = 1;
            sign = 1;
            numerator1 = 0;
            numerator2 = 0;
            denominator1 = scale.Denominator1;
            denominator2 = scale.Denominator2;
            doubleVal = double.NaN;
            doubleValCalculated = true;
        }
        
        /// <summary>
        /// Returns the quotient and writes the remainder, so each call yields one digit and passes
        /// the rest on to the next smaller divisor.
        /// </summary>
        private int DivRem(int numerator, int denominator, out int remainder)
        {
            return Math.DivRem(numerator, denominator, out remainder);
        }
        
        /// <summary>
        /// Every field is first set to the gap state, so the early return below leaves a consistent
        /// gap; past it, sign, whole, numerator1 and numerator2 are decoded, and only some branches
        /// rescale denominator1.
        /// </summary>
        public AspenPrice(int feedPrice, AspenScale mtScale) :
            base(FieldType.ASPEN_PRICE)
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
            doubleVal = double.NaN;
            doubleValCalculated = true;

            // Values below -2147483640 stay gaps with NaN; anything from -2147483640 upward is
            // decoded.
            if (feedPrice < -2147483640)
            {
                return;
            }
            isGap = false;
            doubleValCalculated = false;

            int i1, i2, num_zeros, i0, i3, holder, holder2;
            int[] nums;
            bool checked_whole = false;
            bool showAsSetNumerators = false;
            int temp = 0;
            InstEnums.ScaleFactors scaleFactor = mtScale.Scale;

            temp = (int)scaleFactor;

            // Only the parameter is negated, so the FeedPrice property keeps the signed input;
            // Whole and DoubleValue reapply the sign. Example: -1234 gives sign -1 and decodes
            // 1234.
            if (feedPrice < 0)
            {
                sign = -1;
                feedPrice *= -1;
            }

            // temp starts as the scale factor's integer value and is remapped for the listed
            // factors; whether it changed, and the factor is nonzero, selects between the two
            // decoding paths.
            if (scaleFactor == InstEnums.ScaleFactors.SCALE_BF_HALF_32_PLUS)
            {
                temp = 16;
            }

            if (scaleFactor == InstEnums.ScaleFactors.SCALE_HALF_32NDS ||
                       scaleFactor == InstEnums.ScaleFactors.SCALE_QUARTER_32NDS)
            {
                temp -= 14;
            }
            else if (scaleFactor == InstEnums.ScaleFactors.SCALE_8TH_32NDS ||
                      scaleFactor == InstEnums.ScaleFactors.SCALE_HALF_64THS ||
                      scaleFactor == InstEnums.ScaleFactors.SCALE_8THS_OF_CENTS)
            {
                temp -= 12;
            }

            // Remapped path: whole digits are read first, then the remainder is split into
            // numerator1 digits and a final numerator2 remainder.
            if (temp != (int)scaleFactor && (int)scaleFactor != 0)
            {
                checked_whole = false;
                i2 = frac2tab[temp];
                i1 = 3 - i2;
                if (i1 < 0)
                {
                    i1 = 0;
                }
                num_zeros = 8 + i1;
                nums = sub2tab[temp];
                i0 = 3;
                // Counts places in i1 while stepping i0 up; num_zeros caps the walk. The
                // pre-increment also runs on the failing test, so i1 is one too high and is
                // decremented before the digit loop.
                while (++i1 < num_zeros && nums[i0] < feedPrice)
                {
                    i0++;
                }
                holder2 = feedPrice;
                whole = 0;
                i1--;
                // Reads whole digits from the highest divisor down; each quotient is appended as a
                // decimal digit of whole, and the remainder moves on in holder2.
                while (i1 >= 0)
                {
                    holder = DivRem(holder2, nums[i0], out holder2);
                    if (checked_whole)
                    {
                        whole = whole * 10 + holder;
                    }
                    else if (holder != 0 || i1 == 0)
                    {
                        whole = whole * 10 + holder;
                        checked_whole = true;
                    }
                    i1--;
                    i0--;
                }

                // For 8ths of cents, one more split runs. Its remainder becomes numerator2 only
                // when positive, and the quotient's digits form numerator1, which stays 0 when
                // nothing is left.
                if (scaleFactor == InstEnums.ScaleFactors.SCALE_8THS_OF_CENTS)
                {
                    int num1 = 0;
                    if (holder2 > 0)
                    {
                        holder = DivRem(holder2, nums[i0], out holder2);
                        i0--;
                        i3 = holder2;
                        i2--;
                        i1 = i2 - 1;
                        holder2 = holder;
                        while (i1 >= 0)
                        {
                            holder = DivRem(holder2, nums[i0], out holder2);
                            num1 = num1 * 10 + holder;
                            i1--;
                            i0--;
                        }
                        if (i3 > 0)
                        {
                            numerator2 = i3;
                        }
                    }
                    numerator1 = num1;
                    return;
                }

                // The same split as above, except that numerator1 is replaced only if at least one
                // digit was read, and numerator2 takes the last remainder even when it is 0.
                if (holder2 > 0)
                {
                    holder = DivRem(holder2, nums[i0], out holder2);
                    i0--;
                    i3 = holder2;
                    bool hasHolder = false;
                    int num2 = 0;
                    i2--;
                    i1 = i2 - 1;
                    holder2 = holder;
                    while (i1 >= 0)
                    {
                        holder = DivRem(holder2, nums[i0], out holder2);
                        num2 = num2 * 10 + holder;
                        hasHolder = true;
                        i1--;
                        i0--;
                    }
                    if (hasHolder)
                    {
                        numerator1 = num2;
                    }
                    numerator2 = i3;
                }
                return;
            }
            else
            {
                // The reduce scales divide the value and denominator1 by the same factor before
                // decoding, and integer division drops any low remainder. Example: a value of 24
                // over 256 becomes 3 over 32.
                if (scaleFactor == InstEnums.ScaleFactors.SCALE_REDUCE_256THS)
                {
                    feedPrice /= 8;
                    denominator1 /= 8;
                    temp = 16;
                }
                if (scaleFactor == InstEnums.ScaleFactors.SCALE_REDUCE_64THS)
                {
                    feedPrice /= 2;
                    denominator1 /= 2;
                    temp = 16;
                }

                // Scales with temp below 9 decode with row 0: temp places after the whole part go
                // to numerator1 and the method returns, while temp 0 keeps only a whole part.
                if (temp < 9)
                {
                    if (temp > 10)
                    {
                        temp = 10;
                    }

                    i1 = 3 - temp;
                    num_zeros = 8 + i1;
                    nums = sub2tab[0];
                    i0 = 3;
                    holder2 = feedPrice;
                    whole = 0;
                    while (++i1 < num_zeros && nums[i0] < feedPrice)
                    {
                        i0++;
                    }
                    // Steps i0 back until its divisor no longer exceeds the value, so the first
                    // whole digit read is nonzero; i1 keeps the count of whole places.
                    while (i1 > 0 && feedPrice < nums[i0])
                    {
                        i0--;
                        i1--;
                    }
                    // When no whole places are left, whole stays 0 and all digits go to the
                    // fraction.
                    if (i1 > 0)
                    {
                        i1--;
                        while (i1 >= 0)
                        {
                            holder = DivRem(holder2, nums[i0], out holder2);
                            whole = whole * 10 + holder;
                            i1--;
                            i0--;
                        }
                    }
                    // The remaining divisors down to column 0 supply numerator1 digit by digit;
                    // temp is reused as the loop counter.
                    if (temp != 0)
                    {
                        int num1 = 0;
                        temp = i0;
                        while (temp >= 0)
                        {
                            holder = DivRem(holder2, nums[i0], out holder2);
                            num1 = num1 * 10 + holder;
                            temp--;
                            i0--;
                        }
                        numerator1 = num1;
                        return;
                    }
                }
                else
                {
                    // The other scales are mapped to a row: 10, 11 and 9 map to 7, 8 and 6, and
                    // the rest are shifted down by 16, with results of 14 and above dropped by a
                    // further 8.
                    if (temp == 10)
                    {
                        temp = 7;
                    }
                    else if (temp == 11)
                    {
                        temp = 8;
                    }
                    else if (temp == 9)
                    {
                        temp = 6;
                    }
                    else
                    {
                        temp -= 16;
                        if (temp >= 12)
                        {
                            // For 13, the value and denominator1 are halved and temp becomes 4. If
                            // the scale reduces and the halved value is even, both are halved
                            // again and temp becomes 3. Example: 12 over 256 gives 6 over 128,
                            // then 3 over 64.
                            if (temp == 13)
                            {
                                temp -= 9;
                                feedPrice /= 2;
                                denominator1 /= 2;
                                if (mtScale.Reduce && (feedPrice & ((1 << (temp - 3)) - 1)) == 0)
                                {
                                    feedPrice >>= (temp - 3);
                                    denominator1 >>= (temp - 3);
                                    temp = 3;
                                }
                            }
                            else if (temp == 12)
                            {
                                // For 12, temp is kept, and a nonzero value switches to the
                                // two-numerator form read at the end.
                                if (feedPrice != 0)
                                {
                                    showAsSetNumerators = true;
                                }
                            }
                            else
                            {
                                temp -= 8;
                            }
                        }
                        // A temp of 0 becomes 5 here. Negative results are only clamped to 0
                        // afterwards, so they do not take this step.
                        if (!showAsSetNumerators)
                        {
                            if (temp == 0 || temp >= 7)
                            {
                                if (temp == 0)
                                {
                                    temp = 5;
                                }
                            }
                        }
                    }
                    checked_whole = false;
                    if (temp < 0)
                    {
                        temp = 0;
                    }
                    // The same whole-digit walk as the remapped path, now on row temp.
                    i2 = frac2tab[temp];
                    i1 = 3 - i2;
                    if (i1 < 0)
                    {
                        i1 = 0;
                    }
                    num_zeros = 8 + i1;
                    nums = sub2tab[temp];
                    i0 = 3;
                    while (++i1 < num_zeros && nums[i0] < feedPrice)
                    {
                        i0++;
                    }
                    holder2 = feedPrice;
                    whole = 0;
                    i1--;
                    while (i1 >= 0)
                    {
                        holder = DivRem(holder2, nums[i0], out holder2);
                        if (checked_whole)
                        {
                            whole = whole * 10 + holder;
                        }
                        else if (holder != 0 || i1 == 0)
                        {
                            whole = whole * 10 + holder;
                            checked_whole = true;
                        }
                        i1--;
                        i0--;
                    }
                    // A zero remainder leaves both numerators at 0.
                    if (holder2 != 0)
                    {
                        if (!showAsSetNumerators)
                        {
                            // For temp 3 or below, and only when i2 is nonzero, the remainder is
                            // scaled to eighths: numerator1 = remainder * 2^(3 - temp) and
                            // denominator1 is forced to 8. Example: temp 2 with remainder 3 gives
                            // 6 over 8.
                            if (temp <= 3)
                            {
                                if (i2 != 0)
                                {
                                    int numerator = holder2 * (1 << (3 - temp));
                                    denominator1 = 8;
                                    numerator1 = numerator;
                                }
                            }
                            else
                            {
                                // Above 3, i2 more digits are read from the remainder into
                                // numerator1, which is replaced only if the loop ran.
                                int num1 = 0;
                                bool hasNum1 = false;
                                i1 = i2 - 1;
                                while (i1 >= 0)
                                {
                                    holder = DivRem(holder2, nums[i0], out holder2);
                                    num1 = num1 * 10 + holder;
                                    hasNum1 = true;
                                    i1--;
                                    i0--;
                                }
                                if (hasNum1)
                                {
                                    numerator1 = num1;
                                }
                            }
                        }
                        else
                        {
                            // The set-numerator form reads one digit fewer into numerator1 and
                            // leaves the final remainder as numerator2.
                            int num1 = 0;
                            i1 = i2 - 1;
                            while (i1 > 0)
                            {
                                holder = DivRem(holder2, nums[i0], out holder2);
                                num1 = num1 * 10 + holder;
                                i1--;
                                i0--;
                            }
                            numerator2 = holder2;
                            numerator1 = num1;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Uses the integer scale.
        /// </summary>
        public AspenPrice(double dPrice) : this(dPrice, AspenScale.AspenScaleInteger) { }
        
        /// <summary>
        /// The truncated integer part becomes whole, the fraction times denominator1 truncates to
        /// numerator1, and what is left times denominator2 truncates to numerator2. Example: 3.625
        /// with denominator1 8 gives whole 3 and numerator1 5.
        /// </summary>
        public AspenPrice(double dPrice, AspenScale theScale) :
            base(FieldType.ASPEN_PRICE)
        {
            isGap = true;
            doubleVal = dPrice;
            doubleValCalculated = true;
            scale = theScale;
            // feedPrice here holds only the truncated integer part, not an encoded feed value. It
            // also drives the gap test, and a gap built this way still reads NaN because
            // DoubleValue checks isGap first.
            feedPrice = (int)doubleVal;
            if (feedPrice < -2147483640)
            {
                return;
            }
            isGap = false;
            whole = feedPrice;
            sign = 1;
            // whole is kept as a magnitude and sign holds the direction, the same layout the feed
            // constructor produces. Example: -3.625 gives sign -1 and whole 3.
            if (doubleVal < 0)
            {
                sign = -1;
                whole *= -1;
            }
            denominator1 = scale.Denominator1;
            denominator2 = scale.Denominator2;
            double numerator = Math.Abs(doubleVal - (int)doubleVal);
            numerator1 = (int)(denominator1 * numerator);
            numerator2 = (int)(denominator2 * (denominator1 * numerator - numerator1));
        }

        /// <summary>
        /// Returns the feed value whose decoded DoubleValue under scale is closest to inputPrice,
        /// or int.MinValue for NaN input. Passing the sentinel accepts the closest value unchecked;
        /// a zero or negative tolerance falls back to 0.01 but is still applied, and a miss returns
        /// int.MinValue.
        /// </summary>
        public static int ComputeFeedPrice(AspenScale scale, double inputPrice, double initialTolerance)
        {
            if(double.IsNaN(inputPrice))
            {
                return int.MinValue;
            }
            double toleranceToUse = initialTolerance;
            if(toleranceToUse == DEFAULT_TOLERANCE_IS_SUGGESTION || toleranceToUse <= 0)
            {
                toleranceToUse = DEFAULT_TOLERANCE;
            }
            
            // Decimal scales try a direct guess first: the input times 10^NumDigits, rounded, so
            // 12.34 with 2 digits gives 1234. The guess is returned when the sentinel was passed
            // or the decoded value minus the input is below the tolerance; otherwise the search
            // runs.
            if(scale.IsDecimal)
            {
                int price = (int)Math.Round(Math.Pow(10, scale.NumDigits)*inputPrice);
                AspenPrice price1 = new AspenPrice(price, scale);
                if (initialTolerance == DEFAULT_TOLERANCE_IS_SUGGESTION || (price1.DoubleValue - inputPrice) < toleranceToUse)
                {
                    return price;
                }
            }

            // The search bounds are [0, int.MaxValue] for non-negative input and [int.MinValue, 0]
            // for negative input, starting at the midpoint. The midpoint is integer-divided before
            // the cast, so Math.Round has nothing left to round.
            double nextDelta = double.MaxValue;
            int nextFeedPrice = int.MinValue;
            int hstart = 0;
            int hlimit = HN;
            int hcurrent = (int)Math.Round((double)(hlimit / 2));
            if (inputPrice < 0)
            {
                hstart = int.MinValue;
                hlimit = 0;
                hcurrent = (int)Math.Round((double)(hstart / 2));
            }
            AspenPrice priceBase = new AspenPrice(hcurrent, scale);
            // Each step moves one bound past hcurrent and recomputes the midpoint, which relies on
            // DoubleValue rising with the feed value. An exact match returns at once; otherwise
            // the closest probe seen so far is kept in nextFeedPrice.
            while (hstart <= hlimit - 1)
            {
                if (priceBase.DoubleValue == inputPrice)
                {
                    return hcurrent;
                }
                if (priceBase.DoubleValue < inputPrice)
                {
                    hstart = hcurrent + 1;
                    hcurrent = (int)Math.Round((double)((hcurrent + hlimit + 1) / 2));
                }
                else
                {
                    hlimit = hcurrent - 1;
                    hcurrent = (int)Math.Round((double)((hstart + hcurrent) / 2));
                }
                priceBase = new AspenPrice(hcurrent, scale);
                // A probe that decodes to a gap gives a NaN delta, which never compares below
                // nextDelta.
                double delta = Math.Abs(priceBase.DoubleValue - inputPrice);
                if (delta < nextDelta)
                {
                    nextDelta = delta;
                    nextFeedPrice = hcurrent;
                }
            }
            // Returns the closest probe when the sentinel was passed or its distance is under the
            // tolerance; otherwise returns int.MinValue, the same value as for NaN input.
            if(initialTolerance == DEFAULT_TOLERANCE_IS_SUGGESTION || nextDelta < toleranceToUse)
            {
                return nextFeedPrice;
            }
            return int.MinValue;
        }

        /// <summary>
        /// Passes the sentinel, so the closest value is returned without a tolerance check.
        /// </summary>
        public static int ComputeFeedPrice(AspenScale scale, double inputPrice)
        {
            return ComputeFeedPrice(scale, inputPrice, DEFAULT_TOLERANCE_IS_SUGGESTION);
        }

        public override bool IsGap
        {
            get { return isGap; }
        }

        /// <summary>
        /// Lazily computes sign * (whole + numerator1/denominator1 +
        /// numerator2/(denominator1*denominator2)), skipping any term whose denominator is 0.
        /// Example: whole 3, 5/8 and a second numerator of 1 over 2 gives 3 + 0.625 + 0.0625 =
        /// 3.6875.
        /// </summary>
        public double DoubleValue
        {
            get
            {
                if (isGap)
                {
                    return double.NaN;
                }
                if (!doubleValCalculated)
                {
                    doubleVal = whole;
                    if (denominator1 != 0)
                    {
                        doubleVal += (double)numerator1 / (double)denominator1;
                        if (denominator2 != 0)
                        {
                            doubleVal += (double)numerator2 / (double)(denominator1 * denominator2);
                        }
                    }
                    doubleVal *= sign;
                    doubleValCalculated = true;
                }
                return doubleVal;
            }
        }
        /// <summary>
        /// Formatted with scale.Format in en-US and cached. A feed value of exactly -2147483639 is
        /// not a gap but displays as N/A.
        /// </summary>
        public string DoubleString
        {
            get
            {
                if (doubleString == null) // building it lazily
                {
                    if (feedPrice == -2147483639)
                    {
                        doubleString = "N/A";
                    }
                    else
                    {
                        doubleString = DoubleValue.ToString(scale.Format, AspenPriceNumberFormat);
                    }
                }
                return doubleString;
            }
        }
        public int FeedPrice //make sure it only provide readonly
        {
            get { return feedPrice; }
        }
        /// <summary>
        /// whole is stored as a magnitude; the getter reapplies the sign.
        /// </summary>
        public int Whole
        {
            get { return whole * sign; }
        }
        public int Numerator1
        {
            get { return numerator1; }
        }
        public int Numerator2
        {
            get { return numerator2; }
        }
        public AspenScale Scale
        {
            get { return scale; }
        }
        public int Denominator1
        {
            get { return denominator1; }
        }
        public int Denominator2
        {
            get { return denominator2; }
        }

        /// <summary>
        /// Divides the numerator by the largest power of two that divides it, but only when the
        /// scale reduces or forceReduce is set. Numerators of 1 or less, including 0 and negatives,
        /// come back unchanged. Example: 6 gives gdc 2 and returns 3.
        /// </summary>
        private int calcReducedNumerator(int numerator, int denominator, bool forceReduce)
        {
            if (numerator <= 1) //both 0 & 1
            {
                return numerator;
            }
            int gdc = 1;
            if (scale.Reduce | forceReduce)
            {
                while (numerator % (gdc * 2) == 0)
                {
                    gdc *= 2;
                }
            }
            return numerator / gdc;
        }
        public int ReducedNumerator1
        {
            get
            {
                return calcReducedNumerator(numerator1, denominator1, false);
            }
        }
        /// <summary>
        /// The second fraction is reduced whether or not scale.Reduce is set.
        /// </summary>
        public int ReducedNumerator2
        {
            get
            {
                return calcReducedNumerator(numerator2, denominator2, true);
            }
        }

        /// <summary>
        /// Divides the denominator by the same power of two taken from the numerator, so the pair
        /// keeps its ratio. Example: 6 over 8 with reduction gives 3 over 4; a numerator of 0 or 1
        /// leaves the denominator unchanged.
        /// </summary>
        private int calcReducedDenominator(int numerator, int denominator, bool forceReduce)
        {
            if (numerator <= 1) //both 0 & 1
            {
                return denominator;
            }
            int gdc = 1;
            if (scale.Reduce | forceReduce)
            {
                while (numerator % (gdc * 2) == 0)
                {
                    gdc *= 2;
                }
            }
            return denominator / gdc;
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

        // compare (this == o)
        public override int CompareTo(object o)
        {
            // Non-AspenPrice arguments go to the base comparison. A gap sorts below every non-gap;
            // for two gaps both values are NaN, so the difference is neither below nor above 0 and
            // they compare equal.
            AspenPrice p = o as AspenPrice;
            if (p == null)
            {
                return base.CompareTo(o);
            }
            else if (IsGap && !p.IsGap)
            {
                return -1; //this is the GAP
            }
            else if (!IsGap && p.IsGap)
            {
                return 1;  //o is the GAP
            }
            double diff = DoubleValue - p.DoubleValue;
            if (diff < 0) return -1;
            else if (diff > 0) return 1;
            return 0;
        }

        public override bool Equals(object obj)
        {
            // Gaps equal only gaps. Otherwise both the scale (under ==) and DoubleValue must
            // match, so equal values under different scales are not equal.
            AspenPrice price = obj as AspenPrice;
            if (price == null)
            {
                return false;
            }
            else if ((isGap) || (price.isGap))
            {
                return isGap && price.isGap;
            }
            return (scale == price.scale) && (DoubleValue == price.DoubleValue);
        }

        /// <summary>
        /// Truncates DoubleValue, so prices that Equals treats as equal share a hash; for example,
        /// 3.25 and 3.75 both hash to 3.
        /// </summary>
        public override int GetHashCode()
        {
            return (int)DoubleValue;
        }

        /// <summary>
        /// Decimal scales reuse DoubleString. Other scales build the sign, whole and reduced
        /// fractions, and the second fraction appears only when the first does. Example: whole 3
        /// with 4/8 under a reducing scale gives "3 1/2".
        /// </summary>
        private void BuildPriceString()
        {
            if (scale.IsDecimal)
            {
                priceString = DoubleString;
                return;
            }

            StringBuilder buffer = new StringBuilder();
            if (sign < 0)
            {
                buffer.Append("-");
            }
            buffer.Append(whole);
            if (ReducedNumerator1 != 0 && ReducedDenominator1 != 0)
            {
                buffer.Append(" " + ReducedNumerator1 + "/" + ReducedDenominator1);
                if (ReducedNumerator2 != 0 && ReducedDenominator2 != 0)
                {
                    buffer.Append(" " + ReducedNumerator2 + "/" + ReducedDenominator2);
                }
            }
            priceString = buffer.ToString();
        }

        public override object ToPrimitiveObject()
        {
            // Gaps and the N/A feed value export a boxed int 0. Other prices export a double
            // parsed back from DoubleString, so the value keeps only the digits that scale.Format
            // shows.
            if (IsGap || feedPrice == -2147483639)
            {
                return 0;
            }
            return Double.Parse(DoubleString, AspenPriceNumberFormat);
        }

        /// <summary>
        /// Cached like DoubleString; gaps and the N/A feed value read "Gap".
        /// </summary>
        public override string ToString()
        {
            if (priceString == null) //building it lazily
            {
                if (isGap || feedPrice == -2147483639)
                {
                    priceString = "Gap";
                    return priceString;
                }
                BuildPriceString();
            }
            return priceString;
        }
    }
}
