/*
 * Defines a fixed set of client data request kinds, each with a name, a number and flags saying
 * whether a response carries data or file info. Each instance registers itself in a static map as
 * it is constructed, and getClientDataMsgType maps a number back to its instance, falling back to
 * the ERROR entry.
 */
using System;
using System.Collections.Generic;

namespace AM.SelreVel.Core.Msg
{
    class ClientDataMsgType : IComparable
  {

    /// <summary>
    /// This must stay declared above the static instances: static initializers run in text order,
    /// so if it were declared later the constructors would add to a null map.
    /// </summary>
    private static readonly Dictionary<int, ClientDataMsgType> typeMap = new Dictionary<int, ClientDataMsgType>(9);

    public static ClientDataMsgType getClientDataMsgType(int type)
    {
      ClientDataMsgType theType;
      // An unregistered number, e.g. 0 or 11, returns CLIENTDATA_MSG_TYPE_ERROR, whose number is
      // 0x7F.
      if (!typeMap.TryGetValue(type, out theType) || theType == null)
        return CLIENTDATA_MSG_TYPE_ERROR;

      return theType;
    }


    private readonly string name;
    private readonly int typeNum;
    private readonly bool hasResponseData;
    private readonly bool hasFileInfo;


    private ClientDataMsgType(string name, int typeNum, bool hasResponseData)
        :this(name, typeNum, hasResponseData, false)
    {
        
    }

    private ClientDataMsgType(string name, int typeNum, bool hasResponseData, bool hasFileInfo)
    {
      this.name = name;
      this.typeNum = typeNum;
      this.hasResponseData = hasResponseData;
      this.hasFileInfo = hasFileInfo;

      // A repeated type number ends the whole process with exit code -1, so each instance below
      // needs a distinct number.
      if (typeMap.ContainsKey(typeNum))
      {
        System.Environment.Exit(-1);
      }

      typeMap.Add(typeNum, this);
    }




    public String toString()
    {
      return "ClientDataMsgType[ " + name + ":" + typeNum + " hasResp " + hasResponseData + "]";
    }

    /// <summary>
    /// Orders by name, not by number. The argument must be a non-null ClientDataMsgType, or the
    /// cast or the field access throws.
    /// </summary>
    public int CompareTo(Object o)
    {
      return name.CompareTo(((ClientDataMsgType)o).name);
    }

    public int getTypeNum()
    {
        return this.typeNum;
    }

    public bool HasResponseData()
    {
        return this.hasResponseData;
    }

    public bool HasFileInfo()
    {
        return this.hasFileInfo;
    }

    
    /// <summary>
    /// The three-argument constructor sets hasFileInfo to false, so only GET_FILE_INFO reports file
    /// info.
    /// </summary>
    public static readonly ClientDataMsgType GET_FILE = new ClientDataMsgType("GetFile", 1, true);
    public static readonly ClientDataMsgType WRITE_FILE = new ClientDataMsgType("WriteFile", 2, false);
    public static readonly ClientDataMsgType DIR_LISTING = new ClientDataMsgType("DirListing", 3, true);
    public static readonly ClientDataMsgType DIR_LISTING_RECURSIVE = new ClientDataMsgType("DirListingRecursive", 4, true);
    public static readonly ClientDataMsgType RENAME = new ClientDataMsgType("Rename", 5, false);
    public static readonly ClientDataMsgType DELETE = new ClientDataMsgType("Delete", 6, false);
    public static readonly ClientDataMsgType GET_FILE_INFO = new ClientDataMsgType("GetFileInfo", 7, false, true);
    public static readonly ClientDataMsgType CREATE_DIR = new ClientDataMsgType("CreateDir", 8, false);
    public static readonly ClientDataMsgType SYNCED_GET_FILE = new ClientDataMsgType("SynchedGetFile", 9, true);
    public static readonly ClientDataMsgType SYNCED_WRITE_FILE = new ClientDataMsgType("SynchedWriteFile", 10, false);

    public static readonly ClientDataMsgType CLIENTDATA_MSG_TYPE_ERROR = new ClientDataMsgType("ERROR", 0x7F, false);
  }
}
