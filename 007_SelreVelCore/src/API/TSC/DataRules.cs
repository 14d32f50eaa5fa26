using System;
using System.Linq;
using SelreVel.Core.API.BarCaches;
using SelreVel.Core.API.Instruments;
using System.Xml;
using System.Xml.Serialization;
using SelreVel.Core.API.Main;

namespace SelreVel.Core.API.TSC
{
   /// <summary>
   /// DataRules describe the conditions that may have been requested when requesting data from the
   /// DataManager. Symantics based on T4's intradayepoch.h
   /// </summary>
   [Serializable]
   public class DataRules : IXmlSerializable
   {
      #region public variables and constants
      /// <summary>
      /// SessionFlags
      /// </summary>
      [Flags]
      public enum SessionFlags : int
      {
         /// <summary>
         /// Each SESSIONn flag is one bit, so ContainsSession can test session index n against bit
         /// n.
         /// </summary>
         SESSION1 = 0x0001,
         SESSION2 = 0x0002,
         SESSION3 = 0x0004,
         SESSION4 = 0x0008,
         /// <summary>
         /// DAY_SESSION shares the value of SESSION1, and NIGHT_SESSION (0x000E) covers SESSION2
         /// through SESSION4. DEFAULT_SESSIONS (0x000F) is the union of all four.
         /// </summary>
         DAY_SESSION = 0x0001,
         /// <summary>
         /// Because values overlap, Enum.ToString on a combined value may print a different name
         /// than the one assigned. ReadXml parses the text back with Enum.Parse, which accepts
         /// either form.
         /// </summary>
         NIGHT_SESSION = 0x000E,
         DEFAULT_SESSIONS = 0x000F
      }

      #endregion

      #region public instance variables and properties
      /// <summary> 
      /// Returns true if the data request requires a gap filled data series
      /// </summary>
      public bool GapFill
      {
         get
         {
            return ( gapFill );
         }
      }

      /// <summary> 
      /// Returns true if the data request requires NO gaps in the data series
      /// </summary>
      public bool NoGap
      {
         get
         {
            return ( noGap );
         }
      }

      /// <summary> 
      /// Returns true if the data request requires all data points
      /// </summary>
      public bool AllData
      {
         get
         {
            return ( allData );
         }
      }

      /// <summary> 
      /// Returns true if the data request requires all times in the day (not just the market session)
      /// </summary>
      public bool AllTimes
      {
         get
         {
            return ( allTimes );
         }
      }

      /// <summary> 
      /// Returns the flags containing the requested sessions
      /// </summary>
      public DataRules.SessionFlags IncludedSessions
      {
         get
         {
            return ( includedSessions );
         }
      }

      /// <summary> 
      /// Returns the user session that is currently active.
      /// </summary>
      public OpenCloseTime UserSession
      {
         get
         {
            return ( userSession );
         }
      }

      /// <summary>
      /// Returns true if the day session is a requested session.
      /// </summary>
      public bool DaySession
      {
         get
         {
            return ( ( ( IncludedSessions & SessionFlags.SESSION1 ) != 0 ) ? true : false );
         }
      }

      /// <summary>
      /// Returns true if the night session is a requested session.
      /// </summary>
      public bool NightSession
      {
         get
         {
            // True if any of sessions 2 to 4 is requested, not only when all of them are.
            return ( ( ( IncludedSessions & SessionFlags.NIGHT_SESSION ) != 0 ) ? true : false );
         }
      }


      /// <summary>
      /// Returns true if the passed session is a requested session
      /// </summary>
      /// <param name="session"></param>
      /// <returns></returns>
      internal bool ContainsSession( int session )
      {
         // The index is zero based. Any value above 2, and any negative value, falls through to
         // SESSION4.
         switch ( session)
         {
            case 0:
               return ( ( ( IncludedSessions & SessionFlags.SESSION1 ) != 0 ) ? true : false );
            case 1:
               return ( ( ( IncludedSessions & SessionFlags.SESSION2 ) != 0 ) ? true : false );
            case 2:
               return ( ( ( IncludedSessions & SessionFlags.SESSION3 ) != 0 ) ? true : false );
            default:
               return ( ( ( IncludedSessions & SessionFlags.SESSION4 ) != 0 ) ? true : false );
         }
      }


      /// <summary>
      /// Set/Get the DataRules cacheBar
      /// Used in ToString, Equals, GetHashCode
      /// </summary>
      public int CacheBar
      {
         get { return cacheBar; }
         set { cacheBar = value; }
      }

      #endregion

      #region constructors
      /// <summary>
      /// Constructor with all the rules specified by the caller
      /// </summary>
      /// <param name="gapFill"></param>
      /// <param name="noGap"></param>
      /// <param name="allData"></param>
      /// <param name="allTimes"></param>
      /// <param name="includedSessions"></param>
      /// <param name="userSession"></param>
      /// <param name="cacheBar"></param>
      public DataRules( bool gapFill, 
                        bool noGap, 
                        bool allData, 
                        bool allTimes, 
                        SessionFlags includedSessions, 
                        OpenCloseTime userSession,
                        int cacheBar = 0 )
      {
         // The values are stored as given. No check is made that GapFill and NoGap are consistent
         // with each other.
         this.gapFill = gapFill;
         this.noGap = noGap;
         this.allData = allData;
         this.allTimes = allTimes;
        
         this.includedSessions = includedSessions;
         this.userSession = userSession;
         this.cacheBar = cacheBar;
         
      }

