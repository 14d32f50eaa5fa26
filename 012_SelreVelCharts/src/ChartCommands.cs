/*
 * Creates the chart ribbon commands as static fields and registers each one under a string key,
 * both with CommandParser and in a dictionary that Commands exposes. Every field initialiser calls
 * CommandFactory, which builds a RibbonCommand owned by ChartCommands, passes it to
 * CommandParser.AddCommand and then adds it to lookupByID; this runs once, in text order, when the
 * type is initialised. The key is the command name unless a second argument supplies a different
 * one, so code that looks up commands by key must use that key, not the field name. AssemblyName
 * and ResourceManager are separate helpers, each built on first read and cached.
 */
namespace SelreVel.Charts {
	using System;
	using System.Collections.Generic;
	using System.Resources;
	using System.Windows.Input;

	using SelreVel.Ribbon;
	using SelreVel.Windows.Input;

	/// <summary>
	/// Reading Commands touches the static field lookupByID, so the type initialiser has run and
	/// filled the table before the getter returns it.
	/// </summary>
	public class ChartCommands
	{
		/// <summary>
		/// Cache for AssemblyName; null until first read.
		/// </summary>
		private static string _assemblyName;

		private const string ImagePath = "/Images/";

		private static ResourceManager resourceMan;

		/// <summary>
		/// Returns the same Dictionary instance that CommandFactory fills, not a copy; keys use the
		/// default string comparer, so lookups are case-sensitive.
		/// </summary>
		public static IDictionary<string, RoutedCommand> Commands
		{
			get
			{
				return lookupByID;
			}
		}

		private static string AssemblyName
		{
			get
			{
				// Computed on first read and reused after that; nothing resets the cache.
				if (_assemblyName == null)
				{
					// Parses the full display name of the assembly containing this code and keeps
					// only its simple name, dropping the version, culture and key parts.
					var n = new System.Reflection.AssemblyName(System.Reflection.Assembly.GetExecutingAssembly().FullName);
					_assemblyName = n.Name;
				}
				return _assemblyName;
			}
		}

		private static ResourceManager ResourceManager
		{
			get
			{
				if (resourceMan == null)
				{
					// Built on first use for the base name SelreVel.Charts.ChartCommands in the
					// assembly that defines this type; a missing resource set is only reported
					// when a resource is requested, not here.
					resourceMan = new ResourceManager("SelreVel.Charts.ChartCommands", typeof(ChartCommands).Assembly);
				}
				return resourceMan;
			}
		}

