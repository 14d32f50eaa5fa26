/*
 * Keeps quote fields that need a separate extension symbol out of a watch request, and parks them
 * per symbol until the instrument is known. It then builds each extension symbol as the main
 * symbol plus a suffix and subscribes it through the quote manager. Three dictionaries carry the
 * state: pending field ids, main-to-extension names, and extension-to-main names.
 * FilterExtensionFields must run first, SubscribeExtension once the instrument data arrives, and
 * UnsubscribeExtension or RemoveExtension to clear the entries. GetMainSymbol maps an extension
 * symbol back to its main symbol, and GetActualRankingSymbol strips suffixes from ranking symbols.
 */
using SelreVel.Core.API.Instruments;
using System;
using System.Collections.Generic;
using System.Linq;
using ELNODOR.ChartAdapter;
using NORRORIX;
using SelreVel.Core;

namespace ELNODOR.QuoteAdapter
{
    /// <summary>
    /// Class which initializes watch and queries for extension symbols.
    /// Decouples extension symbol names from main symbol names.
    /// </summary>
    class AMExtSymbolController
    {
        /// <summary>
        /// Main symbol to the extension symbols built for it; names are appended with no duplicate
        /// check, and this list is what UnsubscribeExtension passes to the quote manager.
        /// </summary>
        private Dictionary<string, List<string>> m_mapping_Extension;
        /// <summary>
        /// Symbol to the extension field ids still waiting for instrument data; a set, so a field
        /// requested twice for one symbol is stored once.
        /// </summary>
        private Dictionary<string, HashSet<int>> m_waitingExtSymbol;   // waiting for answer for whether it's a warrant instrument
        /// <summary>
        /// Reverse of m_mapping_Extension, used by GetMainSymbol; only the first main symbol
        /// recorded for an extension name is kept.
        /// </summary>
        private Dictionary<string, string> m_mapping_ext2mainSymbol;   // look up extension's main symbol
        
        private AMQuoteManager m_quoteMgr;

        /// <summary>
        /// Private so an instance cannot be built without a quote manager, which SubscribeExtension
        /// and UnsubscribeExtension dereference.
        /// </summary>
        private AMExtSymbolController()
        {
        }

        public AMExtSymbolController( AMQuoteManager quoteMgr )
        {
            m_quoteMgr = quoteMgr;
            m_mapping_Extension = new Dictionary<string, List<string>>();
            m_waitingExtSymbol = new Dictionary<string, HashSet<int>>();
            m_mapping_ext2mainSymbol = new Dictionary<string, string>();
        }

        /// <summary>
        /// Records the extended symbol name to subscription list.
        /// </summary>
        /// <param name="mainSymbol"></param>
        /// <param name="extensionSymbol"></param>
        private void AddToSubscriptionList(string mainSymbol, string extensionSymbol)
        {
            // A null name is ignored silently, so neither dictionary gets a null key (Dictionary
            // would throw on one).
            if (mainSymbol == null || extensionSymbol == null)
            {
                return;
            }

            if (m_mapping_Extension.ContainsKey(mainSymbol))
            {
                m_mapping_Extension[mainSymbol].Add(extensionSymbol);
            }
            else
            {
                List<string> extSymbols = new List<string>();
                extSymbols.Add(extensionSymbol);
                m_mapping_Extension.Add(mainSymbol, extSymbols);
            }

            // An extension name already mapped keeps its first main symbol.
            if (!m_mapping_ext2mainSymbol.ContainsKey(extensionSymbol))
            {
                m_mapping_ext2mainSymbol.Add(extensionSymbol, mainSymbol);
            }
        }

        /// <summary>
        /// Add to waiting list for results for whether it's a warrant instrument.
        /// </summary>
        /// <param name="symbols"></param>
        /// <param name="fieldId"></param>
        private void AddToWaitingList(IList<string> symbols, int fieldId)
        {
            // A null or empty symbol list adds nothing.
            if (symbols == null || symbols.Count <= 0 )
            {
                return;
            }
            foreach (string s in symbols)
            {
                if (m_waitingExtSymbol.ContainsKey(s))
                {
                    m_waitingExtSymbol[s].Add(fieldId);
                }
                else
                {
                    HashSet<int> fieldIds = new HashSet<int>();
                    fieldIds.Add(fieldId);
                    m_waitingExtSymbol.Add(s, fieldIds);
                }
            }
        }

