using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Resources;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using SelreVel.ApplicationModel;
using SelreVel.Ribbon;
using SelreVel.Windows.Input;
using SelreVel.Logging;
using SelreVel.Studies.Properties;

namespace SelreVel.Studies
{
    /// <summary>
    ///     Defines all built in studies commands. Each Command has an ID that is used to look up the command and
    ///     re-create the study.
    /// </summary>
    public class StudyCommands
    {
        #region Static Fields

        /// <summary>
        /// Every collection here must be declared above the command fields. Static field
        /// initializers run in text order, and each factory call below adds to these collections.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// This holds every command in the order it was created, whatever its category.
        /// </summary>
        private static Collection<RibbonCommand> commands = new Collection<RibbonCommand>();
        /// <summary>
        /// The category lists are keyed by the localized label title. They therefore stay sorted by
        /// label, and two commands with the same title cannot both be in one list.
        /// </summary>
        private static SortedList<string, RibbonCommand> indicators = new SortedList<string, RibbonCommand>();
        private static SortedList<string, RibbonCommand> overlays = new SortedList<string, RibbonCommand>();
        private static SortedList<string, RibbonCommand> signals = new SortedList<string, RibbonCommand>();
        private static SortedList<string, RibbonCommand> primitives = new SortedList<string, RibbonCommand>();
        private static SortedList<string, RibbonCommand> popularIndicators = new SortedList<string, RibbonCommand>();
        /// <summary>
        /// This holds at most ten entries, in the order they were first added. AddRecentCommand
        /// enforces the limit.
        /// </summary>
        private static ObservableCollection<RoutedCommand> recents = new ObservableCollection<RoutedCommand>();
        /// <summary>
        /// The key is the short text code given to the factory, not the command name. For example,
        /// "P&amp;F" maps to PointAndFigure.
        /// </summary>
        private static Dictionary<string, RoutedCommand> lookupByID = new Dictionary<string, RoutedCommand>();
        /// <summary>
        /// Each study type may be registered only once. A second command for the same type would
        /// throw during type initialization.
        /// </summary>
        private static Dictionary<Type, RibbonCommand> lookupByType = new Dictionary<Type, RibbonCommand>();

        /// <summary>
        ///     A bar chart
        /// </summary>
        public static RibbonCommand BarChart = CommandFactory("BarChart", typeof (BarStudy), "BAR");

        /// <summary>
        ///     Candlesticks
        /// </summary>
        public static RibbonCommand Candlesticks = CommandFactory("Candlesticks", typeof (CandleStudy), "CANDLE");

        /// <summary>
        ///     A line plot
        /// </summary>
        public static RibbonCommand LineChart = CommandFactory("LineChart", typeof (LineStudy), "LINE");

        /// <summary>
        ///     Point and Figure
        /// </summary>
        public static RibbonCommand PointAndFigure = CommandFactory("PointAndFigure", typeof(PointAndFigureStudy), "P&F");

        /// <summary>
        ///     Tic chart
        /// </summary>
        public static RibbonCommand TicChart = CommandFactory("TicChart", typeof (TicStudy), "TIC");

        /// <summary>
        ///     Heikin-Ashi Candles
        /// </summary>
        public static RibbonCommand HeikinAshi = CommandFactory("HeikinAshi", typeof (HeikinAshiStudy), "HA");

        /// <summary>
        ///     Renko Chart
        /// </summary>
        public static RibbonCommand Renko = CommandFactory("Renko", typeof (RenkoStudy), "RENKO");

        /// <summary>
        ///     Kagi Chart
        /// </summary>
        public static RibbonCommand Kagi = CommandFactory("Kagi", typeof (KagiStudy), "KAGI");

        /// <summary>
        ///     Line Breaks Chart
        /// </summary>
        public static RibbonCommand LineBreak = CommandFactory("LineBreak", typeof (LineBreakStudy), "LINEBREAK");

        /// <summary>
        ///     Time and Sales
        /// </summary>
        public static RibbonCommand TimeAndSales = CommandFactory("TimeAndSales", typeof (TimeAndSales), "TNS");

        /// <summary>
        ///     Auto fibonacci retracement lines.
        /// </summary>
        public static RibbonCommand AutoFibonacciRetracement =
            OverlayFactory("AutoFibonacciRetracement", typeof (AutoFibonacciRetracement), "FIB");

        /// <summary>
        ///     Bollinger Bands
        /// </summary>
        public static RibbonCommand BollingerBands = OverlayFactory("BollingerBands", typeof (BollingerBands), "BB");

        /// <summary>
        ///     Bomar Bands
        /// </summary>
        public static RibbonCommand BomarBands = OverlayFactory("BomarBands", typeof (BomarBands), "BOMAR");

        /// <summary>
        ///     Donchian Channels
        /// </summary>
        public static RibbonCommand Donchian = OverlayFactory("Donchian", typeof (DonchianChannels), "DONCHIAN");

        /// <summary>
        ///     Hull Moving Average
        /// </summary>
        public static RibbonCommand HullMovingAverage = OverlayFactory("HullMovingAverage", typeof (HullMovingAverage), "HMA");

        /// <summary>
        ///     Ichimoku clouds
        /// </summary>
        public static RibbonCommand IchimokuClouds = OverlayFactory("IchimokuClouds", typeof (IchimokuClouds), "ICH");

        /// <summary>
        ///     Keltner channels
        /// </summary>
        public static RibbonCommand KeltnerChannels = OverlayFactory("KeltnerChannels", typeof (KeltnerChannels), "KELTNER");

        /// <summary>
        ///     Price Level Overlay
        /// </summary>
        public static RibbonCommand Level = OverlayFactory("Level", typeof (Level), "LEVEL");

        /// <summary>
        ///     Linear Regression Intercept
        /// </summary>
        public static RibbonCommand LinearIntercept = OverlayFactory("LinearIntercept", typeof (LinearRegressionIntercept), "LI");

        /// <summary>
        ///     Linear Regression
        /// </summary>
        public static RibbonCommand LinearRegression = OverlayFactory("LinearRegression", typeof (LinearRegression), "LR");

        /// <summary>
        ///     Moving average
        /// </summary>
        public static RibbonCommand MovingAverage = OverlayFactory("MovingAverage", typeof (MovingAverage), "MAV");

        /// <summary>
        ///     Moving Average Envelopes
        /// </summary>
        public static RibbonCommand MovingAverageEnvelope = OverlayFactory("MovingAverageEnvelope", typeof (MovingAverageEnvelope), "ENV");

