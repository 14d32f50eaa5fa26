/*
 * Scans a candle series for reversal and neutral candlestick patterns and returns one signal slot
 * per candle. GetSignal walks the trend list in step with the candles. During an up trend it tries
 * the bearish reversal checks, during a down trend the bullish ones, and on every bar the neutral
 * ones. The reversal checks look one bar back and up to three bars ahead, and they write their
 * signal at the bar that completes the pattern. They do so through the Add*Signal helpers, which
 * grow the shared list on demand and keep only the first signal placed at each index. The setting
 * object supplies the shape ratios and the flag masks that switch each pattern on or off.
 */
using System;
using System.Collections.Generic;
using SelreVel.Core.API.Price;
using SelreVel.Studies.Properties;

namespace SelreVel.Studies
{
    public class CandlestickPattern
    {
        /// <summary>
        /// Candles, trends and settings are held as given. GetSignal reads _trendList at the same
        /// indexes as _candleList, so the two are expected to line up bar for bar.
        /// </summary>
        private IList<OneCandleStick> _candleList;
        private IList<TrendDetection.Trend> _trendList;
        private CandlestickPatternSetting _setting;
        #region Signal Pattern
        /// <summary>
        /// Each pattern owns one bit, so settings can enable any combination. All is -1, which has
        /// every bit set, so a mask test against it passes for every pattern.
        /// </summary>
        [Flags()]
        public enum BuySignalPattern
        {
            None = 0,
            Hammer = 1,
            BullishEngulfing = 2,
            InvertedHammer = 4,
            PiercingLine = 8,
            MorningStar = 16,
            ThreeWhiteSoldiers = 32,
            All = -1
        }
        [Flags()]
        public enum NeutralSignalPattern
        {
            None = 0,
            Doji = 1,
            SpinningTop = 2,
            All = -1
        }
        [Flags()]
        public enum SellSignalPattern
        {
            None = 0,
            Hangman = 1,
            BearishEngulfing = 2,
            ShootingStar = 4,
            DarkCloudCover = 8,
            EveningStar = 16,
            ThreeBlackCrows = 32,
            All = -1
        }
        #endregion

        /// <summary>
        /// Returns a short display label, with \n splitting longer names over two lines. Values
        /// without a case, such as None, All or a combination of bits, fall back to Enum.ToString,
        /// which gives "None", "All" or a comma-separated list of the set names.
        /// </summary>
        public static string EnumValue(BuySignalPattern e)
        {
            switch (e)
            {
                case BuySignalPattern.Hammer:
                    return "Hammer";
                case BuySignalPattern.InvertedHammer:
                    return "Inv\nHammer";
                case BuySignalPattern.BullishEngulfing:
                    return "Bull\nEngulf";
                case BuySignalPattern.PiercingLine:
                    return "Piercing";
                case BuySignalPattern.MorningStar:
                    return "Morn\nStar";
                case BuySignalPattern.ThreeWhiteSoldiers:
                    return "3 White\nSoldiers";
                default:
                    return e.ToString();
            }
        }

        /// <summary>
        /// Same labeling scheme as the buy overload, applied to the sell patterns.
        /// </summary>
        public static string EnumValue(SellSignalPattern e)
        {
            switch (e)
            {
                case SellSignalPattern.Hangman:
                    return "Hang\nMan";
                case SellSignalPattern.ShootingStar:
                    return "Shoot\nStar";
                case SellSignalPattern.BearishEngulfing:
                    return "Bear\nEngulf";
                case SellSignalPattern.DarkCloudCover:
                    return "Dark\nCloud";
                case SellSignalPattern.EveningStar:
                    return "EV\nStar";
                case SellSignalPattern.ThreeBlackCrows:
                    return "3 Black\nCrows";
                default:
                    return e.ToString();
            }
        }

        /// <summary>
        /// Neutral counterpart of the label helpers; only SpinningTop is split over two lines.
        /// </summary>
        public static string EnumValue(NeutralSignalPattern e)
        {
            switch (e)
            {
                case NeutralSignalPattern.Doji:
                    return "Doji";
                case NeutralSignalPattern.SpinningTop:
                    return "Spin\nTop";
                default:
                    return e.ToString();
            }
        }