      /// <summary>
      /// Default constructor is needed for serialization. It uses the rules specified in the config data.
      /// This data can also be altered by the chart
      /// </summary>
      public DataRules()
         : this( UberMgr.Instance.GlobalConfig.GapFill,
                 UberMgr.Instance.GlobalConfig.NoGap,
                 UberMgr.Instance.GlobalConfig.AllData,
                 UberMgr.Instance.GlobalConfig.AllTimes,
                 SessionFlags.DEFAULT_SESSIONS,
                 null )
      {
      }


      /// <summary>
      /// Constructor using the passed rules and the default sessions
      /// </summary>
      /// <param name="gapFill"></param>
      /// <param name="noGap"></param>
      /// <param name="allData"></param>
      /// <param name="allTimes"></param>
      public DataRules( bool gapFill, bool noGap, bool allData, bool allTimes )
         : this( gapFill, noGap, allData, allTimes, SessionFlags.DEFAULT_SESSIONS, null )
      {
      }

      #endregion

      #region private instance variables
      private bool gapFill;
      private bool noGap;
      private bool allData;
      private bool allTimes;
      private SessionFlags includedSessions;
      private OpenCloseTime  userSession;
      private int cacheBar;

      #endregion

      #region Equals, GetHashCode, ToString
      /// <summary>
      /// UserSession equality allows both sides to be null. Two instances with the same rules
      /// compare equal even when they are different objects.
      /// </summary>
      public override bool Equals( object obj )
      {
         DataRules right;

         right = obj as DataRules;

         if ( right == null )
         {
            return ( false );
         }
         else
         {
            return ( GapFill == right.GapFill &&
                     NoGap == right.NoGap &&
                     AllData == right.AllData &&
                     AllTimes == right.AllTimes &&
                     IncludedSessions == right.IncludedSessions &&
                     ( UserSession == right.UserSession || ( UserSession != null && UserSession.Equals( right.UserSession ) ) ) &&
                     CacheBar == right.CacheBar
                   );
         }
      }

      /// <summary>
      /// Uses reference identity while Equals compares by value. Two equal DataRules will usually
      /// hash differently, so they won't match as dictionary or hash set keys.
      /// </summary>
      public override int GetHashCode()
      {
         return base.GetHashCode();
      }

      public override string ToString()
      {
         return ( "DataRules: GapFill:" + GapFill.ToString() +
                  ", NoGap:" + NoGap.ToString() +
                  ", AllData:" + AllData.ToString() +
                  ", AllTimes:" + AllTimes.ToString() +
                  ", IncludedSessions:" + IncludedSessions.ToString() +
                  ", UserSession:" + ( UserSession == null ? "Off" : UserSession.ToString() ) +
                  ", CacheBar:" + CacheBar.ToString());
      }
      #endregion

      #region IXmlSerializable Members

      /// <summary>
      /// This function MUST be present for .net serialization. But we can 
      /// leave this out  and just implement the ReadXml and WriteXml functions.
      /// </summary>
      /// <returns></returns>
      public System.Xml.Schema.XmlSchema GetSchema()
      {
         return ( null );
      }

      public void ReadXml( XmlReader reader )
      {
         string time;

         try
         {
            // Steps past the wrapping start element. The reads that follow expect the elements in
            // the exact order WriteXml emits them.
            reader.Read();

            this.gapFill = reader.ReadElementContentAsBoolean();
            this.noGap = reader.ReadElementContentAsBoolean();
            this.allData = reader.ReadElementContentAsBoolean();
            this.allTimes = reader.ReadElementContentAsBoolean();

            // IncludedSessions is written as the enum name text, not as a number, so it is read
            // back as a string.
            time = reader.ReadElementContentAsString();
            this.includedSessions = ( SessionFlags )Enum.Parse( typeof( SessionFlags ), time );

            // WriteXml always emits a UserSession element, left empty when there is no session. A
            // non empty element means a session was saved.
            reader.MoveToContent();
            if ( !reader.IsEmptyElement )
            {
               // The placeholder time is overwritten by the nested ReadXml.
               userSession = new OpenCloseTime( 0, 0, 0 );
               ( ( IXmlSerializable )userSession ).ReadXml( reader );
            }
            else
            {
               reader.Read();
            }

            reader.ReadEndElement();
         }
         catch
         {
            // If there are any errors, use the rules from the config data as
            // defaults
            this.gapFill = UberMgr.Instance.GlobalConfig.GapFill;
            // Any failure part way through resets every field, so a partly read document never
            // leaves mixed values. CacheBar is not reset here, and it is not written either.
            this.noGap = UberMgr.Instance.GlobalConfig.NoGap;
            this.allData = UberMgr.Instance.GlobalConfig.AllData;
            this.allTimes = UberMgr.Instance.GlobalConfig.AllTimes;
            this.includedSessions = SessionFlags.DEFAULT_SESSIONS;
            userSession = null;
         }
      }

      /// <summary>
      /// CacheBar is not persisted, so after a round trip it keeps whatever value the constructor
      /// gave it.
      /// </summary>
      public void WriteXml( XmlWriter writer )
      {
         writer.WriteElementString( "GapFill", XmlConvert.ToString( this.gapFill ) );
         writer.WriteElementString( "NoGap", XmlConvert.ToString( this.noGap ) );
         writer.WriteElementString( "AllData", XmlConvert.ToString( this.allData ) );
         writer.WriteElementString( "AllTimes", XmlConvert.ToString( this.allTimes ) );
         writer.WriteElementString( "IncludedSessions", this.includedSessions.ToString() );
         // Always written, even when empty, so the element order stays fixed for ReadXml.
         writer.WriteStartElement( "UserSession" );
         if ( userSession != null )
         {
            ( ( IXmlSerializable )userSession ).WriteXml( writer );
         }
         writer.WriteEndElement();
      }

      #endregion
   }
}