		/// <summary>
		/// Static initialisers run in text order, before lookupByID's declaration further down, so
		/// CommandFactory creates the table on first use.
		/// </summary>
		public static RibbonCommand AddLayer = CommandFactory("AddLayer");
		/// <summary>
		/// The second argument is the lookup key: this command is named RemoveLayer but stored and
		/// parsed under DELLAYER.
		/// </summary>
		public static RibbonCommand RemoveLayer = CommandFactory("RemoveLayer", "DELLAYER");
		public static RibbonCommand TransparentLayers = CommandFactory("TransparentLayers", "TRANSP");
		public static RibbonCommand SyncLayers = CommandFactory("SyncLayers");
		public static RibbonCommand SyncBarPitch = CommandFactory("SyncBarPitch", "LOCKBP");
		public static RibbonCommand SyncBarWidth = CommandFactory("SyncBarWidth", "LOCKTF");
		public static RibbonCommand SyncTimeScale = CommandFactory("SyncTimeScale", "LOCKDATES");
		public static RibbonCommand SyncPriceScale = CommandFactory("SyncPriceScale", "LOCKPRICE");
		public static RibbonCommand SyncStudies = CommandFactory("SyncStudies", "LOCKSTUDY");
		public static RibbonCommand SyncSymbols = CommandFactory("SyncSymbols");
		public static RibbonCommand Seasonal = CommandFactory("Seasonal");
		public static RibbonCommand AddPanel = CommandFactory("AddPanel", "SPLIT");
		public static RibbonCommand RemovePanel = CommandFactory("RemovePanel", "DELSPLIT");
		public static RibbonCommand MoveUp = CommandFactory("MoveUp");
		public static RibbonCommand MoveDown = CommandFactory("MoveDown");
		public static RibbonCommand ChartType = CommandFactory("ChartType");
		public static RibbonCommand AddStudy = CommandFactory("AddStudy");
		public static RibbonCommand AddIndicator = CommandFactory("AddIndicator");
		/// <summary>
		/// Field name and command name differ here; with one argument the key is the full string
		/// AddIndicatorPanelThai, not AddIndicatorPanel.
		/// </summary>
		public static RibbonCommand AddIndicatorPanel = CommandFactory("AddIndicatorPanelThai");
		public static RibbonCommand AddOverlay = CommandFactory("AddOverlay");
		/// <summary>
		/// Likewise keyed AddExpertAdvisor, not AddSignal.
		/// </summary>
		public static RibbonCommand AddSignal = CommandFactory("AddExpertAdvisor");
		public static RibbonCommand RemoveStudy = CommandFactory("RemoveStudy", "DELSTUDY");
		public static RibbonCommand RemoveStudies = CommandFactory("RemoveStudies", "DELSTUDIES");
		public static RibbonCommand RemoveIndicators = CommandFactory("RemoveIndicators");
		public static RibbonCommand RemoveOverlays = CommandFactory("RemoveOverlays");
		public static RibbonCommand ReplaceStudy = CommandFactory("ReplaceStudy");
		public static RibbonCommand EditStudy = CommandFactory("EditStudy", "PARAM");
		public static RibbonCommand BarWidth = CommandFactory("BarWidth");
		/// <summary>
		/// These keys are bare digit strings, e.g. OneMinute is found under 1.
		/// </summary>
		public static RibbonCommand ZeroMinute = CommandFactory("ZeroMinute", "0");
		public static RibbonCommand OneMinute = CommandFactory("OneMinute", "1");
		public static RibbonCommand FiveMinute = CommandFactory("FiveMinute", "5");
		public static RibbonCommand TenMinute = CommandFactory("TenMinute", "10");
		public static RibbonCommand FifteenMinute = CommandFactory("FifteenMinute", "15");
		public static RibbonCommand TwentyMinute = CommandFactory("TwentyMinute", "20");
		public static RibbonCommand ThirtyMinute = CommandFactory("ThirtyMinute", "30");
		public static RibbonCommand SixtyMinute = CommandFactory("SixtyMinute", "60");
		public static RibbonCommand Day = CommandFactory("Day");
		public static RibbonCommand Week = CommandFactory("Week");
		public static RibbonCommand Month = CommandFactory("Month");
		public static RibbonCommand Quarter = CommandFactory("Quarter");
		public static RibbonCommand Year = CommandFactory("Year");
		public static RibbonCommand Linear = CommandFactory("Linear");
		public static RibbonCommand Log = CommandFactory("Log");
		public static RibbonCommand Percent = CommandFactory("Percent");
		public static RibbonCommand ExpandPrice = CommandFactory("ExpandPrice", "EXPAND");
		public static RibbonCommand CompressPrice = CommandFactory("CompressPrice", "COMPRESS");
		public static RibbonCommand ShiftUp = CommandFactory("ShiftUp", "PGUP");
		public static RibbonCommand ShiftDown = CommandFactory("ShiftDown", "PGDN");
		public static RibbonCommand PixelUp = CommandFactory("PixelUp", "PIXUP");
		public static RibbonCommand PixelDown = CommandFactory("PixelDown", "PIXDN");
		public static RibbonCommand AutoScalePrice = CommandFactory("AutoScalePrice");
		public static RibbonCommand Macro = CommandFactory("Macro");
		public static RibbonCommand Micro = CommandFactory("Micro");
		/// <summary>
		/// ZOOM here and Zoom further down are different keys only because the default string
		/// comparer is case-sensitive; with a case-insensitive comparer the second Add would throw
		/// during type initialisation.
		/// </summary>
		public static RibbonCommand ExpandTime = CommandFactory("ExpandTime", "ZOOM");
		public static RibbonCommand CompressTime = CommandFactory("CompressTime", "UNZOOM");
		public static RibbonCommand ShiftLeft = CommandFactory("ShiftLeft", "LEFT");
		public static RibbonCommand ShiftRight = CommandFactory("ShiftRight", "RIGHT");
		public static RibbonCommand ShiftLeft1 = CommandFactory("ShiftLeft1", "LEFT1");
		public static RibbonCommand ShiftRight1 = CommandFactory("ShiftRight1", "RIGHT1");
		public static RibbonCommand AutoScaleTime = CommandFactory("AutoScaleTime");
		public static RibbonCommand DefaultScale = CommandFactory("DefaultScale");
		public static RibbonCommand Zoom = CommandFactory("Zoom");
		public static RibbonCommand Pan = CommandFactory("Pan");
		public static RibbonCommand SetCursor = CommandFactory("SetCursor");
		public static RibbonCommand HideCursor = CommandFactory("HideCursor", "END");
		public static RibbonCommand CursorLeft = CommandFactory("CursorLeft", "CLEFT");
		public static RibbonCommand CursorRight = CommandFactory("CursorRight", "CRIGHT");
		public static RibbonCommand CursorLeft10 = CommandFactory("CursorLeft10", "CLEFT10");
		public static RibbonCommand CursorRight10 = CommandFactory("CursorRight10", "CRIGHT10");
		public static RibbonCommand AllData = CommandFactory("AllData");
		public static RibbonCommand AllTimes = CommandFactory("AllTimes");
		public static RibbonCommand GapFill = CommandFactory("GapFill");
		public static RibbonCommand Night = CommandFactory("Night");
		public static RibbonCommand NoGaps = CommandFactory("NoGaps");
		public static RibbonCommand Refresh = CommandFactory("Refresh");
		public static RibbonCommand Order = CommandFactory("Order");
		public static RibbonCommand Properties = CommandFactory("Properties");
		public static RibbonCommand GridLines = CommandFactory("GridLines");
		public static RibbonCommand PriceSnap = CommandFactory("PriceSnap", "TOGSNAP");