        /// <summary>
        ///     Moving Average Crossover
        /// </summary>
        public static RibbonCommand MovingAverageCrossOver =
            OverlayFactory("MovingAverageCrossOver", typeof (MovingAverageCrossOver), "MAVCO");

        /// <summary>
        ///     Moving Average using Heikin-Ashi
        /// </summary>
        public static RibbonCommand MovingAverageHeikinAshi =
            OverlayFactory("MovingAverageHeikinAshi", typeof (MovingAverageHeikinAshi), "MAVHA");

        /// <summary>
        ///     Parabolic stop and reversal
        /// </summary>
        public static RibbonCommand Parabolic = OverlayFactory("Parabolic", typeof (Parabolic), "PARAB");

        /// <summary>
        ///     Pivot Points
        /// </summary>
        public static RibbonCommand PivotPoints = OverlayFactory("PivotPoints", typeof (PivotPoints), "PIVOT");

        /// <summary>
        ///     Projection Bands
        /// </summary>
        public static RibbonCommand ProjectionBands = OverlayFactory("ProjectionBands", typeof (ProjectionBands), "PJB");

        /// <summary>
        ///     Rainbow Bands
        /// </summary>
        public static RibbonCommand RainbowBands = OverlayFactory("RainbowBands", typeof (RainbowBands), "RBB");

        /// <summary>
        ///     Super trend
        /// </summary>
        public static RibbonCommand SuperTrend = OverlayFactory("SuperTrend", typeof (SuperTrend), "SUPERTREND");

        /// <summary>
        ///     Time And Money / Gann 50 Degree Fan Channels
        /// </summary>
        public static RibbonCommand TamChannels = OverlayFactory("TamChannels", typeof (TimeAndMoneyChannels), "TAMCHAN");

        /// <summary>
        ///     Time And Money / Gann 50 Degree Fan Arms
        /// </summary>
        public static RibbonCommand TamArms = OverlayFactory("TamArms", typeof (TimeAndMoneyArms), "TARM");

        /// <summary>
        ///     Time Series Forecast
        /// </summary>
        public static RibbonCommand TimeSeriesForecast = OverlayFactory("TimeSeriesForecast", typeof (TimeSeriesForecast), "TSF");

        /// <summary>
        ///     Tirone Levels
        /// </summary>
        public static RibbonCommand TironeLevels = OverlayFactory("TironeLevels", typeof (TironeLevels), "TRL");

        /// <summary>
        ///     Triple Moving Average
        /// </summary>
        public static RibbonCommand TripleMovingAverage = OverlayFactory("TripleMovingAverage", typeof (TripleMovingAverage), "TMAV");

        /// <summary>
        ///     Volatility System
        /// </summary>
        public static RibbonCommand VolatilitySystem = OverlayFactory("VolatilitySystem", typeof (VolatilitySystem), "VLS");

        /// <summary>
        ///     Volume Profile
        /// </summary>
        public static RibbonCommand VolumeProfile = OverlayFactory("VolumeProfile", typeof (VolumeProfile), "VP");

        /// <summary>
        ///     Volume Profile Range
        /// </summary>
        public static RibbonCommand VolumeProfileRange = OverlayFactory("VolumeProfileRange", typeof (VolumeProfileRange), "VPR");

        /// <summary>
        ///     Weighted Close
        /// </summary>
        public static RibbonCommand WeightedClose = OverlayFactory("WeightedClose", typeof (WeightedClose), "WCI");

        /// <summary>
        ///     Xray Candles
        /// </summary>
        public static RibbonCommand XrayCandles = OverlayFactory("XrayCandles", typeof (XrayCandles), "XRAY");

        /// <summary>
        ///     Zig zag
        /// </summary>
        public static RibbonCommand ZigZag = OverlayFactory("ZigZag", typeof (ZigZag), "ZZ");

        /// <summary>
        ///     Macd Cross signal
        /// </summary>
        public static RibbonCommand MacdCross = SignalFactory("MacdCross", typeof (MacdCross), "SIMACD");

        /// <summary>
        ///     Macdd Cross signal
        /// </summary>
        public static RibbonCommand MacddCross = SignalFactory("MacddCross", typeof (MacddCross), "SIMACDD");

        /// <summary>
        ///     Moving Average Cross signal
        /// </summary>
        public static RibbonCommand MovingAverageCross = SignalFactory("MovingAverageCross", typeof (MovingAverageCross), "SIMAV");

        /// <summary>
        ///     Price Cross signal
        /// </summary>
        public static RibbonCommand PriceCross = SignalFactory("PriceCross", typeof (PriceCross), "SIPMA");

        /// <summary>
        ///     Money flow Index Signal
        /// </summary>
        public static RibbonCommand MoneyFlowIndexSignal = SignalFactory("MoneyFlowIndexSignal", typeof (MoneyFlowIndexSignal), "SIMFI");

        /// <summary>
        ///     Relative Volatility Index
        /// </summary>
        public static RibbonCommand RelativeVolatilityIndexSignal =
            SignalFactory("RelativeVolatilityIndexSignal", typeof (RelativeVolatilityIndexSignal), "SIRVI");

        /// <summary>
        ///     Williams Percent R Signal
        /// </summary>
        public static RibbonCommand WilliamsPercentRSignal = SignalFactory("WilliamsPercentRSignal", typeof (WilliamsPercentRSignal), "SIPCTR");

        /// <summary>
        ///     Ichimoku Clouds Signal
        /// </summary>
        public static RibbonCommand IchimokuCloudsSignal = SignalFactory("IchimokuCloudsSignal", typeof (IchimokuCloudsSignal), "SIICHI");

        /// <summary>
        ///     Relative Momentum Index
        /// </summary>
        public static RibbonCommand RmiSignal = SignalFactory("RmiSignal", typeof (RmiSignal), "SIRMI");

        /// <summary>
        ///     Gap Signal
        /// </summary>
        public static RibbonCommand GapSignal = SignalFactory("GapSignal", typeof (GapSignal), "SIGAP");

        /// <summary>
        ///     RSI And MA Cross Signal
        /// </summary>
        public static RibbonCommand RsiAndMavCrossSignal = SignalFactory("RsiAndMavSignal", typeof (RsiAndMavSignal), "SIRSIMA");

        /// <summary>
        ///     Fast Stochastic Signal
        /// </summary>
        public static RibbonCommand FastStochasticSignal = SignalFactory("FastStochasticSignal", typeof (FastStochasticSignal), "SIFSTO");

