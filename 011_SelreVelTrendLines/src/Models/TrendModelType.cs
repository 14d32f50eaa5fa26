/*
 * Keeps a two-way registry between integer model IDs and the drawing types they stand for. Each
 * public static instance is built by Factory during type initialization, and Factory fills both
 * dictionaries, so GetID and GetType can map either way afterwards.
 */
using System;
using System.Collections.Generic;

namespace SelreVel.TrendLines.Models
{
	public class TrendModelType
	{
		/// <summary>
		/// Both maps must be declared above the registered instances, because static initializers
		/// run in text order and Factory would otherwise add to null dictionaries.
		/// </summary>
		static Dictionary<int, Type> idToType = new Dictionary<int, Type>();
		static Dictionary<Type, int> typeToID = new Dictionary<Type, int>();

		private TrendModelType (int id, Type type)
		{
			this.ID = id;
			this.Type = type;
		}

		public int ID { get; private set; }
		public Type Type { get; private set; }

		/// <summary>
		/// Dictionary.Add throws on a repeated ID or type, so a duplicate registration fails the
		/// whole type initializer.
		/// </summary>
		private static TrendModelType Factory (int id, Type type)
		{
			var result = new TrendModelType (id, type);
			idToType.Add (id,type);
			typeToID.Add (type, id);
			
			return result;
		}

		/// <summary>
		/// Returns -1 when the type was never registered.
		/// </summary>
		public static int GetID(Type type)
		{
			int result = -1;
			if (typeToID.TryGetValue(type, out result)) {
				return result;
			}
			return -1;
		}

		/// <summary>
		/// Returns null for unregistered IDs, including FIBONACCI (4), which no instance registers.
		/// </summary>
		public static Type GetType(int id)
		{
			Type result;
			if (idToType.TryGetValue(id, out result)) {
				return result;
			}
			return null;
		}

        #region  Scale constants

		/// <summary>
		/// These are static fields, not const, so they must stay above the instances below; if they
		/// were moved after them, Factory would read them as 0.
		/// </summary>
		public static int PLAIN = 0;
		public static int SPEEDLINES = 1;
		public static int PITCHFORK = 2;

		public static int CHANNEL = 3;
		public static int FIBONACCI = 4;
		public static int FIB_PROJ = 5;
		public static int FIB_ARCS = 6;
		public static int FIB_FANN = 7;
        public static int FIB_TZ = 8;

		public static int FIB_FALSE_BREAK = 11;
		public static int FIB_CHANNEL = 12;
		public static int FIB_PITCHFORK = 13;
		public static int RULER = 14;
		public static int FIB_AUTO = 15;

		#endregion

		public static TrendModelType Plain = Factory (PLAIN, typeof(TrendLine));
		public static TrendModelType SpeedLines = Factory (SPEEDLINES, typeof(SpeedLines));
		public static TrendModelType Pitchfork = Factory (PITCHFORK, typeof(Pitchfork));
		public static TrendModelType ChannelLines = Factory (CHANNEL, typeof(ChannelLines));
		public static TrendModelType FibboProjLines = Factory (FIB_PROJ, typeof(ProjectionLines));
		public static TrendModelType FibboArcs = Factory (FIB_ARCS, typeof(TrendArcs));
		public static TrendModelType FibboFan = Factory (FIB_FANN, typeof(TrendFan));
        public static TrendModelType FibboTimeZoneLines = Factory(FIB_TZ, typeof(TimeZoneLines));
		public static TrendModelType FiboFalseBreak = Factory (FIB_FALSE_BREAK, typeof(TrendFiboFalsebreak));
		public static TrendModelType FiboChannel = Factory (FIB_CHANNEL, typeof(TrendFiboChannel));
		public static TrendModelType FiboPitchfork = Factory (FIB_PITCHFORK, typeof(TrendFiboPitchfork));
		public static TrendModelType Ruler = Factory (RULER, typeof(TrendRuler));
		public static TrendModelType FiboRetracementAuto = Factory (FIB_AUTO, typeof(AutoTrendLines));
	}

	/// <summary>
	/// Both equals Start | End (1 | 2 = 3), and None is 0.
	/// </summary>
	[Flags]
    public enum EndPoints
    {
        None,
        Start = 1,
        End = 2,
        Both = 3
    }
}