		/// <summary>
		/// Uses the name as the key, e.g. CommandFactory("Day") registers under Day.
		/// </summary>
		private static RibbonCommand CommandFactory(string name)
		{
			return CommandFactory(name, name);
		}

		/// <summary>
		/// Supplies ChartCommands as the owner type for every command created through these
		/// overloads.
		/// </summary>
		private static RibbonCommand CommandFactory(string name, string key)
		{
			return CommandFactory(name, typeof(ChartCommands), key);
		}

		private static RibbonCommand CommandFactory(string name, Type ownerType, string key)
		{
			var c = new RibbonCommand(name, ownerType);

			// Registers with CommandParser before the local table, so if AddCommand throws, the
			// command never reaches lookupByID.
			CommandParser.AddCommand(key, c);

			if (lookupByID == null)
				lookupByID = new Dictionary<string, RoutedCommand>();
			// Dictionary.Add throws ArgumentException on a duplicate key; here that happens inside
			// the type initialiser, so it surfaces as a TypeInitializationException and the whole
			// class becomes unusable.
			lookupByID.Add(key, c);

			return c;
		}

		/// <summary>
		/// Created by CommandFactory on first use; it carries no initialiser here, since one would
		/// replace the filled table with an empty one after the command fields run.
		/// </summary>
		private static Dictionary<string, RoutedCommand> lookupByID;
	}
}