        /// <summary>
        ///     Direction Indicator DMI
        /// </summary>
        public static RibbonCommand DirectionalIndicatorSignal =
            SignalFactory("DirectionalIndicatorSignal", typeof (DirectionalIndicatorSignal), "SIDI");

        /// <summary>
        ///     Linear Regression  Signal
        /// </summary>
        public static RibbonCommand LinearRegressionSignalr = SignalFactory("LinearRegressionSignal", typeof (LinearRegressionSignal), "SILR");

        /// <summary>
        ///     Parabolic Signal
        /// </summary>
        public static RibbonCommand ParabolicSignal = SignalFactory("ParabolicSignal", typeof (ParabolicSignal), "SIPARAB");

        /// <summary>
        ///     RSI Signal
        /// </summary>
        public static RibbonCommand RsiOverlay = SignalFactory("RsiOverlay", typeof (RsiOverlay), "SIRSI");

        /// <summary>
        ///     Stochastic Cross Signal
        /// </summary>
        public static RibbonCommand StochasticCross = SignalFactory("StochasticCross", typeof (StochasticCross), "SISSTO");

        /// <summary>
        ///     Candlestick signal
        /// </summary>
        public static RibbonCommand CandlvelleMex = SignalFactory("CandlvelleMex", typeof (CandlvelleMex), "SICP");

        /// <summary>
        ///     Trade Node signal
        /// </summary>
        public static RibbonCommand MeldaTorNodvelleMex = SignalFactory("MeldaTorNodvelleMex", typeof (MeldaTorNodvelleMex), "SIIT");

        /// <summary>
        ///     Fisher Transform signal
        /// </summary>
        public static RibbonCommand FisherTransformSignal = SignalFactory("FisherTransformSignal", typeof (FisherTransformSignal), "SIFI");

        /// <summary>
        ///     Acceleration
        /// </summary>
        public static RibbonCommand Acceleration = IndicatorFactory("Acceleration", typeof (Acceleration), "ACCEL");

        /// <summary>
        ///     Buy Sell Volume
        /// </summary>
        public static RibbonCommand BuySellVolume = IndicatorFactory("BuySellVolume", typeof (BuySellVolume), "BSVOL");

        /// <summary>
        ///     Value
        /// </summary>
        public static RibbonCommand Value = IndicatorFactory("Value", typeof (Value), "VAL");

        /// <summary>
        ///     Accumulation Distribution Oscillator
        /// </summary>
        public static RibbonCommand AccumDistOscillator =
            IndicatorFactory("AccumDistOscillator", typeof (AccumulationDistributionOscillator), "ADO");

        /// <summary>
        ///     Accumulation Distribution
        /// </summary>
        public static RibbonCommand AccumulationDistribution =
            IndicatorFactory("AccumDistribution", typeof (AccumulationDistribution), "ACD");

        /// <summary>
        ///     Accumulation Swing Index
        /// </summary>
        public static RibbonCommand AccumulationSwingIndex = IndicatorFactory("AccumulationSwingIndex", typeof (AccumulationSwingIndex), "ASI");

        /// <summary>
        ///     Aroon
        /// </summary>
        public static RibbonCommand Aroon = IndicatorFactory("Aroon", typeof (Aroon), "AROON");

        /// <summary>
        ///     Aroon Oscillator
        /// </summary>
        public static RibbonCommand AroonOscillator = IndicatorFactory("AroonOscillator", typeof (AroonOscillator), "AROONOSC");

        /// <summary>
        ///     Average Balance Volume
        /// </summary>
        public static RibbonCommand AverageBalanceVolume = IndicatorFactory("AverageBalanceVolume", typeof (AverageBalanceVolume), "ABV");

        /// <summary>
        ///     Average Directional Index
        /// </summary>
        public static RibbonCommand AverageDirectionalIndex =
            IndicatorFactory("AverageDirectionalIndex", typeof (AverageDirectionalMovementIndex), "ADX");

        /// <summary>
        ///     Average Directional Movement Rating
        /// </summary>
        public static RibbonCommand AverageDirectionalMovementRating =
            IndicatorFactory("AverageDirectionalMovementRating", typeof (AverageDirectionalMovementRating), "ADM");

        /// <summary>
        ///     Average True Range
        /// </summary>
        public static RibbonCommand AverageTrueRange = IndicatorFactory("AverageTrueRange", typeof (AverageTrueRange), "ATR");

        /// <summary>
        ///     Balance Of Market Power
        /// </summary>
        public static RibbonCommand BalanceOfMarketPower = IndicatorFactory("BalanceOfMarketPower", typeof (BalanceOfMarketPower), "BMP");

        /// <summary>
        ///     Bear Power
        /// </summary>
        public static RibbonCommand BearPower = IndicatorFactory("BearPower", typeof (BearPower), "BEAR");

        /// <summary>
        ///     Bollinger Band Width
        /// </summary>
        public static RibbonCommand BollingerBandWidth = IndicatorFactory("BollingerBandWidth", typeof (BollingerBandWidth), "BBW");

        /// <summary>
        ///     Bull Power
        /// </summary>
        public static RibbonCommand BullPower = IndicatorFactory("BullPower", typeof (BullPower), "BULL");

        /// <summary>
        ///     Chaikin Money Flow
        /// </summary>
        public static RibbonCommand ChaikinMoneyFlow = IndicatorFactory("ChaikinMoneyFlow", typeof (ChaikinMoneyFlow), "CMF");

        /// <summary>
        ///     Chaikin Oscillator
        /// </summary>
        public static RibbonCommand ChaikinOscillator = IndicatorFactory("ChaikinOscillator", typeof (ChaikinOscillator), "CHO");

        /// <summary>
        ///     Chaikin Volatility
        /// </summary>
        public static RibbonCommand ChaikinVolatility = IndicatorFactory("ChaikinVolatility", typeof (ChaikinVolatility), "CHV");

        /// <summary>
        ///     Chande Momentum Oscillator
        /// </summary>
        public static RibbonCommand ChandeMomentumOscillator =
            IndicatorFactory("ChandeMomentumOscillator", typeof (ChandeMomentumOscillator), "CMO");

        /// <summary>
        ///     Commodity Channel Index
        /// </summary>
        public static RibbonCommand CommodityChannelIndex = IndicatorFactory("CommodityChannelIndex", typeof (CommodityChannelIndex), "CCI");