        public CandlestickPattern(IList<OneCandleStick> candleList, IList<TrendDetection.Trend> trendList, CandlestickPatternSetting setting)
        {
            _candleList = candleList;
            _trendList = trendList;
            _setting = setting;
        }

        /// <summary>
        /// Returns null when the candles, trends or settings are missing or either list is empty.
        /// Otherwise the result holds one entry for each candle, null where no pattern was found.
        /// </summary>
        public IList<OneCandlvelleMex> GetSignal()
        {
            if(_candleList == null || _candleList.Count == 0 || 
                _trendList == null || _trendList.Count == 0 ||
                _setting == null)
            {
                return null;
            }

            List<OneCandlvelleMex> signalList = new List<OneCandlvelleMex>();

            // no trend at the initial data points
            int startIdx = 0;
            // Leading bars whose trend is Sideway get a null placeholder and are skipped, so the
            // first scanned bar already has an up or down trend. After that, Sideway bars are
            // still visited, but only for neutral patterns.
            while (startIdx < _trendList.Count && _trendList[startIdx].Equals(TrendDetection.Trend.Sideway))
            {
                signalList.Add(null);
                startIdx++;
            }

            int count = _candleList.Count;
            // The order of checks per bar matters because only the first signal at an index
            // survives. A reversal pattern found here beats a Doji or spinning top on the same
            // bar. A multi-bar pattern from an earlier bar that already wrote to index i blocks
            // every later signal for i.
            for (int i = startIdx; i < count; i++)
            {
                if (_trendList[i].Equals(TrendDetection.Trend.UpTrend))
                {
                    BearishReversalPattern(i, signalList);
                }
                else if (_trendList[i].Equals(TrendDetection.Trend.DownTrend))
                {
                    BullishReversalPattern(i, signalList);
                }

                NeutralPattern(i, signalList);
            }

            // Pads the tail so the result has one entry per candle even when the last bars
            // produced no signal.
            for (int i = signalList.Count; i < count; i++)
            {
                signalList.Add(null);
            }

            return signalList;
        }

        /// <summary>
        /// A long candle needs a body that is large against its close price and a body that fills
        /// most of its range. With a BodyLength of 4, a Close of 104 and a CandleLength of 6, the
        /// two ratios are about 0.038 and 0.67. These must exceed LongCandlePriceRatio and
        /// LongCandleLengthRatio respectively.
        /// </summary>
        private bool IsLongCandle(OneCandleStick candle)
        {
            bool ret = false;

            if(candle.BodyLength / candle.Close > _setting.LongCandlePriceRatio
                && candle.BodyLength / candle.CandleLength > _setting.LongCandleLengthRatio)
            {
                ret = true;
            }

            return ret;
        }

        /// <summary>
        /// Tests for a small body over a long lower shadow with little upper shadow. The same shape
        /// is reported as Hammer in a down trend and as Hangman in an up trend. The zero checks
        /// exclude bodiless candles and avoid dividing by a zero shadow. With HammerRatio 0.5 and a
        /// lower shadow of 3, a body of 1 gives 0.33 and passes, while a body of 2 gives 0.67 and
        /// fails.
        /// </summary>
        private bool IsHammer(OneCandleStick candle)
        {
            bool ret = false;

            if (candle.BodyLength > 0 && candle.LowerShadow > 0 && 
                candle.BodyLength / candle.LowerShadow < _setting.HammerRatio &&
                candle.UpperShadow / candle.CandleLength < _setting.ShortShadowRatio)
            {
                ret = true;
            }

            return ret;
        }

        /// <summary>
        /// Mirror of IsHammer with the shadows swapped: a long upper shadow and a short lower one.
        /// It is reported as ShootingStar in an up trend and as InvertedHammer in a down trend.
        /// </summary>
        private bool IsShootingStar(OneCandleStick candle)
        {
            bool ret = false;

            if (candle.BodyLength > 0 && candle.UpperShadow > 0 &&
                candle.BodyLength / candle.UpperShadow < _setting.HammerRatio &&
                candle.LowerShadow / candle.CandleLength < _setting.ShortShadowRatio)
            {
                ret = true;
            }

            return ret;
        }

