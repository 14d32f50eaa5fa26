/*
 * Keeps a fixed registry of data feeds, each with a short name, a description, a number and two
 * flags. Each instance registers itself in the static name map when it is constructed, and
 * production feeds are also added to a list. Callers then look feeds up by name or by number, or
 * enumerate them. Because the constructor is private, the static fields declared here are the only
 * feeds.
 */
using System;
using System.Collections.Generic;


namespace SelreVel.Core.API.Util {

  public class AspenFeed {

    private string name;
    private string desc;
    private int feedNumber;
    private bool isEmbeddedTag;
    private bool isProductionFeed;

    /// <summary>
    /// These two collections must be declared above the feed instances. Static fields initialize in
    /// textual order, and each feed's constructor adds itself to them, so they would still be null
    /// otherwise.
    /// </summary>
    private static IDictionary<string,AspenFeed> feedMap = new Dictionary<string,AspenFeed>(7);
    private static List<AspenFeed> productionFeedMap = new List<AspenFeed>(5);

    public static AspenFeed UNKNOWN = new AspenFeed("XX", "Unknown", F_UN, false, false);
    public static AspenFeed REUTERS = new AspenFeed("rs", "Reuters", F_RT, false, true);
    public static AspenFeed COMSTOCK = new AspenFeed("cs", "Comstock", F_CS, false, true);
    public static AspenFeed DTN = new AspenFeed("dt", "Data Transmission Network", F_DT, false, true);
    public static AspenFeed BRIDGE = new AspenFeed("bf", "Bridge Feed", F_BF, true, true);
    public static AspenFeed TENFORE = new AspenFeed("tf", "Tenfore Feed", F_TF, false, true);
    public static AspenFeed CMA = new AspenFeed("cma", "CMA Feed", F_CMA, false, true);
    public static AspenFeed DTN_IQ = new AspenFeed("iq", "DTN IQ Feed", F_DTQ, false, true);
    public static AspenFeed TH = new AspenFeed("th", "Thailand", F_TH, false, true);

    /// <summary>
    /// Returned by getFeed for unknown numbers. It is also registered under the name "--", so
    /// feedNameFactory and okFeedName accept that name.
    /// </summary>
    public static AspenFeed BAD_FEED = new AspenFeed("--", "Bad Feed", 255, false, false);

    private const int F_UN = 0;
    private const int F_RT = 3;
    private const int F_CS = 6;
    private const int F_DT = 8;
    private const int F_BF = 14;
    private const int F_TF = 15;
    private const int F_CMA = 16;
    private const int F_DTQ = 17;
    private const int F_TH = 20;

    public const int F_MAX = 21;

    private AspenFeed(string name, string desc, int feedNumber,
                                    bool isEmbeddedTag, bool isProductionFeed ) {
      this.name = name;
      this.desc = desc;
      this.feedNumber = feedNumber;
      this.isEmbeddedTag = isEmbeddedTag;
      this.isProductionFeed = isProductionFeed;
      // Add throws on a repeated name, so each feed needs a distinct short name.
      feedMap.Add(name, this);
      if(isProductionFeed ) 
        productionFeedMap.Add(this);
    }
  
    /// <summary>
    /// The lookup is case-sensitive. A name that is not in the map raises ArgException instead of
    /// returning null.
    /// </summary>
    public static AspenFeed feedNameFactory( string feedName ) {
      if( feedMap.ContainsKey( feedName ) ) {
        AspenFeed feed = feedMap[feedName];
        if( feed != null )
          return feed as AspenFeed;
      }
      throw new ArgException("Unknown feed name<" + feedName + ">");
    }
  
    /// <summary>
    /// Scans all registered feeds in turn and returns the first one with a matching number. For
    /// example, 14 gives BRIDGE, while 1 gives BAD_FEED.
    /// </summary>
    public static AspenFeed getFeed( int feedNumber ) {
      foreach(KeyValuePair<string, AspenFeed> kv in feedMap) {
        AspenFeed af = kv.Value;
        if(af.Number == feedNumber ) {
          return af;
        }
      }
      return BAD_FEED;
    }
  
    public static bool okFeedName( string feedName ) {
      AspenFeed value = null;
      if( feedMap.ContainsKey( feedName ) ) {
        value = feedMap[feedName];
      }
      return value!=null;
    }

    /// <summary>
    /// Returns the dictionary's live value collection, not a copy.
    /// </summary>
    public static ICollection<AspenFeed> AllFeeds {
        get {
           return feedMap.Values;
        }
    }

    /// <summary>
    /// Returns a fresh copy, so callers can change it without touching the registry.
    /// </summary>
    public static ICollection<AspenFeed> ProductionFeeds {
        get {
           return new List<AspenFeed>(productionFeedMap);
        }
    }
  
  public string Name {
    get {
      return name;
    }
  }
  
  public string Description {
    get {
      return desc;
    }
  }
  
  public int Number {
    get {
      return feedNumber;
    }
  }
  
  public bool IsEmbeddedTag {
    get {
      return isEmbeddedTag;
    }
  }
  
  public bool IsProductionFeed {
    get {
      return isProductionFeed;
    }
  }

  /// <summary>
  /// Orders feeds by short name. The argument must be an AspenFeed, or the cast throws.
  /// </summary>
  public int compareTo( object o ) {
    return Name.CompareTo(((AspenFeed)o).Name);
	}
  
  public override string ToString() {
    return Name + " (" + Description + ") :"+Number;
  }
  }
  
}