        /// <summary>
        ///     Commodity Channel Index Average
        /// </summary>
        public static RibbonCommand CommodityChannelIndexAverage =
            IndicatorFactory("CommodityChannelIndexAverage", typeof (CommodityChannelIndexAverage), "CCIAVG");

        /// <summary>
        ///     Commodity Selection Index
        /// </summary>
        public static RibbonCommand CommoditySelectionIndex = IndicatorFactory("CommoditySelectionIndex", typeof (CommoditySelectionIndex), "CSI");

        /// <summary>
        ///     Cumulative Volume
        /// </summary>
        public static RibbonCommand CumulativeVolume = IndicatorFactory("CumulativeVolume", typeof (CumulativeVolume), "CVL");

        /// <summary>
        ///     Cutler's RSI
        /// </summary>
        public static RibbonCommand CutlersRSI = IndicatorFactory("CutlersRSI", typeof (CutlersRsi), "CRSI");

        /// <summary>
        ///     Detrend Price Oscillator
        /// </summary>
        public static RibbonCommand DetrendPriceOscillator = IndicatorFactory("DetrendPriceOscillator", typeof (DetrendedPriceOscillator), "DPO");

        /// <summary>
        ///     Directional Indicator
        /// </summary>
        public static RibbonCommand DirectionalIndicator = IndicatorFactory("DirectionalIndicator", typeof (DirectionalMovementIndex), "DI");

        /// <summary>
        ///     Directional Oscillator
        /// </summary>
        public static RibbonCommand DirectionalOscillator = IndicatorFactory("DirectionalOscillator", typeof (DirectionalMovementOscillator), "DIO");

        /// <summary>
        ///     Dynamic Momentum Index
        /// </summary>
        public static RibbonCommand DynamicMomentumIndex = IndicatorFactory("DynamicMomentumIndex", typeof (DynamicMomentumIndex), "DM");

        /// <summary>
        ///     Ease Of Movement
        /// </summary>
        public static RibbonCommand EaseOfMovement = IndicatorFactory("EaseOfMovement", typeof (EaseOfMovement), "EOM");

        /// <summary>
        ///     Fisher Transform
        /// </summary>
        public static RibbonCommand FisherTransform = IndicatorFactory("FisherTransform", typeof (FisherTransform), "FISHER");

        /// <summary>
        ///     Forecast Oscillator
        /// </summary>
        public static RibbonCommand ForecastOscillator = IndicatorFactory("ForecastOscillator", typeof (ForecastOscillator), "FO");

        /// <summary>
        ///     Herrick Payoff Index
        /// </summary>
        public static RibbonCommand HerrickPayoffIndex = IndicatorFactory("HerrickPayoffIndex", typeof (HerrickPayoffIndex), "HPI");

        /// <summary>
        ///     High Low Oscillator
        /// </summary>
        public static RibbonCommand HiLoOscillator = IndicatorFactory("HiLoOscillator", typeof (HighLowOscillator), "HLO");

        /// <summary>
        ///     Historical Volatility
        /// </summary>
        public static RibbonCommand HistoricalVolatility = IndicatorFactory("HistoricalVolatility", typeof (HistoricalVolatility), "HVOL");

        /// <summary>
        ///     Intraday Momentum Index
        /// </summary>
        public static RibbonCommand IntradayMomentumIndex = IndicatorFactory("IntradayMomentumIndex", typeof (IntradayMomentumIndex), "IMI");

        /// <summary>
        ///     Klinger Volume Oscillator
        /// </summary>
        public static RibbonCommand KlingerVolumeOscillator = IndicatorFactory("KlingerVolumeOscillator", typeof (KlingerVolumeOscillator), "KVO");

        /// <summary>
        ///     Linear Slope
        /// </summary>
        public static RibbonCommand LinearSlope = IndicatorFactory("LinearSlope", typeof (LinearRegressionSlope), "LSLOPE");

        /// <summary>
        ///     Moving Average Convergence Divergence (MACD)
        /// </summary>
        public static RibbonCommand Macd = IndicatorFactory("Macd", typeof (Macd), "MACD");

        /// <summary>
        ///     Moving Average Convergence Divergence CRYPTO(MACD)
        /// </summary>
        public static RibbonCommand Macdc = IndicatorFactory("Macdc", typeof (Macdc), "MACDC");

        /// <summary>
        ///     Moving Average Convergence Divergence DICLINE(MACD)
        /// </summary>
        public static RibbonCommand Macdd = IndicatorFactory("Macdd", typeof (Macdd), "MACDD");


        /// <summary>
        ///     Macd Oscillator
        /// </summary>
        public static RibbonCommand MacdOscillator = IndicatorFactory("MacdOscillator", typeof (MacdOscillator), "MACDO");

        /// <summary>
        ///     Market Facilitation Index
        /// </summary>
        public static RibbonCommand MarketFacilitationIndex = IndicatorFactory("MarketFacilitationIndex", typeof (MarketFacilitationIndex), "MKTF");

        /// <summary>
        ///     Mass Index
        /// </summary>
        public static RibbonCommand MassIndex = IndicatorFactory("MassIndex", typeof (MassIndex), "MI");

        /// <summary>
        ///     Momentum
        /// </summary>
        public static RibbonCommand Momentum = IndicatorFactory("Momentum", typeof (Momentum), "MOM");

        /// <summary>
        ///     Money In/Out
        /// </summary>
        public static RibbonCommand MoneyInOut = IndicatorFactory("MoneyInOut", typeof (MoneyInOut), "MIO");

        /// <summary>
        ///     Money Flow Index
        /// </summary>
        public static RibbonCommand MoneyFlowIndex = IndicatorFactory("MoneyFlowIndex", typeof (MoneyFlowIndex), "MFI");

        /// <summary>
        ///     Moving Average Momentum
        /// </summary>
        public static RibbonCommand MovingAverageMomentum = IndicatorFactory("MovingAverageMomentum", typeof (MovingAverageMomentum), "MAVMOM");

        /// <summary>
        ///     Moving Average Oscillator
        /// </summary>
        public static RibbonCommand MovingAverageOscillator =
            IndicatorFactory("MovingAverageOscillator", typeof (MovingAverageOscillator), "MAO");

        /// <summary>
        ///     Negative Volume Index
        /// </summary>
        public static RibbonCommand NegativeVolumeIndex = IndicatorFactory("NegativeVolumeIndex", typeof (NegativeVolumeIndex), "NVI");