        /// <summary>
        /// filters out the extension fields and adds to waiting list.
        /// </summary>
        /// <param name="fields"></param>
        public void FilterExtensionFields(IList<string> symbols, ref IList<int> fields)
        {
            // On any null or empty input the method returns early and fields is left as it was, so
            // extension fields are not filtered out in that case.
            if( symbols == null || fields == null || symbols.Count == 0 || fields.Count == 0)
            {
                return;
            }

            IList<int> newFields = new List<int>();
            foreach (int fieldId in fields)
            {
                // An id that is not an InstField.Vals member is dropped: it is neither kept nor
                // queued. For example, [IMPLIED_VOL, some field with no suffix, an undefined id]
                // yields only the middle field, and IMPLIED_VOL is queued for every symbol.
                if (Enum.IsDefined(typeof(InstField.Vals), fieldId))
                {
                    // Uses the full suffix map because the instrument type is not known yet;
                    // SubscribeExtension later narrows this to the DW or warrant subset.
                    if (ExtSymbolSuffix.Instance.GetSuffixExtension(fieldId) != null) 
                    { 
                        AddToWaitingList(symbols, fieldId);
                    }
                    else 
                    { 
                        newFields.Add(fieldId);
                    }
                }
            }

            // Rebinds the caller's reference to the new list; the caller's original list object is
            // not modified.
            fields = newFields;
        }

