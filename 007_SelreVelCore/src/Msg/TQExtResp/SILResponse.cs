/*
 * Builds per-sector symbol lists from symbol-directory responses, and the public classes here are
 * plain JSON data shapes. A singleton SILResponse holds two maps: column key to sector name,
 * filled by processColumnResp, and sector name to symbol list, seeded from three fixed tables.
 * processColumnResp must run before processAllSymbolResp, because the latter walks only the column
 * keys already recorded. For each key it reads the record's matching property by reflection and
 * appends the symbol to the sector that value resolves to. setUpdateTime tracks the newest update
 * time seen.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace SelreVel.Core.Msg.TQExtResp
{
    public class _SILJsonResp
    {
        public int MsgType { get; set; }
        public _Data Data { get; set; }
        public class _Data
        {
            public int ErrorCode { get; set; }
            public string OutputFieldValues { get; set; }
            public _Table[] Tables { get; set; }
            public class _Table
            {
                // These are concat of many string
                public string Results { get; set; }
                public string TableName { get; set; }
            }
        }
    }

    public class _Column_Result
    {
        public string Column1 { get; set; }
    }

    public class _Update_Time_Result
    {
        public string MaxTime { get; set; }
    }

    public class SILResponse
    {
        /// <summary>
        /// Lookup table for the numeric B column, where the position is the code and a null slot is
        /// a code with no sector, which processAllSymbolResp skips; 2 gives BANK and 7 gives
        /// nothing.
        /// </summary>
        private static string[] sectors_0 = new string[] { null, "AGRI", "BANK", "CONMAT", "PETRO", "COMM", "ICT", null, "ETRON", "ENERG", "MEDIA", "FIN", "FOOD", "HELTH", "TOURISM", "HOME", "INSUR", null, null, null, "MINE", "PKG", "PERSON", null, "PROF", "PROP", "PAPER", "FASHION", "TRANS", "AUTO", null, null, "IMM", "PFNREIT", "STEEL", "CONS" };
        /// <summary>
        /// Used for B codes from 56 upward, offset by 56, so 57 maps to CONSUMP_M.
        /// </summary>
        private static string[] sectors_56 = new string[] { "AGRO_M", "CONSUMP_M", "FINCIAL_M", "INDUS_M", "PROPCON_M", "RESOURC_M", "SERVICE_M", "TECH_M" };
        /// <summary>
        /// Used for C codes from 1 upward, offset by 1, so 3 maps to FINCIAL.
        /// </summary>
        private static string[] indus_1 = new string[] { "AGRO", "CONSUMP", "FINCIAL", "INDUS", "PROPCON", "RESOURC", "SERVICE", "TECH" };
        private static SILResponse _instance = null;
        /// <summary>
        /// Maps a column key to a sector name, and B and C map to null because their sector comes
        /// from a numeric code in each record.
        /// </summary>
        Dictionary<string, string> _colName;
        /// <summary>
        /// Maps a sector name to its symbols, and getSymbolList hands out these lists themselves,
        /// so later additions show up in lists already returned.
        /// </summary>
        Dictionary<string, List<string>> _symbolLists;
        DateTime _lastUpdateTime;
        /// <summary>
        /// Created on first access, after which every access returns the same object.
        /// </summary>
        public static SILResponse Instance
        {
            get
            {
                if(_instance == null)
                    _instance = new SILResponse();
                return _instance;
            }
        }

        SILResponse()
        {
            _lastUpdateTime = DateTime.MinValue;
            _colName = new Dictionary<string, string>();
            _symbolLists = new Dictionary<string, List<string>>();
            // Null slots are skipped because Dictionary.Add throws on a null key.
            foreach(string it in sectors_0)
                if(it != null)
                    _symbolLists.Add(it, new List<string>());
            foreach(string it in sectors_56)
                _symbolLists.Add(it, new List<string>());
            foreach(string it in indus_1)
                _symbolLists.Add(it, new List<string>());
        }

        public void processColumnResp(string data)
        {
            // Input is comma-separated name:key pairs, so "Bank:D,Code:A,Grp:B" records D→Bank
            // with a new Bank list, ignores A, and records B with no name. An entry without a
            // colon or with an empty key is ignored.
            foreach(string it in data.Split(new char[] { ',' }))
            {
                string[] split_it = it.Split(new char[] { ':' });
                if(split_it.Length > 1 && split_it[1].Length > 0 && split_it[1] != "A") // A is a symbol name
                {
                    if(split_it[1] == "B" || split_it[1] == "C") // B/C is Special Sector & Index
                        _colName.Add(split_it[1], null);
                    else if(!_colName.ContainsKey(split_it[1])) // Normal Sector
                    {
                        _colName.Add(split_it[1], split_it[0]);
                        _symbolLists.Add(split_it[0], new List<string>());
                    }
                }
            }
        }

        public void processAllSymbolResp(_All_Symbol_Result[] data)
        {
            Type struct_type = typeof(_All_Symbol_Result);
            foreach(_All_Symbol_Result it in data)
            {
                if(it.A != null) // Check symbol exists
                {
                    foreach(string col in _colName.Keys)
                    {
                        // Reads the property whose name equals the column key, so each recorded
                        // key must name a property of the record type, and a value that is not a
                        // string becomes null and is ignored.
                        string sector = struct_type.InvokeMember(col, BindingFlags.GetProperty, null, it, null) as string;
                        string sector_name = null;
                        if(sector != null)
                        {
                            int index;
                            // Any column other than B and C adds the symbol only when its value is
                            // "Y", under that column's recorded name. A B or C value that is not a
                            // number falls through to that check, finds a null name and is
                            // dropped.
                            if(col == "B" && int.TryParse(sector, out index))
                            {
                                // Codes 1–35 use sectors_0 and 56–63 use sectors_56, while 0 and
                                // 36–55 match nothing.
                                if(index > 0 && index < sectors_0.Length)
                                    sector_name = sectors_0[index];
                                else if(index >= 56 && index < 56 + sectors_56.Length)
                                    sector_name = sectors_56[index - 56];
                            }
                            else if(col == "C" && int.TryParse(sector, out index))
                            {
                                if(index >= 1 && index < 1 + indus_1.Length)
                                    sector_name = indus_1[index - 1];
                            }
                            else if(sector == "Y")
                                _colName.TryGetValue(col, out sector_name);

                            // The indexer relies on every resolved name having a list, which holds
                            // for the fixed tables and for names added by processColumnResp.
                            if(sector_name != null)
                                _symbolLists[sector_name].Add(it.A);
                        }
                    }
                }
            }
        }

        public bool setUpdateTime(string str)
        {
            DateTime dt;
            // Only a parsable time later than the last one is kept. The first call accepts any
            // parsed time above DateTime.MinValue, and repeating the same time returns false.
            if(DateTime.TryParse(str, out dt) && dt > _lastUpdateTime)
            {
                _lastUpdateTime = dt;
                return true;
            }
            return false;
        }

        public List<string> getSymbolList(string name)
        {
            List<string> m;
            // An unknown name gives null rather than an empty list.
            if(!_symbolLists.TryGetValue(name, out m))
                return null;
            return m;
        }
    }
}