        /// <summary>
        ///     On Balance Volume
        /// </summary>
        public static RibbonCommand OnBalanceVolume = IndicatorFactory("OnBalanceVolume", typeof (OnBalanceVolume), "OBV");

        /// <summary>
        ///     Relative Strength Compare
        /// </summary>
        public static RibbonCommand RelativeStrengthCompare = IndicatorFactory("RelativeStrengthCompare", typeof (RelativeStrengthCompare), "RS");

        /// <summary>
        ///     Fundamental - P/E Ratio
        /// </summary>
        public static RibbonCommand FundamentalPE = IndicatorFactory("FundamentalPE", typeof (FundamentalPE), "PE");

        /// <summary>
        ///     Fundamental - Price to Book Ratio
        /// </summary>
        public static RibbonCommand FundamentalPBV = IndicatorFactory("FundamentalPBV", typeof (FundamentalPBV), "PBV");

        /// <summary>
        ///     Fundamental - Dividend Yield
        /// </summary>
        public static RibbonCommand FundamentalYLD = IndicatorFactory("FundamentalYLD", typeof (FundamentalYLD), "YLD");

        /// <summary>
        ///     Fundamental - Market Capitalization
        /// </summary>
        public static RibbonCommand FundamentalMCAP = IndicatorFactory("FundamentalMCAP", typeof (FundamentalMCAP), "MCAP");

        /// <summary>
        ///     Fundamental - NVDR Buy In
        /// </summary>
        public static RibbonCommand FundamentalNN = IndicatorFactory("FundamentalNN", typeof (FundamentalNN), "NN");

        /// <summary>
        ///     Fundamental - NVDR Buy In Value
        /// </summary>
        public static RibbonCommand FundamentalNNV = IndicatorFactory("FundamentalNNV", typeof (FundamentalNNV), "NNV");


        /// <summary>
        ///     Gainers-Losers
        /// </summary>
        public static RibbonCommand GainersLosers = IndicatorFactory("GainersLosers", typeof (GainersLosers), "GL");

        /// <summary>
        ///     Fund Flow - Foreign
        /// </summary>
        public static RibbonCommand FundFlowForeign = IndicatorFactory("FundFlowForeign", typeof (FundFlowForeign), "SETF");

        /// <summary>
        ///     Fund Flow - Institution
        /// </summary>
        public static RibbonCommand FundFlowInstitution = IndicatorFactory("FundFlowInstitution", typeof (FundFlowInstitution), "SETI");

        /// <summary>
        ///     Fund Flow - Firm
        /// </summary>
        public static RibbonCommand FundFlowProprietary = IndicatorFactory("FundFlowProprietary", typeof (FundFlowProprietary), "SETP");

        /// <summary>
        ///     Fund Flow - Individual
        /// </summary>
        public static RibbonCommand FundFlowIndividual = IndicatorFactory("FundFlowIndividual", typeof (FundFlowIndividual), "SETC");

        /// <summary>
        ///     Fund Flow - Foreign S50 (TFEX)
        /// </summary>
        public static RibbonCommand FundFlowForeignTFEX = IndicatorFactory("FundFlowForeignTFEX", typeof (FundFlowForeignTFEX), "S50F");

        /// <summary>
        ///     Fund Flow - Institution S50 (TFEX)
        /// </summary>
        public static RibbonCommand FundFlowInstitutionTFEX = IndicatorFactory("FundFlowInstitutionTFEX", typeof (FundFlowInstitutionTFEX), "S50I");

        /// <summary>
        ///     Fund Flow - Individual S50 (TFEX)
        /// </summary>
        public static RibbonCommand FundFlowIndividualTFEX = IndicatorFactory("FundFlowIndividualTFEX", typeof (FundFlowIndividualTFEX), "S50C");

        /// <summary>
        ///     Sum previous volume for N-period price
        /// </summary>
        public static RibbonCommand SumPreviousVolume = IndicatorFactory("SumPreviousVolume", typeof (SumPreviousVolume), "SUMPVOL");

        /// <summary>
        ///     Highest High and Lowest Low for N-period price
        /// </summary>
        public static RibbonCommand HighestLowest = IndicatorFactory("HighestLowest", typeof (HighestLowest), "HHLL");

        /// <summary>
        ///     Open Interest
        /// </summary>
        public static RibbonCommand OpenInterest = IndicatorFactory("ValueOpenInterest", typeof (OpenInterestStudy), "OPINT");

        /// <summary>
        ///     ADX and Directional Indicator
        /// </summary>
        public static RibbonCommand AdxAndDirectionalIndicator = IndicatorFactory("AdxAndDirectionalIndicator", typeof (AdxAndDirectionalIndicator), "ADXDI");

        /// <summary>
        ///     MACD and MACD Oscillator
        /// </summary>
        public static RibbonCommand MacdAndMacdOscillator = IndicatorFactory("MacdAndMacdOscillator", typeof (MacdAndMacdOscillator), "MACDNO");

        /// <summary>
        ///     Directional Movement Positive Index
        /// </summary>
        public static RibbonCommand DirectionalMovementPositiveIndex =
            IndicatorFactory("DirectionalMovementPositiveIndex", typeof (DirectionalMovementPositiveIndex), "DIP");

        /// <summary>
        ///     Directional Movement Negative Index
        /// </summary>
        public static RibbonCommand DirectionalMovementNagativeIndex =
            IndicatorFactory("DirectionalMovementNagativeIndex", typeof (DirectionalMovementNagativeIndex), "DIN");

        /// <summary>
        ///     Advanced Decline Line
        /// </summary>
        public static RibbonCommand AdvancedDeclinedLine = IndicatorFactory("AdvancedDeclinedLine", typeof (AdvancedDeclinedLine), "ADL");

        /// <summary>
        ///     Directional Movement Index
        /// </summary>
        public static RibbonCommand DX = IndicatorFactory("DX", typeof (DX), "DX");

        /// <summary>
        ///     Percent %B
        /// </summary>
        public static RibbonCommand PercentB = IndicatorFactory("PercentB", typeof (BollingerPercentB), "PCTB");

        /// <summary>
        ///     Williams Percent Range %R
        /// </summary>
        public static RibbonCommand PercentR = IndicatorFactory("PercentR", typeof (WilliamsPercentRange), "PCTR");

        /// <summary>
        ///     Polarized Fractal Efficiency
        /// </summary>
        public static RibbonCommand PolarizedFractalEfficiency = IndicatorFactory("PolarizedFractalEfficiency", typeof (PolarizedFractalEfficiency), "PFE");