        /// <summary>
        /// A star has a small body and, where present, small shadows, all measured against the
        /// candle's Low so the test scales with price level. A shadow of zero skips its check, so a
        /// candle with no shadows passes on its body alone. With StarRatio 0.01 and a Low of 100,
        /// the body and each non-zero shadow must stay under 1.
        /// </summary>
        private bool IsStar(OneCandleStick candle)
        {
            bool ret = false;

            if (candle.BodyLength > 0 && candle.BodyLength / candle.Low < _setting.StarRatio)
            {
                ret = true;

                if (candle.UpperShadow > 0 &&
                    candle.UpperShadow / candle.Low >= _setting.StarRatio)
                {
                    ret = false;
                }

                if (candle.LowerShadow > 0 &&
                    candle.LowerShadow / candle.Low >= _setting.StarRatio)
                {
                    ret = false;
                }
            }

            return ret;
        }

        /// <summary>
        /// A Doji needs a body of exactly zero, compared without tolerance, on a candle that did
        /// move. A flat candle with zero range is not counted.
        /// </summary>
        private bool IsDoji(OneCandleStick candle)
        {
            return candle.BodyLength == 0 && candle.CandleLength > 0;
        }

        /// <summary>
        /// A spinning top has both shadows, a body small against the full range, and shadows of
        /// similar length. The shorter shadow divided by the longer must exceed
        /// SpinningUpperLowerShadowRatio. With shadows of 2 and 3 the ratio is 0.67. Equal shadows
        /// take the else branch and give a ratio of 1.
        /// </summary>
        private bool IsSpinning(OneCandleStick candle)
        {
            bool ret = false;

            if(candle.BodyLength > 0 && candle.UpperShadow > 0 && candle.LowerShadow > 0 &&
                candle.BodyLength / candle.CandleLength < _setting.SpinningRatio)
            {
                if(candle.UpperShadow > candle.LowerShadow)
                {
                    if(candle.LowerShadow / candle.UpperShadow > _setting.SpinningUpperLowerShadowRatio)
                    {
                        ret = true;
                    }
                }
                else if(candle.UpperShadow / candle.LowerShadow > _setting.SpinningUpperLowerShadowRatio)
                {
                    ret = true;
                }
            }

            return ret;
        }