        /// <summary>
        /// Returns true only when the symbol had a waiting entry with a non-null set; inst and
        /// inst.InstData must be non-null, since IsDW is read without a check. Example: for "ABC"
        /// waiting on {IMPLIED_VOL, TIME_DECAY} with a non-DW instrument, TIME_DECAY has no warrant
        /// suffix and is skipped, and IMPLIED_VOL becomes "ABCIV".
        /// </summary>
        public bool SubscribeExtension(string mainSymbol, IInstrument inst)
        {
            if (m_waitingExtSymbol.ContainsKey(mainSymbol))
            {
                IDictionary<string, IList<int>> subscriptionListExt = new Dictionary<string, IList<int>>();

                HashSet<int>  extFields = m_waitingExtSymbol[mainSymbol];
                if (extFields != null)
                {
                    foreach (int fieldId in extFields)
                    {
                        string suffixExt = null;
                        // DW instruments accept all ten suffixed fields; any other instrument
                        // accepts only the seven in the warrant subset.
                        if (inst.InstData.IsDW)
                        {
                            suffixExt = ExtSymbolSuffix.Instance.GetDwSuffixExtension(fieldId);
                        }
                        else
                        {
                            suffixExt = ExtSymbolSuffix.Instance.GetWarrantSuffixExtension(fieldId);
                        }

                        if (suffixExt != null)
                        {
                            // recreate saved earlier extended symbol names for warrants
                            string newExtSymbol = mainSymbol + suffixExt;
                            AddToSubscriptionList(mainSymbol, newExtSymbol);

                            // Fields that share a suffix, such as DELTA and GEARING, collapse into
                            // one extension symbol that carries both field ids.
                            if (subscriptionListExt.ContainsKey(newExtSymbol))
                            {
                                subscriptionListExt[newExtSymbol].Add(fieldId);
                            }
                            else
                            {
                                List<int> fieldIds = new List<int>();
                                fieldIds.Add(fieldId);
                                subscriptionListExt.Add(newExtSymbol, fieldIds);
                            }
                        }
                    }

                    // subscribe extended symbols just identified to be warrants
                    m_quoteMgr.AddWatchingSymbolsWithDifferentFields(subscriptionListExt);
                    // Removing the entry makes a repeated call for the same symbol return false
                    // rather than subscribe again.
                    m_waitingExtSymbol.Remove(mainSymbol);

                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Unsubscribes the extension symbol corresponding to input main symbol.
        /// </summary>
        /// <param name="mainSymbol"></param>
        public void UnsubscribeExtension(string mainSymbol)
        {
            // Ends the watch on the extension symbols with null fields, then drops the mappings in
            // both directions.
            if (m_mapping_Extension.ContainsKey(mainSymbol))
            {
                List<string> extSymbols = m_mapping_Extension[mainSymbol];
                if (extSymbols != null)
                {
                    m_quoteMgr.EndWatchingSymbols(extSymbols, null);
                }
                m_mapping_Extension.Remove(mainSymbol);

                foreach (string extSymbol in extSymbols)
                {
                    if (m_mapping_ext2mainSymbol.ContainsKey(extSymbol))
                    {
                        m_mapping_ext2mainSymbol.Remove(extSymbol);
                    }
                }
            }
            // Also discards fields still waiting, so a SubscribeExtension that arrives later for
            // this symbol returns false and subscribes nothing.
            if (m_waitingExtSymbol.ContainsKey(mainSymbol))
            {
                m_waitingExtSymbol.Remove(mainSymbol);
            }
        }

        /// <summary>
        /// returns the looked-up symbol name for symbols used by ranking feature
        /// </summary>
        /// <param name="mainSymbol"></param>
        /// <param name="rankSymbol"></param>
        /// <returns></returns>
        public string GetActualRankingSymbol( string mainSymbol, string rankSymbol )
        {
            // If either argument is null, rankSymbol is returned as given; otherwise the result is
            // always upper-cased, even when no prefix matches.
            if (mainSymbol != null && rankSymbol != null)
            {
                mainSymbol = mainSymbol.ToUpper();
                rankSymbol = rankSymbol.ToUpper();

                // Prefixes are tested in order and only the first match applies. Example: main
                // "SETDWHG1" with rank "abcdelx" gives "ABCDELX", which loses "DELX" to become
                // "ABC".
                if (mainSymbol.StartsWith(ExtSymbolSuffix.Instance.RANKING_DELX_PREFIX) )
                {
                    string suffixExt = ExtSymbolSuffix.Instance.EFFECTIVE_GEARING;
                    if (rankSymbol.EndsWith(suffixExt))
                    {
                        rankSymbol = rankSymbol.Substring(0, rankSymbol.Length - suffixExt.Length);
                    }
                }
                else if (mainSymbol.StartsWith(ExtSymbolSuffix.Instance.RANKING_PMN_PREFIX))
                {
                    string suffixExt = ExtSymbolSuffix.Instance.PCT_MONEYNESS;
                    if (rankSymbol.EndsWith(suffixExt))
                    {
                        rankSymbol = rankSymbol.Substring(0, rankSymbol.Length - suffixExt.Length);
                    }
                }
                else if (mainSymbol.StartsWith(ExtSymbolSuffix.Instance.RANKING_EXTENSION_PREFIX))
                {
                    // Only one suffix is stripped. With the current values, no suffix ends with
                    // another, so the dictionary's enumeration order does not change the result.
                    foreach (InstField.Vals fieldId in ExtSymbolSuffix.Instance.SuffixMapping.Keys)
                    {
                        string suffixExt = ExtSymbolSuffix.Instance.SuffixMapping[fieldId];
                        if (rankSymbol.EndsWith(suffixExt))
                        {
                            rankSymbol = rankSymbol.Substring(0, rankSymbol.Length - suffixExt.Length);
                            break;
                        }
                    }
                }
            }
            return rankSymbol;
        }

        /// <summary>
        /// Returns main Symbol
        /// </summary>
        /// <param name="extSymbol"></param>
        /// <returns></returns>
        public string GetMainSymbol(string extSymbol)
        {
            // A symbol that is not a known extension comes back unchanged, so callers can pass any
            // symbol; a null argument throws from ContainsKey.
            if (m_mapping_ext2mainSymbol.ContainsKey(extSymbol))
            {
                return m_mapping_ext2mainSymbol[extSymbol];
            }
            else
            {
                return extSymbol;
            }
        }

        /// <summary>
        /// Removes mappings after notification sent to client.
        /// </summary>
        /// <param name="mainSymbol"></param>
        public void RemoveExtension(string mainSymbol)
        {
            // Same bookkeeping as UnsubscribeExtension, but without telling the quote manager to
            // end the watch.
            if (m_mapping_Extension.ContainsKey(mainSymbol))
            {
                List<string> extSymbols = m_mapping_Extension[mainSymbol];
                m_mapping_Extension.Remove(mainSymbol);
                foreach (string extSymbol in extSymbols)
                {
                    if (m_mapping_ext2mainSymbol.ContainsKey(extSymbol))
                    {
                        m_mapping_ext2mainSymbol.Remove(extSymbol);
                    }
                }
            }
            if (m_waitingExtSymbol.ContainsKey(mainSymbol))
            {
                m_waitingExtSymbol.Remove(mainSymbol);
            }
        }
    }
}