        /// <summary>
        ///     Positive Volume Index
        /// </summary>
        public static RibbonCommand PositiveVolumeIndex = IndicatorFactory("PositiveVolumeIndex", typeof (PositiveVolumeIndex), "PVI");

        /// <summary>
        ///     Price Rate Of Change
        /// </summary>
        public static RibbonCommand PriceRateOfChange = IndicatorFactory("PriceRateOfChange", typeof (PriceRateOfChange), "PRC");

        /// <summary>
        ///     Price Volume Trend
        /// </summary>
        public static RibbonCommand PriceVolumeTrendIndex = IndicatorFactory("PriceVolumeTrendIndex", typeof (PriceVolumeTrendIndex), "PVT");

        /// <summary>
        ///     Projection Oscillator
        /// </summary>
        public static RibbonCommand ProjectionOscillator = IndicatorFactory("ProjectionOscillator", typeof (ProjectionOscillator), "PRO");

        /// <summary>
        ///     QStick
        /// </summary>
        public static RibbonCommand QStick = IndicatorFactory("QStick", typeof (QStick), "QSTICK");

        /// <summary>
        ///     Rainbow Oscillator
        /// </summary>
        public static RibbonCommand RainbowOscillator = IndicatorFactory("RainbowOscillator", typeof (RainbowOscillator), "RBO");

        /// <summary>
        ///     Random Walk Index
        /// </summary>
        public static RibbonCommand RandomWalkIndex = IndicatorFactory("RandomWalkIndex", typeof (RandomWalkIndex), "RWI");

        /// <summary>
        ///     Range Indicator
        /// </summary>
        public static RibbonCommand RangeIndicator = IndicatorFactory("RangeIndicator", typeof (RangeIndicator), "RI");

        /// <summary>
        ///     Relative Momentum Index
        /// </summary>
        public static RibbonCommand RelativeMomentumIndex = IndicatorFactory("RelativeMomentumIndex", typeof (RelativeMomentumIndex), "RMI");

        /// <summary>
        ///     Relative Strength Index
        /// </summary>
        public static RibbonCommand RelativeStrengthIndex = IndicatorFactory("RelativeStrengthIndex", typeof (RelativeStrengthIndex), "RSI");

        /// <summary>
        ///     Relative Volatility Index
        /// </summary>
        public static RibbonCommand RelativeVolatilityIndex =
            IndicatorFactory("RelativeVolatilityIndex", typeof (RelativeVolatilityIndex), "RVI");

        /// <summary>
        ///     Relative Volume
        /// </summary>
        public static RibbonCommand RelativeVolume = IndicatorFactory("RelativeVolume", typeof (RelativeVolume), "RVOL");

        /// <summary>
        ///     R-Squared
        /// </summary>
        public static RibbonCommand RSquared = IndicatorFactory("RSquared", typeof (RSquared), "RSQ");

        /// <summary>
        ///     Spread
        /// </summary>
        public static RibbonCommand Spread = IndicatorFactory("Spread", typeof (Spread), "SPRD");

        /// <summary>
        ///     Standard Error
        /// </summary>
        public static RibbonCommand StandardError = IndicatorFactory("StandardError", typeof (StandardError), "STDERR");

        /// <summary>
        ///     Fast Stochastic
        /// </summary>
        public static RibbonCommand FastStochastic = IndicatorFactory("FastStochastic", typeof (FastStochastic), "FSTOCH");

        /// <summary>
        ///     Modified Stochastic
        /// </summary>
        public static RibbonCommand ModifiedStochastic = IndicatorFactory("ModifiedStochastic", typeof (ModifiedStochastic), "MSTOCH");

        /// <summary>
        ///     Stochastic Momentum Index
        /// </summary>
        public static RibbonCommand StochasticMomentumIndex = IndicatorFactory("StochasticMomentumIndex", typeof (StochasticMomentumIndex), "SMI");

        /// <summary>
        ///     Stochastic Rsi
        /// </summary>
        public static RibbonCommand StochasticRsi = IndicatorFactory("StochasticRsi", typeof (StochasticRsi), "SRSI");

        /// <summary>
        ///     Slow Stochastic
        /// </summary>
        public static RibbonCommand SlowStochastic = IndicatorFactory("SlowStochastic", typeof (SlowStochastic), "SSTOCH");

        /// <summary>
        ///     Swing Index
        /// </summary>
        public static RibbonCommand SwingIndex = IndicatorFactory("SwingIndex", typeof (SwingIndex), "SWI");

        /// <summary>
        ///     Time And Money Sigo [Gann] M
        /// </summary>
        public static RibbonCommand TamSigoM = IndicatorFactory("TamSigoM", typeof (TimeAndMoneyVolatility), "TSM");

        /// <summary>
        ///     Trade Volume Index
        /// </summary>
        public static RibbonCommand TradeVolumeIndex = IndicatorFactory("TradeVolumeIndex", typeof (TradeVolumeIndex), "TVI");

        /// <summary>
        ///     Ulcer Index
        /// </summary>
        public static RibbonCommand UlcerIndex = IndicatorFactory("UlcerIndex", typeof (UlcerIndex), "UI");

        /// <summary>
        ///     Ultimate Oscillator
        /// </summary>
        public static RibbonCommand UltimateOscillator = IndicatorFactory("UltimateOscillator", typeof (UltimateOscillator), "UO");

        /// <summary>
        ///     Variable Accumulation
        /// </summary>
        public static RibbonCommand VariableAccumDist =
            IndicatorFactory("VariableAccumDist", typeof (VariableAccumulationDistribution), "VAD");

        /// <summary>
        ///     Vertical Horizontal Filter
        /// </summary>
        public static RibbonCommand VerticalHorizontalFilter =
            IndicatorFactory("VerticalHorizontalFilter", typeof (VerticalHorizontalFilter), "VHF");

        /// <summary>
        ///     Volume
        /// </summary>
        public static RibbonCommand Volume = IndicatorFactory("Volume", typeof (VolumeStudy), "VOLUME");

        /// <summary>
        ///     Volume Accumulation Oscillator
        /// </summary>
        public static RibbonCommand VolumeAccumOsc = IndicatorFactory("VolumeAccumOsc", typeof (VolumeAccumulationOscillator), "VAO");

        /// <summary>
        ///     Volume By Moving Average
        /// </summary>
        public static RibbonCommand VolumeAndMovingAverage = IndicatorFactory("VolumeAndMovingAverage", typeof (VolumeAndMovingAverage), "VOLMAV");