        private bool IsBeltHold(OneCandleStick candle)
        {
            bool ret = false;

            if(IsLongCandle(candle))
            {
                if(candle.IsWhiteBody)
                {
                    if(candle.Open == candle.Low && candle.UpperShadow > 0 && 
                        candle.UpperShadow / candle.CandleLength < _setting.ShortShadowRatio)
                    {
                        ret = true;
                    }
                }
                else
                {
                    if (candle.Open == candle.High && candle.LowerShadow > 0 &&
                        candle.LowerShadow / candle.CandleLength < _setting.ShortShadowRatio)
                    {
                        ret = true;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Checks whether nextStick sits below curStick's body, whose lower edge is taken as Open
        /// for a white body and as Close otherwise. With entireBodyGap, both the open and the close
        /// of nextStick must be below that edge; without it, only the open is tested. The reversal
        /// checks call it only with true.
        /// </summary>
        private bool IsDownsideGap(OneCandleStick nextStick, OneCandleStick curStick, bool entireBodyGap)
        {
            if(curStick.IsWhiteBody)
            {
                if(entireBodyGap)
                {
                    if(nextStick.Open < curStick.Open && nextStick.Close < curStick.Open)
                    {
                        return true;
                    }
                }
                else
                {
                    if (nextStick.Open < curStick.Open)
                    {
                        return true;
                    }
                }
            }
            else
            {
                if (entireBodyGap)
                {
                    if (nextStick.Open < curStick.Close && nextStick.Close < curStick.Close)
                    {
                        return true;
                    }
                }
                else
                {
                    if (nextStick.Open < curStick.Close)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Upward counterpart of IsDownsideGap. The upper edge of curStick's body is Close when
        /// white and Open otherwise. nextStick must open above that edge, and with entireBodyGap it
        /// must also close above it.
        /// </summary>
        private bool IsUpsideGap(OneCandleStick nextStick, OneCandleStick curStick, bool entireBodyGap)
        {
            if (curStick.IsWhiteBody)
            {
                if (entireBodyGap)
                {
                    if (nextStick.Open > curStick.Close && nextStick.Close > curStick.Close)
                    {
                        return true;
                    }
                }
                else
                {
                    if (nextStick.Open > curStick.Close)
                    {
                        return true;
                    }
                }
            }
            else
            {
                if (entireBodyGap)
                {
                    if (nextStick.Open > curStick.Open && nextStick.Close > curStick.Open)
                    {
                        return true;
                    }
                }
                else
                {
                    if (nextStick.Open > curStick.Open)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private bool IsDownsideShadowGap(OneCandleStick nextStick, OneCandleStick curStick)
        {
            return curStick.Low > nextStick.High;
        }

        private bool IsUpsideShadowGap(OneCandleStick nextStick, OneCandleStick curStick)
        {
            return curStick.High < nextStick.Low;
        }

        private bool IsWeakCandle(OneCandleStick curStick, OneCandleStick refStick)
        {
            bool ret = false;

            if (curStick.BodyLength < refStick.BodyLength/2.0)
            {
                if ((curStick.LowerShadow > 0 && curStick.LowerShadow >= curStick.BodyLength) ||
                    (curStick.UpperShadow > 0 && curStick.UpperShadow >= curStick.BodyLength))
                {
                    ret = true;
                }
            }

            return ret;
        }

        private bool IsSameSize(double size1, double size2)
        {
            double eps = 0.25;
            double diff = size1 - size2;

            // diff is always in percentage
            if (diff > 0)
            {
                return diff / size2 < eps;
            }
            else if(diff < 0)
            {
                return -diff / size1 < eps;
            }

            return true;
        }

        private bool IsBodyInRange(OneCandleStick candle, double high, double low)
        {
            if (candle.IsWhiteBody)
            {
                return low < candle.Open && candle.Close < high;
            }
            else
            {
                return low < candle.Close && candle.Open < high;
            }
        }

        /// <summary>
        /// Pads the list with nulls up to idx, because reversal checks may write a few bars ahead
        /// of the scan. An index that already holds a signal is left untouched, so the first
        /// pattern recorded for a bar wins. Signal 0 marks neutral here, while the sibling helpers
        /// use 1 for bullish and -1 for bearish.
        /// </summary>
        private void AddNeutralSignal(List<OneCandlvelleMex> signalList, int idx, NeutralSignalPattern pattern)
        {
            for (int i = signalList.Count; i <= idx; i++)
            {
                signalList.Add(null);
            }

            if (signalList[idx] == null)
            {
                OneCandlvelleMex signal = new OneCandlvelleMex();
                signal.Signal = 0;
                signal.NeutralPattern = pattern;
                signalList[idx] = signal;
            }
        }

        /// <summary>
        /// Same padding and first-wins rule as AddNeutralSignal, recording Signal 1 with the buy
        /// pattern.
        /// </summary>
        private void AddBullishSignal(List<OneCandlvelleMex> signalList, int idx, BuySignalPattern pattern)
        {
            for (int i = signalList.Count; i <= idx; i++)
            {
                signalList.Add(null);
            }

            if (signalList[idx] == null)
            {
                OneCandlvelleMex signal = new OneCandlvelleMex();
                signal.Signal = 1;
                signal.BuyPattern = pattern;
                signalList[idx] = signal;
            }
        }

        /// <summary>
        /// Same padding and first-wins rule as AddNeutralSignal, recording Signal -1 with the sell
        /// pattern.
        /// </summary>
        private void AddBearishSignal(List<OneCandlvelleMex> signalList, int idx, SellSignalPattern pattern)
        {
            for (int i = signalList.Count; i <= idx; i++)
            {
                signalList.Add(null);
            }

            if (signalList[idx] == null)
            {
                OneCandlvelleMex signal = new OneCandlvelleMex();
                signal.Signal = -1;
                signal.SellPattern = pattern;
                signalList[idx] = signal;
            }
        }

        /// <summary>
        /// Checks only the current bar, and an invalid candle yields nothing. Doji is tried before
        /// spinning top, but a candle cannot match both, since Doji requires a zero body and
        /// spinning requires a positive one.
        /// </summary>
        private void NeutralPattern(int curIdx, List<OneCandlvelleMex> signalList)
        {
            OneCandleStick curCandle = null;

            if (curIdx < _candleList.Count)
            {
                curCandle = _candleList[curIdx];
                if (!curCandle.IsValid)
                {
                    return;
                }

                if (IsDoji(curCandle) &&
                    (_setting.NeutralFlag & NeutralSignalPattern.Doji) == NeutralSignalPattern.Doji)
                {
                    AddNeutralSignal(signalList, curIdx, NeutralSignalPattern.Doji);
                }

                if (IsSpinning(curCandle) &&
                    (_setting.NeutralFlag & NeutralSignalPattern.SpinningTop) == NeutralSignalPattern.SpinningTop)
                {
                    AddNeutralSignal(signalList, curIdx, NeutralSignalPattern.SpinningTop);
                }
            }
        }

        /// <summary>
        /// Runs the bullish checks anchored at curIdx, widening the window one bar at a time.
        /// One-bar patterns compare with the previous bar, two-bar patterns use curIdx+1, and the
        /// star and soldiers patterns reach up to curIdx+3. Each step runs only if the list is long
        /// enough. An invalid candle in a newly added bar returns at once, so the longer patterns
        /// for this anchor are not tried.
        /// </summary>
        private void BullishReversalPattern(int curIdx, List<OneCandlvelleMex> signalList)
        {
            OneCandleStick prevCandle = null;
            OneCandleStick curCandle = null;
            OneCandleStick nextCandle = null;
            OneCandleStick nextCandle2 = null;
            OneCandleStick nextCandle3 = null;

            if (curIdx - 1 >= 0)
            {
                prevCandle = _candleList[curIdx - 1];
                curCandle = _candleList[curIdx];
                if (!prevCandle.IsValid || !curCandle.IsValid)
                {
                    return;
                }

                // A hammer-shaped bar counts only when it makes a lower low than the bar before
                // it.
                if(prevCandle.Low > curCandle.Low)
                {
                    if( IsHammer(curCandle) &&
                        (_setting.BullishFlag & BuySignalPattern.Hammer) 
                            == BuySignalPattern.Hammer)
                    {
                        AddBullishSignal(signalList, curIdx, BuySignalPattern.Hammer);
                    }
                    
                    if (IsShootingStar(curCandle) &&
                        (_setting.BullishFlag & BuySignalPattern.InvertedHammer)
                            == BuySignalPattern.InvertedHammer)
                    {
                        AddBullishSignal(signalList, curIdx, BuySignalPattern.InvertedHammer);
                    }
                }
            }

            if (curIdx + 1 < _candleList.Count)
            {
                curCandle = _candleList[curIdx];
                nextCandle = _candleList[curIdx + 1];
                if (!curCandle.IsValid || !nextCandle.IsValid)
                {
                    return;
                }

                // Engulfing: the white bar opens below the black bar's close and closes above its
                // open. With a black bar from 110 down to 100 and a white bar from 99 to 111, 100
                // > 99 and 111 > 110 both hold.
                if(curCandle.IsBlackBody && nextCandle.IsWhiteBody)
                {
                    if(curCandle.Close > nextCandle.Open &&
                        nextCandle.Close > curCandle.Open &&
                        (_setting.BullishFlag & BuySignalPattern.BullishEngulfing) 
                        == BuySignalPattern.BullishEngulfing)
                    {
                        AddBullishSignal(signalList, curIdx+1, BuySignalPattern.BullishEngulfing);
                    }

                    // Piercing line: the white bar opens below the black bar's low, and the black
                    // bar must be long. The white close must land above the midpoint of the black
                    // body but below its open. With a black bar from 110 to 100, the midpoint is
                    // 100 + 10/2 = 105. Given a low of 99, a white bar opening at 98 and closing
                    // at 107 qualifies.
                    if (curCandle.Low > nextCandle.Open && IsLongCandle(curCandle) &&
                        nextCandle.Close > curCandle.Close + curCandle.BodyLength/2 && 
                        nextCandle.Close < curCandle.Open &&
                        (_setting.BullishFlag & BuySignalPattern.PiercingLine)
                        == BuySignalPattern.PiercingLine)
                    {
                        AddBullishSignal(signalList, curIdx + 1, BuySignalPattern.PiercingLine);
                    }
                }
            }

            if (curIdx + 2 < _candleList.Count)
            {
                nextCandle2 = _candleList[curIdx + 2];
                if (!nextCandle2.IsValid)
                {
                    return;
                }

                // Morning star: a black first bar, then a star that gaps fully below its body. The
                // third bar is white, gaps fully above the star and closes past the first body's
                // midpoint. The signal lands on the third bar, curIdx + 2.
                if (curCandle.IsBlackBody && nextCandle2.IsWhiteBody && 
                    nextCandle2.Close > curCandle.Close + curCandle.BodyLength / 2 && 
                    IsDownsideGap(nextCandle, curCandle, true) &&
                    IsUpsideGap(nextCandle2, nextCandle, true) &&
                    IsStar(nextCandle) &&
                    (_setting.BullishFlag & BuySignalPattern.MorningStar)
                        == BuySignalPattern.MorningStar)
                {
                    AddBullishSignal(signalList, curIdx + 2, BuySignalPattern.MorningStar);
                }
            }

            if (curIdx + 3 < _candleList.Count)
            {
                nextCandle3 = _candleList[curIdx + 3];
                if (!nextCandle3.IsValid)
                {
                    return;
                }

                // Three white soldiers after a black bar. Each white bar opens inside the previous
                // white body, between its open and close, and closes above the previous close. The
                // signal goes on the last of them, curIdx + 3.
                if (curCandle.IsBlackBody && 
                    nextCandle.IsWhiteBody &&
                    nextCandle2.IsWhiteBody && nextCandle2.Open > nextCandle.Open && 
                    nextCandle2.Open < nextCandle.Close && nextCandle2.Close > nextCandle.Close &&
                    nextCandle3.IsWhiteBody && nextCandle3.Open > nextCandle2.Open &&
                    nextCandle3.Open < nextCandle2.Close && nextCandle3.Close > nextCandle2.Close &&
                    (_setting.BullishFlag & BuySignalPattern.ThreeWhiteSoldiers)
                        == BuySignalPattern.ThreeWhiteSoldiers)
                {
                    AddBullishSignal(signalList, curIdx + 3, BuySignalPattern.ThreeWhiteSoldiers);
                }
            }
        }

        /// <summary>
        /// Mirror of BullishReversalPattern for an up trend, with the same widening window and the
        /// same early return on an invalid candle.
        /// </summary>
        private void BearishReversalPattern(int curIdx, List<OneCandlvelleMex> signalList)
        {
            OneCandleStick prevCandle = null;
            OneCandleStick curCandle = null;
            OneCandleStick nextCandle = null;
            OneCandleStick nextCandle2 = null;
            OneCandleStick nextCandle3 = null;

            if (curIdx - 1 >= 0)
            {
                prevCandle = _candleList[curIdx - 1];
                curCandle = _candleList[curIdx];
                if (!prevCandle.IsValid || !curCandle.IsValid)
                {
                    return;
                }

                // Hammer and shooting-star shapes count here only on a higher high than the
                // previous bar. The hammer shape is recorded as Hangman.
                if (prevCandle.High < curCandle.High)
                {
                    if (IsHammer(curCandle) &&
                        (_setting.BearishFlag & SellSignalPattern.Hangman)
                            == SellSignalPattern.Hangman)
                    {
                        AddBearishSignal(signalList, curIdx, SellSignalPattern.Hangman);
                    }
                    
                    if (IsShootingStar(curCandle) &&
                        (_setting.BearishFlag & SellSignalPattern.ShootingStar) 
                            == SellSignalPattern.ShootingStar)
                    {
                        AddBearishSignal(signalList, curIdx, SellSignalPattern.ShootingStar);
                    }
                }
            }

            if (curIdx + 1 < _candleList.Count)
            {
                curCandle = _candleList[curIdx];
                nextCandle = _candleList[curIdx+1];
                if (!curCandle.IsValid || !nextCandle.IsValid)
                {
                    return;
                }

                if (curCandle.IsWhiteBody && nextCandle.IsBlackBody)
                {
                    // Bearish engulfing: the black bar opens above the white close and closes
                    // below the white open.
                    if (curCandle.Close < nextCandle.Open &&
                        nextCandle.Close < curCandle.Open &&
                        (_setting.BearishFlag & SellSignalPattern.BearishEngulfing) 
                        == SellSignalPattern.BearishEngulfing)
                    {
                        AddBearishSignal(signalList, curIdx + 1, SellSignalPattern.BearishEngulfing);
                    }

                    // Dark cloud cover: the black bar opens above the long white bar's high. It
                    // must close below the midpoint of the white body, Open + BodyLength/2, yet
                    // above its open. With a white body from 100 to 110, the black close must fall
                    // between 100 and 105.
                    if (curCandle.High < nextCandle.Open && IsLongCandle(curCandle) &&
                        nextCandle.Close < curCandle.Open + curCandle.BodyLength/2 &&
                        nextCandle.Close > curCandle.Open &&
                        (_setting.BearishFlag & SellSignalPattern.DarkCloudCover)
                            == SellSignalPattern.DarkCloudCover)
                    {
                        AddBearishSignal(signalList, curIdx + 1, SellSignalPattern.DarkCloudCover);
                    }
                }
            }

            if (curIdx + 2 < _candleList.Count)
            {
                nextCandle2 = _candleList[curIdx+2];
                if (!nextCandle2.IsValid)
                {
                    return;
                }

                // Evening star: a white first bar, then a star gapping fully above it. The third
                // bar is black, gaps fully below the star and closes under the first body's
                // midpoint. The signal lands at curIdx + 2.
                if (curCandle.IsWhiteBody && nextCandle2.IsBlackBody &&
                    nextCandle2.Close < curCandle.Open + curCandle.BodyLength / 2 &&
                    IsUpsideGap(nextCandle, curCandle, true) &&
                    IsDownsideGap(nextCandle2, nextCandle, true) &&
                    IsStar(nextCandle) &&
                    (_setting.BearishFlag & SellSignalPattern.EveningStar)
                        == SellSignalPattern.EveningStar)
                {
                    AddBearishSignal(signalList, curIdx + 2, SellSignalPattern.EveningStar);
                }
            }

            if (curIdx + 3 < _candleList.Count)
            {
                nextCandle3 = _candleList[curIdx+3];
                if (!nextCandle3.IsValid)
                {
                    return;
                }

                // Three black crows after a white bar. Each black bar opens inside the previous
                // black body and closes below its close. The signal lands at curIdx + 3.
                if (curCandle.IsWhiteBody && 
                    nextCandle.IsBlackBody &&
                    nextCandle2.IsBlackBody && nextCandle2.Open < nextCandle.Open && 
                    nextCandle2.Open > nextCandle.Close && nextCandle2.Close < nextCandle.Close &&
                    nextCandle3.IsBlackBody && nextCandle3.Open < nextCandle2.Open &&
                    nextCandle3.Open > nextCandle2.Close && nextCandle3.Close < nextCandle2.Close &&
                    (_setting.BearishFlag & SellSignalPattern.ThreeBlackCrows)
                        == SellSignalPattern.ThreeBlackCrows)
                {
                    AddBearishSignal(signalList, curIdx + 3, SellSignalPattern.ThreeBlackCrows);
                }
            }
        }
    }
}