        /// <summary>
        ///     Volume Oscillator
        /// </summary>
        public static RibbonCommand VolumeOscillator = IndicatorFactory("VolumeOscillator", typeof (VolumeOscillator), "VO");

        /// <summary>
        ///     Volume Rate Of Change
        /// </summary>
        public static RibbonCommand VolumeRateOfChange = IndicatorFactory("VolumeRateOfChange", typeof (VolumeRateOfChange), "VROC");

        /// <summary>
        ///     Volume Weighted Moving Average (VWMA)
        /// </summary>
        public static RibbonCommand VolumeWeightedMovingAverage =
            IndicatorFactory("VolumeWeightedMovingAverage", typeof (VolumeWeightedMovingAverage), "VWMA");

        #endregion Static Fields

        #region Static Constructors

        /// <summary>
        /// This runs after all field initializers, so every command below already has its
        /// LabelTitle. A duplicate title, or a null one, in either list throws and makes the whole
        /// class unusable.
        /// </summary>
        static StudyCommands()
        {
            // Initialize the primitive commands for dropdown list, e.g price studies
            primitives.Add(BarChart.LabelTitle, BarChart);
            primitives.Add(Candlesticks.LabelTitle, Candlesticks);
            primitives.Add(HeikinAshi.LabelTitle, HeikinAshi);
            primitives.Add(LineChart.LabelTitle, LineChart);
            primitives.Add(PointAndFigure.LabelTitle, PointAndFigure);
            primitives.Add(TicChart.LabelTitle, TicChart);

            // Initialize the popular commands for dropdown list
            popularIndicators.Add(Acceleration.LabelTitle, Acceleration);
            popularIndicators.Add(AccumDistOscillator.LabelTitle, AccumDistOscillator);
            popularIndicators.Add(AverageBalanceVolume.LabelTitle, AverageBalanceVolume);
            popularIndicators.Add(AverageTrueRange.LabelTitle, AverageTrueRange);
            popularIndicators.Add(DirectionalOscillator.LabelTitle, DirectionalOscillator);
            popularIndicators.Add(HistoricalVolatility.LabelTitle, HistoricalVolatility);
            popularIndicators.Add(Volume.LabelTitle, Volume);
            popularIndicators.Add(OnBalanceVolume.LabelTitle, OnBalanceVolume);
            popularIndicators.Add(OpenInterest.LabelTitle, OpenInterest);
            popularIndicators.Add(MovingAverageMomentum.LabelTitle, MovingAverageMomentum);
            popularIndicators.Add(MovingAverageOscillator.LabelTitle, MovingAverageOscillator);
            popularIndicators.Add(RelativeStrengthIndex.LabelTitle, RelativeStrengthIndex);
            popularIndicators.Add(Macd.LabelTitle, Macd);
            popularIndicators.Add(MacdOscillator.LabelTitle, MacdOscillator);
            popularIndicators.Add(FastStochastic.LabelTitle, FastStochastic);
            popularIndicators.Add(ModifiedStochastic.LabelTitle, ModifiedStochastic);
            popularIndicators.Add(SlowStochastic.LabelTitle, SlowStochastic);
            popularIndicators.Add(VariableAccumDist.LabelTitle, VariableAccumDist);
            popularIndicators.Add(VolumeAccumOsc.LabelTitle, VolumeAccumOsc);
            popularIndicators.Add(PercentR.LabelTitle, PercentR);
        }

        #endregion Static Constructors

        #region Public Properties

        /// <summary>
        ///     Return a list of all commands
        /// </summary>
        public static ICollection<RibbonCommand> AllCommands
        {
            get { return commands; }
        }

        /// <summary>
        ///     Returns a list of primitive commands, i.e. price studies
        /// </summary>
        public static IList<RibbonCommand> PrimitiveCommands
        {
            get { return primitives.Values; }
        }

        /// <summary>
        ///     Returns a list of overlay commands
        /// </summary>
        public static IList<RibbonCommand> OverlayCommands
        {
            get { return overlays.Values; }
        }

        /// <summary>
        ///     Returns a list of signal commands
        /// </summary>
        public static IList<RibbonCommand> SignalCommands
        {
            get { return signals.Values; }
        }

        /// <summary>
        ///     Return a list of indicator commands
        /// </summary>
        public static IList<RibbonCommand> IndicatorCommands
        {
            get { return indicators.Values; }
        }

        /// <summary>
        /// This is the live collection, so binding to it sees changes made by AddRecentCommand.
        /// </summary>
        public static ObservableCollection<RoutedCommand> RecentCommands
        {
            get { return recents; }
        }

        /// <summary>
        ///     Returns a list of popular indicator commands
        /// </summary>
        public static IList<RibbonCommand> PopularIndicatorCommands
        {
            get { return popularIndicators.Values; }
        }

        /// <summary>
        ///     Lookup a study command by id.
        /// </summary>
        /// <seealso cref="CreateStudy" />
        public static IDictionary<string, RoutedCommand> Commands
        {
            get { return lookupByID; }
        }

        /// <summary>
        ///     Lookup a study command by Study Type.
        /// </summary>
        public static IDictionary<Type, RibbonCommand> CommandsByType
        {
            get { return lookupByType; }
        }

        #endregion Public Properties

        #region Public Members

        /// <summary>
        /// A command already in the list is not added again and does not move. When an eleventh
        /// command is added, the oldest one at index 0 is dropped.
        /// </summary>
        public static void AddRecentCommand(RoutedCommand command)
        {
            if (!recents.Contains(command))
            {
                recents.Add(command);

                // This keeps the list at ten entries. With ten present, adding one gives eleven,
                // and the first is removed.
                if (recents.Count > 10)
                {
                    recents.RemoveAt(0);
                }
            }
        }

        /// <summary>
        ///     A convenience method that creates a new study from the defaults
        ///     registered for the command with the specified id.
        /// </summary>
        public static Study CreateStudy(string id)
        {
            // A null id throws from TryGetValue rather than returning null.
            RoutedCommand command;
            if (lookupByID.TryGetValue(id, out command))
            {
                // The result is null when the registered default for the owner type is not a
                // Study.
                return Defaults.Instance.GetDefault(command.OwnerType) as Study;
            }

            // An unknown id gives null, not an exception.
            return null;
        }

        /// <summary>
        ///     Return the study id from the specified type
        /// </summary>
        public static string GetID(Type type)
        {
            // A null type throws from TryGetValue.
            RibbonCommand command;
            if (lookupByType.TryGetValue(type, out command))
            {
                // This returns the text code used as the key in Commands, so GetID and CreateStudy
                // round-trip a study type.
                return command.ID;
            }

            // A type with no registered command gives null.
            return null;
        }

        #endregion Public Members

        #region Private Members

        static string AssemblyName
        {
            get
            {
                // This is computed once and cached. It has no locking, so concurrent first calls
                // may each compute the same value.
                if (_assemblyName == null)
                {
                    var name = new AssemblyName(Assembly.GetExecutingAssembly().FullName);
                    _assemblyName = name.Name;
                }

                return _assemblyName;
            }
        }

        static private string _assemblyName = null;

        private const string ImagePath = "/Images/";

        private static System.Resources.ResourceManager resourceMan;

        private static System.Resources.ResourceManager ResourceMan
        {
            get
            {
                // The manager is created on first use. This works during field initialization
                // because this field has no initializer that could run later and reset it.
                if ((resourceMan == null))
                {
                    System.Resources.ResourceManager temp = new System.Resources.ResourceManager("SelreVel.Studies.StudyCommands", typeof(StudyCommands).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        /// The command name doubles as its text code in this overload.
        /// </summary>
        static private RibbonCommand CommandFactory(string name, Type ownerType)
        {
            return CommandFactory(name, ownerType, name);
        }

        /// <summary>
        /// A missing resource gives null from ResourceManager, while a lookup failure gives an
        /// empty string. Callers distinguish these cases differently.
        /// </summary>
        static string GetString(string name)
        {
            try
            {
                if (ResourceMan != null)
                {
                    return ResourceMan.GetString(name);
                }
            }
            catch(Exception)
            {
                 
            }

            return "";
        }

        /// <summary>
        /// Creates and registers a command, taking its labels and images from the resources
        /// </summary>
        /// <param name="name"></param>
        /// <param name="ownerType"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        static private RibbonCommand CommandFactory(string name, Type ownerType, string key)
        {
            // The text code is registered with the parser before resources are read. A failure
            // later in this method therefore leaves the code registered but the command absent
            // from the lookups.
            RibbonCommand command = new RibbonCommand(name, ownerType, key);
            
            // Register this command for process command line 
            // text commands to instantiate new studies
            CommandParser.AddCommand(key, command);

            // With no image resource, this falls back to a relative URI built from the name, for
            // example "Renko.png" for Renko.
            string uriString = GetString(name + "_SmallImage");
            if (string.IsNullOrEmpty(uriString))
            {
                uriString = name + ".png";
            }

            command.SmallImageSource = new BitmapImage(new Uri(uriString, UriKind.RelativeOrAbsolute));            
            // This is null when the resource is missing. The category factories then skip the
            // command and log an error.
            command.LabelTitle = GetString(name);
            command.LabelDescription = GetString(name + "_Description");
            command.ToolTipTitle = GetString(name + "_ToolTipTitle");
            command.ToolTipDescription = GetString(name + "_ToolTipDescription");
            command.ToolTipFooterTitle = GetString(name + "_ToolTipFooterTitle");
            command.ToolTipFooterDescription = GetString(name + "_ToolTipFooterDescription");
            command.HelpContext = GetString(name + "_HelpContext");
            string menuLabel = null;
            try
            {
                // The menu label is looked up by the study type's name rather than the command
                // name, so two commands sharing a type would share a label.
                menuLabel = Properties.Resources.ResourceManager.GetString( ownerType.Name );
            }
            catch {}
            // If there is no localized menu label, the raw type name is shown.
            if (menuLabel == null)
            {
                menuLabel = ownerType.Name;
            }
            command.MenuLabel = menuLabel;

            // An empty string passes this check and is turned into a URI.
            uriString = GetString(name + "_ToolTipImage");
            if (uriString != null)
            {
                command.ToolTipImageSource = new BitmapImage(new Uri(uriString, UriKind.RelativeOrAbsolute));
            }

            uriString = GetString(name + "_ToolTipFooterImage");
            if (uriString != null)
            {
                command.ToolTipFooterImageSource = new BitmapImage(new Uri(uriString, UriKind.RelativeOrAbsolute));
            }

            // These three registrations must stay together. Dictionary.Add throws on a duplicate
            // key or type, which aborts type initialization.
            commands.Add(command);
            // Text codes must be unique across all categories, because they share this one
            // dictionary.
            lookupByID.Add(key, command);
            lookupByType.Add(ownerType, command);

            return command;

        }

        private static BitmapImage LoadImage(Uri uriSource)
        {
            BitmapImage image = new BitmapImage();

            // This returns null for a URI that does not resolve to an application resource, and
            // the image is then left without a source.
            System.Windows.Resources.StreamResourceInfo res = System.Windows.Application.GetResourceStream(uriSource);
            if (res != null)
            {
                // The stream is assigned without BeginInit/EndInit, so any decoding depends on how
                // the caller initializes the image.
                image.StreamSource = res.Stream;
            }

            return image;
        }

        /// <summary>
        /// This is a command that is also listed under indicators when it has a label. An
        /// unlabelled command is still registered for lookup but missing from the menu.
        /// </summary>
        static private RibbonCommand IndicatorFactory(string name, Type ownerType, string key)
        {
            RibbonCommand command = CommandFactory(name, ownerType, key);
            // SortedList throws on a null key, so unlabelled commands must be kept out of the
            // list.
            if (command.LabelTitle != null)
            {
                indicators.Add(command.LabelTitle, command);
            }
            else
            {
                log.Error("Missing label for " + name);
            }

            return command;
        }

        /// <summary>
        /// This is the same as IndicatorFactory, but it lists the command under overlays.
        /// </summary>
        static private RibbonCommand OverlayFactory(string name, Type ownerType, string key)
        {
            RibbonCommand command = CommandFactory(name, ownerType, key);

            if (command.LabelTitle != null)
            {
                overlays.Add(command.LabelTitle, command);
            }
            else
            {
                log.Error("Missing label for " + name);
            }

            return command;
        }

        /// <summary>
        /// This is the same as IndicatorFactory, but it lists the command under signals.
        /// </summary>
        static private RibbonCommand SignalFactory(string name, Type ownerType, string key)
        {
            RibbonCommand command = CommandFactory(name, ownerType, key);

            if (command.LabelTitle != null)
            {
                signals.Add(command.LabelTitle, command);
            }
            else
            {
                log.Error("Missing label for " + name);
            }

            return command;
        }

        #endregion Private Members
    }
}
