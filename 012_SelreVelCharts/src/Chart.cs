/*
 * Keeps the layers of one chart, each holding panels and studies. A shared dictionary maps each
 * layer/panel pair to a group number. Within a group, panels are ordered by StackIndex and layers
 * by LabelIndex. Public methods check layer and panel indexes, then either pass the work to the
 * layer and panel view models (symbols, bar width, studies, trend lines, drawings) or change the
 * group dictionary. After structural changes, renumbering passes run: UpdateGroupIndex,
 * UpdateKeyGroupIndex, RearrangeLayerIndex, and the stack and label updates. They keep group
 * numbers contiguous and make the keys follow the current list positions. The
 * GetRemoveGroupResponse methods only fill the caller's lists with affected keys and groups and
 * leave the chart itself unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using SelreVel.Charts.DataModels;
using SelreVel.Charts.Models;
using SelreVel.Charts.ViewModels;
using SelreVel.Charts.Converters;

using SelreVel.Core.API.TSC;
using SelreVel.Core.API.Main;

using SelreVel.Studies;
using SelreVel.Windows.Media;
using SelreVel.TrendLines.DataModels;
using SelreVel.Utilities;
using SelreVel.Core.API.Util;

using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace SelreVel.Charts {
    /// <summary>
    /// The constructor creates layer 0, and ClearChart keeps the primary layer as layer 0, so the
    /// parameterless SetBarWidthAll and the final step of RemoveNonPrimary can index layers[0]
    /// directly.
    /// </summary>
    public class Chart : IDisposable {

        /// <summary>
        /// A layer's position in this list is the layer index used by every method here. SwapLayer,
        /// RearrangeLayerIndex and ClearChart write that position back into each layer's LayerIndex
        /// after the list changes.
        /// </summary>
        private List<ChartLayerViewModel> layers;
        /// <summary>
        /// Indexes of NaN value in layers[0].AllResults.
        /// </summary>
        private List<int> nanIndexList;

        /// <summary>
        /// Indexes of all gaps in layers[0].AllResults.
        /// </summary>
        private List<int> gapIndexList;

        /// <summary>
        /// Chart templates of current provider.
        /// </summary>
        private ChartTableTemplate ctTemplate;

        /// <summary>
        /// The primary layer's position in layers. SetSymbol falls back to it when given -1.
        /// RearrangeLayerIndex and ClearChart shift it down when a layer before it is removed.
        /// </summary>
        private int primaryLayerIndex;

        /// <summary>
        ///  Key - Layer * 1000 + Panel         
        ///  Value - Group    
        /// </summary>
        private Dictionary<int, int> groupIndexes;

        /// <summary>
        /// Supplied by the constructor and only exposed through BarQueue; nothing in this class
        /// puts work on it.
        /// </summary>
        private DelegateQueue _barQueue;
        public DelegateQueue BarQueue {
            get { return _barQueue; }
        }

        /// <summary>
        /// Chart-wide flag set once in the constructor. SetSymbol uses its own enableTSE argument,
        /// and EditStudy checks the layer's EnableTSE rather than this field.
        /// </summary>
        private bool enableTSE;
        public bool EnableTSE {
            get { return enableTSE; }
            set { enableTSE = value; }
        }

        /// <summary>
        /// Studies made by AddStudyIQ, keyed by the "id" in their inputs. A second call with an id
        /// already present adds nothing.
        /// </summary>
        private Dictionary<string, Study> _studies = new Dictionary<string, Study>();

        /// <summary>
        /// Starting state: one layer holding one panel of height 4 with a candle study, registered
        /// under key 0 in group 0.
        /// </summary>
        public Chart(CoreMain coreMain, DelegateQueue barQueue, bool enableTSE) {
            layers = new List<ChartLayerViewModel>();
            nanIndexList = new List<int>();
            gapIndexList = new List<int>();
            this._barQueue = barQueue;
            // Add first layer
            this.EnableTSE = enableTSE;
            ChartLayerViewModel layer = new ChartLayerViewModel(coreMain, this, 0);
            layer.AddPanel();
            layers.Add(layer);

            // Add group index
            groupIndexes = new Dictionary<int, int>();
            // This seed entry matters: AddGroupIndex and UpdateGroupIndex take Max over the
            // dictionary values, and Max over an empty sequence throws.
            groupIndexes.Add(0, 0);

            ChartPanelViewModel panel = layer.ActivePanel;
            panel.Height = 4;
            primaryLayerIndex = 0;
            panel.AddStudy(new CandleStudy(), false);
        }

        /// <summary>
        /// Layers in chart.
        /// </summary>
        public List<ChartLayerViewModel> Layers {
            get { return this.layers; }
        }

        /// <summary>
        /// No bounds check here: an index outside 0..Count-1 throws ArgumentOutOfRangeException,
        /// while most other methods in this class ignore bad indexes.
        /// </summary>
        public ChartLayerViewModel Layer(int index = 0) {
            return layers[index];
        }

        /// <summary>
        /// Indexes of NaN value in layers[0].AllResults.
        /// </summary>
        public List<int> NaNIndexList {
            get { return this.nanIndexList; }
            set { this.nanIndexList = value; }
        }

        /// <summary>
        /// Indexes of all gaps in layers[0].AllResults.
        /// </summary>
        public List<int> GapIndexList {
            get { return this.gapIndexList; }
            set {
                this.gapIndexList = value;              
            }
        }

        /// <summary>
        /// True with more than one layer. With a single layer, true only when at least one NaN
        /// index has been recorded.
        /// </summary>
        public bool IsMultipleLayerOrNaN {
            get {
                if (this.layers.Count > 1) {
                    return true;
                } else {
                    return this.nanIndexList.Count > 0;
                }
            }
        }

        /// <summary>
        /// Chart templates of current provider.
        /// </summary>
        /// <value>
        ///  HDType        : H/L
        ///  Open          : Open
        ///  TN            : Last Tx
        ///  TxU           : Up Ticks
        ///  TxD           : Down Ticks
        ///  TxN           : No Change Ticks
        ///  Open-High     : Hi-O
        ///  Open-Low      : Lo-O
        ///  Close-High    : Hi-C
        ///  Close-Low     : Lo-C
        /// </value>
        public ChartTableTemplate Template {
            // Set by SetChartTableTemplate and reset to null by ClearChart.
            get { return ctTemplate; }
        }

        public int PrimaryLayerIndex {
            get { return primaryLayerIndex; }
        }

        /// <summary>
        /// Do Quote Plus Script command.
        /// </summary>
        /// <param name="name">parameter name</param>
        /// <param name="parms">parameters collection</param>
        public void DoCommand(string name, JContainer parms) {
            RoutedCommand command;
            // The name is upper-cased before lookup, so any casing of a key stored in upper case
            // finds it; for an unknown name TryGetValue leaves command null.
            ChartCommands.Commands.TryGetValue(name.ToUpper(), out command);
        }

        /// <summary>
        /// Set multi-chart symbol as the symbol parameter in layer.
        /// </summary>
        /// <param name="symbol">symbol of chart.</param>
        /// <param name="layerIndex">layer index</param>
        /// <param name="isFlexRealTime">isFlex and realTime to create symbols</param>
        /// <param name="enableTSE">chart support TSE (Time&Sales)</param>
        public string SetSymbol(string symbol, int layerIndex, bool isFlexRealTime, bool enableTSE) {
            // -1 stands for the primary layer. Any other index outside the list leaves every layer
            // as it was and returns null.
            if (layerIndex == -1) {
                layerIndex = primaryLayerIndex;
            }
            string primarySymbols = null;
            if (layerIndex >= 0 && layerIndex < layers.Count) {
                // Without flex real-time the stored symbol gets a leading "*", so "ABC" is written
                // as "*ABC".
                if (!isFlexRealTime) {
                    symbol = "*" + symbol;
                }
                // With enableTSE the layer's previous Symbols value is read before the overwrite
                // below and returned; otherwise the result stays null.
                if (enableTSE) {
                    primarySymbols = layers[layerIndex].Symbols;
                }
                layers[layerIndex].Symbols = symbol;
            }
            return primarySymbols;
        }

        /// <summary>
        /// Set panel's price axis position.
        /// </summary>
        /// <param name="layerIndex">layer index</param>
        /// <param name="panelIndex">panel index</param>
        /// <param name="priceAxisPosition">PriceAxisPositionFlags</param>
        public void SetPriceAxisPosition(int layerIndex, int panelIndex, PriceAxisPositionFlags priceAxisPosition) {
            // Bad layer or panel indexes are ignored. ChangeSymbolOfStudy and MoveToGroup call
            // this right after moving a panel and do not check the indexes themselves.
            if (layerIndex >= 0 && layerIndex < layers.Count) {
                ChartLayerViewModel layer = layers[layerIndex];
                if (panelIndex >= 0 && panelIndex < layer.Panels.Count) {
                    layer.Panels[panelIndex].PriceAxisPosition = priceAxisPosition;
                }
            }
        }

        /// <summary>
        /// Returns true only when the index is in range and differs from the current primary.
        /// Choosing the current primary again returns false and changes nothing.
        /// </summary>
        public bool SetPrimaryLayer(int layerIndex) {
            bool newPrimary = false;
            if ((layerIndex >= 0 && layerIndex < layers.Count) && primaryLayerIndex != layerIndex) {
                primaryLayerIndex = layerIndex;
                newPrimary = true;
            }
            return newPrimary;
        }

        /// <summary>
        /// Add group index with the key first.     
        /// </summary>
        /// <param name="layer">layer index</param>
        /// <param name="panel">panel index</param>
        public void AddGroupIndex(int layer, int panel) {
            // The new group is one above the largest group in use: values {0, 1, 1, 2} give group
            // 3.
            int groupIndex = groupIndexes.Select(item => item.Value).Max() + 1;
            SetGroupIndex(layer, panel, groupIndex);
        }

        /// <summary>
        /// Set group index.
        /// </summary>
        /// <param name="layerIndex">layer index</param>
        /// <param name="panelIndex">panel index</param>
        /// <param name="groupIndex">group index</param>
        public void SetGroupIndex(int layerIndex, int panelIndex, int groupIndex) {
            // Inserts or overwrites the group of one layer/panel key. Other groups, stack indexes
            // and label indexes are not touched, so callers such as AddLayer set those around this
            // call.
            try {
                int key = GetKeyOfGroup(layerIndex, panelIndex);
                if (groupIndexes.ContainsKey(key)) {
                    groupIndexes[key] = groupIndex;
                } else {
                    groupIndexes.Add(key, groupIndex);
                } 
            } catch(Exception e) {
                Console.WriteLine("[MultiLayer] SetGroupIndex => layer:{0}, panel:{1}, group:{2}, error:{3}", e.Message);
            }
        }

        /// <summary>
        /// Sets group, price-axis side and stack index of one existing panel in one step.
        /// Out-of-range indexes return before anything is written. Unlike MoveToGroup, no
        /// renumbering of other panels or groups follows.
        /// </summary>
        public void SetGroupSetting(int layerIndex, int panelIndex, int group, PriceAxisPositionFlags priceAxisPosition, int stackIndex) {
            if ((layerIndex < 0 || layerIndex >= layers.Count)
                    || (panelIndex < 0 || panelIndex >= layers[layerIndex].Panels.Count)) { return; }
                try {
                    SetGroupIndex(layerIndex, panelIndex, group);

                    ChartPanelViewModel panel = layers[layerIndex].Panels[panelIndex];
                    panel.PriceAxisPosition = priceAxisPosition;                  
                    panel.StackIndex = stackIndex;
                } catch (Exception e) {
                    Console.WriteLine("[MultiLayer] SetGroupSetting layer:{0}, panel:{1}, error:{3}", e.Message, layerIndex, panelIndex, group);
                }
        }

        /// <summary>
        /// Drops the panel's entry, then closes the gaps it leaves. Stack indexes in its former
        /// group become 0..n-1, group numbers are compacted, and keys of this layer and every later
        /// one are rebuilt from list positions. A key not in the dictionary ends in the catch
        /// block, which logs it.
        /// </summary>
        public void RemoveKeyFromGroup(int layer, int panel) {
            try {
                int key = GetKeyOfGroup(layer, panel);
                int groupIndex = groupIndexes[key];
                if (groupIndexes.ContainsKey(key)) { groupIndexes.Remove(key); }
                // Stacks are renumbered before UpdateGroupIndex because compaction can change
                // which number groupIndex refers to.
                UpdateStackIndexInGroup(groupIndex);
                UpdateGroupIndex();
                // Walks from this layer to the end, re-keying each layer's entries and rewriting
                // LayerIndex to its position.
                RearrangeLayerIndex(layer);                
            } catch (Exception e) {
                Console.WriteLine("[MultiLayer] RemoveKeyFromGroup layer:{0}, panel:{1}, error:{2}", layer, panel, e.Message);
            }
        }

        /// <summary>
        /// Check the group is empty.
        /// </summary>
        /// <param name="group">The group.</param>
        /// <returns>Bool value.</returns>
        public bool IsEmptyGroup(int group) {
            // True when no key maps to the group. This includes group numbers never used and
            // negative numbers.
            return groupIndexes.Where(item => item.Value == group).Count() == 0;
        }

        /// <summary>
        /// Gets the group.
        /// </summary>
        /// <param name="layerIndex">Index of the layer.</param>
        /// <param name="panelIndex">Index of the panel.</param>
        /// <returns>The <see cref="int"/>.</returns>
        public int GetGroupIndex(int layerIndex, int panelIndex) {
            // A layer/panel pair with no entry reports -1 rather than throwing.
            int key = GetKeyOfGroup(layerIndex, panelIndex);
            if (groupIndexes.ContainsKey(key)) {
                return groupIndexes[key];
            }
            // defult value is -1
            return -1;
        }

        /// <summary>
        /// Gets the key of group index.
        /// </summary>
        /// <param name="layerIndex">Index of the layer.</param>
        /// <param name="panelIndex">Index of the panel.</param>
        /// <returns>The key value.</returns>
        private int GetKeyOfGroup(int layerIndex, int panelIndex) {
            // Packs both indexes into one key, so layer 2, panel 3 becomes 2003. Panel indexes
            // must stay in 0..999 for KeyToLayer and KeyToPanel to recover them.
            return layerIndex * 1000 + panelIndex;
        }

        /// <summary>
        /// Gets the layer number by key
        /// </summary>
        /// <param name="key">The dictionary key.</param>
        /// <returns>Layer number.</returns>
        public int KeyToLayer(int key) {
            // Integer division reverses the packing: 2003 / 1000 = 2.
            return key / 1000;
        }

        /// <summary>
        /// Gets the panel number by key.
        /// </summary>
        /// <param name="key">The dictionary key.</param>
        /// <returns>Panel number.</returns>
        public int KeyToPanel(int key) {
            // The remainder is the panel: 2003 % 1000 = 3.
            return key % 1000;
        }

        /// <summary>
        /// Gets the next ChartPanelViewModel from the current key value.
        /// </summary>
        /// <param name="key">Current key.</param>
        /// <returns>ChartPanelViewModel.</returns>
        private ChartPanelViewModel GetPanelFromKey(int key) {
            // Returns null when the key names a layer or panel beyond the current lists, as a key
            // not yet renumbered after a removal can.
            int lyIndex = KeyToLayer(key);
            int panIndex = KeyToPanel(key);
            if (lyIndex < layers.Count && panIndex < layers[lyIndex].Panels.Count) {
                return layers[lyIndex].Panels[panIndex];
            }
            return null;
        }

        /// <summary>
        /// Set chart table template.
        /// </summary>   
        /// <param name="chartTableTemplate">Chart template.</param>
        public void SetChartTableTemplate(ChartTableTemplate chartTableTemplate) {
            ctTemplate = chartTableTemplate;
        }

        /// <summary>
        /// Check the bar width is the same as now.
        /// </summary>
        /// <param name="type">The width type.</param>
        /// <param name="width">The width value.</param>
        /// <param name="layerIndex">The layer.</param>
        /// <returns>Bool value.</returns>
        public bool CheckBarWidth(int type, int width, int layerIndex) {
            // True only when the layer has no pending width change (BarWidth equals
            // PendingBarWidth) and its current width type equals type.
            if (layerIndex >= 0 && layerIndex < layers.Count) {
                ChartLayerViewModel layer = layers[layerIndex];
                if (layer.BarWidth.Equals(layer.PendingBarWidth) && layer.BarWidth.WidthType == (BarWidthVal.BarWidthType)type) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Set bar width.
        /// </summary>
        /// <param name="type">The width type.</param>
        /// <param name="width">The width value.</param>
        /// <param name="layerIndex">The layer.</param>
        public void SetBarWidth(int type, int width, int layerIndex) {
            // Enum.IsDefined checks the raw int against the BarWidthType members, so an undefined
            // number such as 99 leaves the width unchanged.
            if (layerIndex >= 0 && layerIndex < layers.Count && Enum.IsDefined(typeof(BarWidthVal.BarWidthType), type)) {
                layers[layerIndex].BarWidth = new BarWidthVal((BarWidthVal.BarWidthType)type, width);
            }
        }

        /// <summary>
        /// Copies layer 0's type and width to every other layer. Layer 0 is left as it is, and with
        /// one layer nothing happens.
        /// </summary>
        public void SetBarWidthAll() {
            BarWidthVal mainWidth = Layer(0).BarWidth;
            for(int i = 1; i < layers.Count; i++) {
                SetBarWidth((int)mainWidth.WidthType, mainWidth.BarWidth, i);
            }
        }

        /// <summary>
        /// Applies one type and width to every layer, layer 0 included. An undefined type changes
        /// nothing.
        /// </summary>
        public void SetBarWidthAll(int type, int width) {
            if (Enum.IsDefined(typeof(BarWidthVal.BarWidthType), type)) {
                for(int i = 0; i < layers.Count; i++){                    
                    SetBarWidth(type, width, i);
                }
            }
        }

        /// <summary>
        /// Picks the width type from the first letter, ignoring case: d daily, w weekly, q
        /// quarterly, y yearly. An empty string or null returns at once. Unknown letters fall back
        /// to daily. The chosen type and width are then written to every layer.
        /// </summary>
        public void SetBarWidth(string type, int width) {
            if(string.IsNullOrEmpty(type)){ return; }
            BarWidthVal.BarWidthType widthType;
            switch(Char.ToLower(type[0])) {
                case 'd': widthType = BarWidthVal.BarWidthType.DAILY; break;
                case 'w': widthType = BarWidthVal.BarWidthType.WEEKLY; break;
                // "m" covers two types: a second letter "o" selects monthly ("Mo", "month"), and
                // anything else, a lone "m" included, selects minute.
                case 'm':
                    widthType = type.Length > 1 && Char.ToLower(type[1]) == 'o'
                        ? BarWidthVal.BarWidthType.MONTHLY
                        : BarWidthVal.BarWidthType.MINUTE; 
                    break;
                case 'q': widthType = BarWidthVal.BarWidthType.QUARTERLY; break;
                case 'y': widthType = BarWidthVal.BarWidthType.YEARLY; break;
                default: widthType = BarWidthVal.BarWidthType.DAILY; break;
            }
            for(int i = 0; i < layers.Count; i++) {
                layers[i].BarWidth = new BarWidthVal(widthType, width);
            }
        }

        /// <summary>
        /// Set panel's height.
        /// </summary>
        /// <param name="panel">panel list</param>
        public void SetPanelSize(int layerIndex, IList<double> list) {
            // Heights are matched by position and the shorter of the two lists wins: 3 heights on
            // a 2-panel layer set panels 0 and 1 only. A null list or a bad layer index changes
            // nothing.
            if (list == null) { return; }
            if (layerIndex >= 0 && layerIndex < layers.Count) {
                ChartLayerViewModel layer = layers[layerIndex];
                for (int i = 0; i < list.Count && i < layer.Panels.Count; i++) {
                    layer.Panels[i].Height = list[i];
                }
            }
        }

        /// <summary>
        /// Add layer.
        /// </summary>  
        /// <param name="groupIndex">Group index of this layer.</param>
        /// <returns>Index of the layer.</returns>
        public int AddLayer(CoreMain coreMain, int groupIndex) {
            // The new layer takes the next list position as its index. Its single panel gets
            // height 4, as in the constructor.
            int layerIndex = layers.Count;
            ChartLayerViewModel layer = new ChartLayerViewModel(coreMain, this, layerIndex);
            layer.AddPanel();
            layers.Add(layer);

            ChartPanelViewModel panel = layer.ActivePanel;
            panel.Height = 4;
            // Layer 0 gets a candle study. Any later layer gets a line study, recoloured by
            // SetFisrtStudyColor from the palette relative to earlier line layers.
            if (layerIndex > 0) {
                panel.AddStudy(new LineStudy(), false);
                SetFisrtStudyColor(layerIndex, layer.FirstStudy, null);
            } else {
                panel.AddStudy(new CandleStudy(), false);
            }

            // Stack and label indexes are taken before SetGroupIndex, so the new layer is not yet
            // counted in its own group's maximum. The emptiness check matters because the Max in
            // AddStackIndex and AddLabelIndex throws on an empty group. In an empty group, the new
            // panel keeps whatever stack and label values it already has.
            if (!IsEmptyGroup(groupIndex)) {
                AddStackIndex(layerIndex, 0, groupIndex);
                AddLabelIndex(layerIndex, groupIndex);
            }
            SetGroupIndex(layerIndex, 0, groupIndex);           
            return layerIndex;
        }

        /// <summary>
        /// One above the highest label in the group: labels 0 and 1 give 2. A layer with several
        /// panels in the group is counted once per panel, which does not change the maximum.
        /// </summary>
        private void AddLabelIndex(int layerIndex, int groupIndex) {
            int labelIndex = GetLayersByGroupIndex(groupIndex).Select(layer => layer.LabelIndex).Max();           
            layers[layerIndex].LabelIndex = labelIndex + 1;
        }

        /// <summary>
        /// One above the highest stack index in the group: stacks 0, 1, 2 give 3. Bad layer or
        /// panel indexes leave the panel untouched.
        /// </summary>
        private void AddStackIndex(int layerIndex, int panelIndex, int groupIndex) {
            if (layerIndex >= 0 && layerIndex < layers.Count && panelIndex >= 0 && panelIndex < layers[layerIndex].Panels.Count) {
                int stackIndex = GetPanelsByGroupIndex(groupIndex).Select(panel => panel.StackIndex).Max();               
                layers[layerIndex].Panels[panelIndex].StackIndex = stackIndex + 1;
            }
        }
        /// <summary>
        /// Works out what removing a whole group would take with it, without changing the chart.
        /// Every key in the group is listed. A key for a layer's panel 0 means the whole layer
        /// would go, so that layer's panels in other groups are listed too. Their groups are then
        /// checked for becoming empty. When done, removeGroups holds the group and every emptied
        /// group, and both lists come out sorted and without duplicates.
        /// </summary>
        public void GetRemoveGroupResponseByGroupIndex(int groupIndex, ref List<int> removeGroups, ref List<int> removeKeys) {
            try {

                List<int> removeGroupKeys = GetKeysByGroupIndex(groupIndex).OrderByDescending(item => item).ToList();
                // A group with no keys leaves both lists untouched.
                if (removeGroupKeys.Count > 0) {
                    List<int> checkEmptyGroup = new List<int>();

                    removeGroups.Add(groupIndex);
                    removeKeys.AddRange(removeGroupKeys);

                    // Panel 0 stands for the layer itself: keys {3001, 2000} yield layer 2 only.
                    List<int> removeLayers = (from item in removeGroupKeys where KeyToPanel(item) == 0 select KeyToLayer(item)).Distinct().ToList();
                    foreach (var removeLayer in removeLayers) {
                        ChartLayerViewModel layer = layers[removeLayer];
                        // Starting from 1 skips panel 0, which is already in this group. Only
                        // panels in other groups are added here, because panels in this group were
                        // listed above.
                        for (int i = 1; i < layer.Panels.Count; i++) {
                            int key = GetKeyOfGroup(removeLayer, i);
                            if (groupIndexes[key] != groupIndex) {
                                if (!removeKeys.Contains(key)) { removeKeys.Add(key); }
                                checkEmptyGroup.Add(groupIndexes[key]);
                            }
                        }
                    }
                    // A candidate group counts as emptied only when each of its keys is in
                    // removeKeys.
                    List<int> emptyGroups = GetEmptyGroups(checkEmptyGroup, removeKeys);
                    removeGroups.AddRange(emptyGroups);
                    // The ref parameters are reassigned, so the caller receives new sorted,
                    // distinct lists rather than the ones it passed in.
                    removeGroups = removeGroups.Distinct().OrderBy(item => item).ToList();
                    removeKeys = removeKeys.Distinct().OrderBy(item => item).ToList();
                }
            } catch (Exception e) {
                Console.WriteLine("[MultiLayer] GetRemoveGroupResponseByGroupIndex error:{0}", e.Message);
            }
        }

        /// <summary>
        /// Lists every panel key of the layer, then adds to removeGroups each group of those panels
        /// whose keys would all be gone. Keys already in removeKeys are not added twice, so results
        /// can build up over several calls. removeKeys is not sorted here.
        /// </summary>
        public void GetRemoveGroupResponseByLayerIndex(int layerIndex, ref List<int> removeGroups, ref List<int> removeKeys) {
            try {

                if (layerIndex >= 0 && layerIndex < layers.Count) {
                    List<int> removeGroupKeys = new List<int>();
                    ChartLayerViewModel layer = layers[layerIndex];
                    for (int i = 0; i < layer.Panels.Count; i++) {
                        int key = GetKeyOfGroup(layerIndex, i);
                        if (!removeKeys.Contains(key)) { removeKeys.Add(key); }
                        removeGroupKeys.Add(groupIndexes[key]);
                    }
                    List<int> emptyGroups = GetEmptyGroups(removeGroupKeys, removeKeys);
                    removeGroups.AddRange(emptyGroups);
                    removeGroups = removeGroups.Distinct().OrderBy(item => item).ToList();
                }
            } catch (Exception e) {
                Console.WriteLine("[MultiLayer] GetRemoveGroupResponseByLayerIndex error:{0}", e.Message);
            }
        }

        /// <summary>
        /// A non-overlay study fills its own panel, so that panel's key is listed. The same holds
        /// for each non-overlay sub-study, found by searching the layer's panels. Overlay studies
        /// add no key. Groups whose keys would all be gone are added to removeGroups.
        /// </summary>
        public void GetRemoveGroupResponseByStudy(int layerIndex, int panelIndex, int studyIndex, ref List<int> removeGroups, ref List<int> removeKeys) {
            try {

                if (layerIndex >= 0 && layerIndex < layers.Count) {
                    ChartLayerViewModel layer = layers[layerIndex];
                    if (panelIndex >= 0 && panelIndex < layer.Panels.Count) {
                        List<int> removeStudyPanelKeys = new List<int>();
                        int key = GetKeyOfGroup(layerIndex, panelIndex);
                        Study study = layer.Panels[panelIndex].MasterStudyGroup.Studies[studyIndex];
                        if (!study.IsOverlay) {
                            if (!removeKeys.Contains(key)) { removeKeys.Add(key); }
                            removeStudyPanelKeys.Add(groupIndexes[key]);
                        }
                        if (study.ListSubStudy != null && study.ListSubStudy.Count > 0) {
                            foreach (var subStudy in study.ListSubStudy) {
                                if (!subStudy.IsOverlay) {
                                    // Only the first panel found holding the sub-study is listed,
                                    // hence the break.
                                    for (int j = 0; j < layer.Panels.Count; j++) {
                                        if (layer.Panels[j].MasterStudyGroup.Studies.Contains(subStudy)) {
                                            key = GetKeyOfGroup(layerIndex, j);
                                            if (!removeKeys.Contains(key)) { removeKeys.Add(key); }
                                            removeStudyPanelKeys.Add(groupIndexes[key]);
                                            break;
                                        }
                                    }
                                }
                            }
                        }

                        List<int> emptyGroups = GetEmptyGroups(removeStudyPanelKeys, removeKeys);
                        removeGroups.AddRange(emptyGroups);
                        removeGroups = removeGroups.Distinct().OrderBy(item => item).ToList();
                    }
                }
            } catch (Exception e) {
                Console.WriteLine("[MultiLayers] GetRemoveGroupResponseByStudy error:{0}", e.Message);
            }
        }

        /// <summary>
        /// Collects keys of panels that moving the study to another layer would vacate. These are
        /// the study's own panel, unless it is panel 0, and, for an expert advisor, the panel of
        /// each sub-study found in panels 1 and up. Group numbers are not worked out here.
        /// </summary>
        public void GetRemoveGroupResponseByChangeSymbolOfStudy(int layerIndex, int panelIndex, int studyIndex, ref List<int> removeKeys) {
            if (layerIndex >= 0 && layerIndex < layers.Count) {
                ChartLayerViewModel layer = layers[layerIndex];
                if (panelIndex >= 0 && panelIndex < layer.Panels.Count) {
                    try {
                        if (panelIndex > 0) {
                            removeKeys.Add(GetKeyOfGroup(layerIndex, panelIndex));
                        }
                        Study study = layer.Panels[panelIndex].MasterStudyGroup.Studies[studyIndex];
                        if (study.IsExpertAdvisor && study.ListSubStudy != null && study.ListSubStudy.Count > 0) {
                            foreach (var subStudy in study.ListSubStudy) {
                                for (int i = 1; i < layer.Panels.Count; i++) {
                                    if (layer.Panels[i].MasterStudyGroup.Studies.IndexOf(subStudy) != -1) {
                                        int k = GetKeyOfGroup(layerIndex, i);
                                        // A panel already listed, for example one shared by two
                                        // sub-studies, is not added twice.
                                        if (removeKeys.Contains(k)) { break; }
                                        removeKeys.Add(k);
                                        break;
                                    }
                                }
                            }
                        }
                    } catch (Exception e) {
                        Console.WriteLine("[MultiLayer] GetRemoveGroupResponseByChangeSymbolOfStudy layer:{0}, panel:{1}, study:{2}, error:{3}", layerIndex, panelIndex, studyIndex, e.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Returns each distinct candidate group whose current keys are all in removeKeys. For
        /// example, group 2 with keys {1001, 2000} is returned only when both are listed. A
        /// candidate with no keys at all also qualifies, because nothing clears the flag.
        /// </summary>
        private List<int> GetEmptyGroups(List<int> checkEmptyGroup, List<int> removeKeys) {
            List<int> emptyGroups = new List<int>();
            checkEmptyGroup = checkEmptyGroup.Distinct().OrderBy(item => item).ToList();
            if (checkEmptyGroup.Count > 0) {
                foreach (var group in checkEmptyGroup) {
                    bool removed = true;
                    List<int> keys = GetKeysByGroupIndex(group);
                    foreach (var key in keys) {
                        if (!removeKeys.Contains(key)) { removed = false; break; }
                    }
                    if (removed) { emptyGroups.Add(group); }
                }
            }
            return emptyGroups;
        }

        /// <summary>
        /// One entry per key, so a layer with two panels in the group appears twice. Each key must
        /// name an existing layer.
        /// </summary>
        private List<ChartLayerViewModel> GetLayersByGroupIndex(int groupIndex) {
            return GetKeysByGroupIndex(groupIndex).Select(item => layers[KeyToLayer(item)]).ToList();
        }

        /// <summary>
        /// Each key must name an existing layer and panel, so this runs only on keys that match
        /// current positions.
        /// </summary>
        private List<ChartPanelViewModel> GetPanelsByGroupIndex(int groupIndex) {
            return GetKeysByGroupIndex(groupIndex).Select(item => layers[KeyToLayer(item)].Panels[KeyToPanel(item)]).ToList();
        }

        /// <summary>
        /// The order follows dictionary enumeration, not key order; callers that need an order sort
        /// the result themselves.
        /// </summary>
        private List<int> GetKeysByGroupIndex(int groupIndex) {
            List<int> keys = groupIndexes.Where(item => item.Value == groupIndex).Select(item => item.Key).ToList();
            return keys;
        }

        /// <summary>
        /// Get all panels key by a layer index.
        /// </summary>
        /// <param name="layerIndex">Layer index</param>       
        /// <returns>List.</returns>
        private List<int> GetAllKeysByLayerIndex(int layerIndex) {
            // Keys whose layer part equals layerIndex, ascending, so panel order is kept: {2003,
            // 2000, 2001} come back as 2000, 2001, 2003.
            List<int> keys = groupIndexes.Where(item => KeyToLayer(item.Key) == layerIndex).Select(item => item.Key).OrderBy(item => item).ToList();
            return keys;
        }

        /// <summary>
        /// Set price scale data
        /// </summary>
        public void SetPriceScale(int layerIndex, int panelIndex, PriceAxisDataModel data) {
            if (layerIndex >= 0 && layerIndex < layers.Count) {
                ChartLayerViewModel layer = layers[layerIndex];
                if (panelIndex >= 0 && panelIndex < layer.Panels.Count) {
                    layer.Panels[panelIndex].PriceAxis = data;
                }
            }
        }

        /// <summary>
        /// Add a study according to IQFeed.
        /// </summary>
        /// <param name="layerIndex">layer</param>
        /// <param name="type">Study Type</param>
        /// <param name="inputs">parameters</param>
        public void AddStudyIQ(int layerIndex, string type, JContainer inputs) {
            // Both a type and a non-empty "id" in the inputs are required. The id is recorded only
            // when StudyConverter returns a study, so an id whose creation failed can be tried
            // again.
            if (string.IsNullOrEmpty(type) || inputs == null) { return; }

            string id = inputs.Value<string>("id");
            if (string.IsNullOrEmpty(id)) { return; }
            if (layerIndex >= 0 && layerIndex < layers.Count && !_studies.TryGetValue(id, out Study study)) {
                study = StudyConverter.CreateStudy(type, inputs);
                if (study != null) {
                    _studies.Add(id, study);
                    // The created study goes to panel 0 of the layer, with no options or custom
                    // properties.
                    layers[layerIndex].AddStudy(0, study, null, null);
                }
            }
        }

        /// <summary>
        /// Makes a new built-in study from its command name, applies parameters and line styles,
        /// then hands it to the private AddStudy. Parameters are taken either as a StudyParameters
        /// of exactly the study's own parameter type, or as JSON deserialized into that type. Any
        /// other object, or a failed conversion, keeps the defaults and only logs.
        /// </summary>
        public void AddStudy(int layerIndex, int panelIndex, string name, object parms, List<StudyLineFullUpdate> lines, AddStudyOptions options, CustomProperties customProperties = null) {
            if (layerIndex >= 0 && layerIndex < layers.Count) {
                Study study = GetStudy(name);
                if(study != null) {
                    if (parms != null && study.Parameters != null) {
                        try {
                            StudyParameters studyParameter = null;
                            if (parms is StudyParameters) {
                                if (parms.GetType() == study.Parameters.GetType()) {
                                    studyParameter = (StudyParameters)parms;
                                }
                            } else if (parms is JContainer) {
                                studyParameter = (StudyParameters)JsonConvert.DeserializeObject(((JContainer)parms).Root.ToString(), study.Parameters.GetType());
                            }
                            if (studyParameter != null) {
                                study.Parameters = studyParameter;
                            }
                        } catch (Exception e) {
                            Console.WriteLine("Parameter error : " + e.Message);
                        }
                    }
                    // Line styles are matched to the study's lines by position, and extra entries
                    // are ignored. Empty down and light colours keep the study's own values.
                    if (lines != null) {
                        int i = 0;
                        foreach (var od in lines) {
                            if (i < study.Lines.Count) {
                                StudyLine line = study.Lines[i];
                                line.Color = od.Color.ToThemeColor();
                                if(od.DownColor != null && od.DownColor.Length > 0) {
                                    line.DownColor = od.DownColor.ToThemeColor();
                                }
                                if (od.LightColor != null && od.LightColor.Length > 0) {
                                    line.LightColor = od.LightColor.ToThemeColor();
                                }
                                if (od.DownLightColor != null && od.DownLightColor.Length > 0) {
                                    line.DownLightColor = od.DownLightColor.ToThemeColor();
                                }
                                line.PlotType = od.PlotType;
                                line.LineType = od.LineType;
                                line.Width = od.Width;
                                line.Opacity = od.Opacity;
                                if (line is HorizontalLine) {
                                    ((HorizontalLine)line).Value = od.HorizontalVal;
                                }
                            }
                            i++;
                        }
                        // Supplied lines turn AutoColor off unless customProperties marks them as
                        // the user's default. When no lines are given at all, AutoColor is turned
                        // on.
                        if (customProperties == null || (customProperties != null && !customProperties.UserDefault)) {
                            study.AutoColor = false;
                        }
                    } else {
                        study.AutoColor = true;
                    }
                    AddStudy(layerIndex, panelIndex, study, options, customProperties);
                }
            }
        }

        /// <summary>
        /// This overload turns AutoPeriod on for the default parameters. The overload above leaves
        /// AutoPeriod as the supplied parameters set it.
        /// </summary>
        public void AddStudy(int layerIndex, int panelIndex, string name, AddStudyOptions options,  CustomProperties customProperties = null) {
            Study study = GetStudy(name);
            if (study != null) {
                if (study.Parameters != null) {
                    study.Parameters.AutoPeriod = true;
                }
                AddStudy(layerIndex, panelIndex, study, options, customProperties);
            }
        }

        /// <summary>
        /// Primitive studies replace the panel's chart type, and overlays join the given panel. Any
        /// other study gets a new panel at the end of the layer, in a new group of its own, and
        /// panelIndex is not used for it.
        /// </summary>
        private void AddStudy(int layerIndex, int panelIndex, Study study, AddStudyOptions options, CustomProperties customProperties) {
            if (layerIndex >= 0 && layerIndex < layers.Count) {
                ChartLayerViewModel layer = layers[layerIndex];
                if (study.IsPrimitive) {
                    layer.ChangeChartType(panelIndex, study);
                } else {
                    if (study.IsOverlay) { // Overlay
                        layer.AddStudy(panelIndex, study, options, customProperties);
                    } else {  // New pannel
                        layer.AddPanel();
                        int lastIndex = layer.Panels.Count - 1;
                        // The group entry is written before layer.AddStudy, so the new panel
                        // already has a key when the study arrives.
                        AddGroupIndex(layerIndex, lastIndex);
                        layer.AddStudy(lastIndex, study, options, customProperties);
                    }
                }
            }
        }

        /// <summary>
        /// Change the chart type study in a panel.
        /// </summary>
        /// <param name="name">Study's name</param>
        /// <param name="parms">parameter</param>
        public void ChangeStudy(int layerIndex, int panelIndex, string name, object parms, bool autoColor = true) {
            if (layerIndex >= 0 && layerIndex < layers.Count) {
                if (string.IsNullOrWhiteSpace(name)) { return; }
                Study study;
                // The name is matched ignoring case, and unknown names give a bar study just like
                // "bar".
                switch (name.ToLower()) {
                    case "bar": study = new BarStudy(); break;
                    case "candle": study = new CandleStudy(); break;
                    case "ha": study = new HeikinAshiStudy(); break;
                    case "line": study = new LineStudy(); break;
                    case "renko": study = new RenkoStudy(); break;
                    case "kagi": study = new KagiStudy(); break;
                    case "linebreak": study = new LineBreakStudy(); break;
                    case "tns": study = new TimeAndSales(); break;
                    default: study = new BarStudy(); break;
                }

                // With autoColor, a primitive study on a later layer takes the colour of the
                // layer's current first study, so switching candle to line keeps that layer's
                // colour. On layer 0 only "line" is recoloured, to purple.
                if(study.IsPrimitive && autoColor) {
                    if(layerIndex > 0) {
                        SetFisrtStudyColor(layerIndex, study, GetFirstStudyColor(layerIndex).ToHexColor());
                    } else if(name.ToLower() == "line") {
                        SetFisrtStudyColor(layerIndex, study, ThemeColor.Purple.ToHexColor());
                    }
                }
                // Parameters are taken as in AddStudy: a StudyParameters of the same type, or JSON
                // deserialized into the study's parameter type. Failures keep the defaults and are
                // logged.
                if (study != null && parms != null) {
                    try {
                        StudyParameters studyParameter = null;
                        if (parms is StudyParameters) {
                            if (parms.GetType() == study.Parameters.GetType()) {
                                studyParameter = (StudyParameters)parms;
                            }
                        } else if (parms is JContainer) {
                            studyParameter = (StudyParameters)JsonConvert.DeserializeObject(((JContainer)parms).Root.ToString(), study.Parameters.GetType());
                        }
                        if (studyParameter != null) {
                            study.Parameters = studyParameter;
                        }
                    } catch (Exception e) {
                        Console.WriteLine("Parameter error : " + e.Message);
                    }
                }
                // The chart type is replaced even when no parameters were given.
                layers[layerIndex].ChangeChartType(panelIndex, study);

            }
        }

        /// <summary>
        /// Replaces the parameters of an existing study from JSON, restyles its lines and
        /// recalculates it. The new parameter object is also set on the study at the same index in
        /// every study group of the panel. A deserialization error is swallowed and the old
        /// parameters stay.
        /// </summary>
        public void EditStudy(int layerIndex, int panelIndex, int studyIndex, JContainer parms, List<StudyLineFullUpdate> lines) {
            if (layerIndex >= 0 && layerIndex < layers.Count) {
                ChartLayerViewModel layer = layers[layerIndex];
                if (panelIndex >= 0 && panelIndex < layer.Panels.Count) {
                    ChartPanelViewModel panel = layer.Panels[panelIndex];
                    StudyCollection studies = panel.MasterStudyGroup.Studies;
                    if (studies != null && studyIndex >= 0 && studyIndex < studies.Count) {
                        Study study = studies[studyIndex];
                        if (parms != null) {
                            try {
                                if (study.Parameters != null) {
                                    StudyParameters studyParameter = (StudyParameters)JsonConvert.DeserializeObject(((JToken)parms).Root.ToString(), study.Parameters.GetType());
                                    if (studyParameter != null) {
                                        // For multi-TSC parameters, the outgoing ExtraAspenSymbol
                                        // is stored as PreviousExtraAspenSymbol on the new object
                                        // before the swap, so the old value is still available
                                        // after it.
                                        if(study.Parameters is StudyMultipleTSCParameters) {
                                            ((StudyMultipleTSCParameters)studyParameter).PreviousExtraAspenSymbol = ((StudyMultipleTSCParameters)study.Parameters).ExtraAspenSymbol;
                                        }
                                        study.Parameters = studyParameter;                                        
                                        foreach(var group in panel.StudyGroups) {                                            
                                            if(group.Studies != null && studyIndex < group.Studies.Count) {
                                                group.Studies[studyIndex].Parameters = studyParameter;
                                            }
                                        }
                                    }
                                }
                            } catch (Exception) {
                            }
                        }
                        if (lines != null) {
                            int i = 0;
                            foreach (var od in lines) {                                
                                // Line styles are written to the study at studyIndex in
                                // StudyGroups[0], with lines matched by position.
                                Study pStudy = panel.StudyGroups[0].Studies[studyIndex];
                                if (i < pStudy.Lines.Count) {
                                    StudyLine line = pStudy.Lines[i];
                                    line.Color = od.Color.ToThemeColor();
                                    if (od.DownColor != null && od.DownColor.Length > 0) {
                                        line.DownColor = od.DownColor.ToThemeColor();
                                    }
                                    if (od.LightColor != null && od.LightColor.Length > 0) {
                                        line.LightColor = od.LightColor.ToThemeColor();
                                    }
                                    if (od.DownLightColor != null && od.DownLightColor.Length > 0) {
                                        line.DownLightColor = od.DownLightColor.ToThemeColor();
                                    }
                                    line.PlotType = od.PlotType;
                                    line.LineType = od.LineType;
                                    line.Width = od.Width;
                                    line.Opacity = od.Opacity;
                                    if (line is HorizontalLine) {
                                        ((HorizontalLine)line).Value = od.HorizontalVal;
                                    }
                                }
                                i++;
                            }
                        }
                        panel.CalculateStudy(study);
                        // Without TSE, editing a Renko, Kagi or line-break study also re-applies
                        // it as the panel's chart type, with editStudy set to true.
                        if (!layer.EnableTSE) {
                            if (study is RenkoStudy || study is KagiStudy || study is LineBreakStudy) {
                                layer.ChangeChartType(panelIndex, study, editStudy: true);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes the study, and removes its panel too when it held the last study. Group numbers
        /// are then compacted and this layer's keys re-keyed. UpdateKeyGroupIndex does this only
        /// when the layer's key count equals its panel count.
        /// </summary>
        public void RemoveStudy(int layerIndex, int panelIndex, int studyIndex) {
            try {
                if (layerIndex >= 0 && layerIndex < layers.Count) {
                    ChartLayerViewModel layer = layers[layerIndex];
                    if (panelIndex >= 0 && panelIndex < layer.Panels.Count) {
                        ChartPanelViewModel panel = layer.Panels[panelIndex];
                        panel.RemoveStudy(studyIndex);
                        if (panel.MasterStudyGroup.Studies.Count == 0) {
                            layer.RemovePanel(panel);
                        }
                    }
                    // This runs for any valid layer, even when the panel index was out of range
                    // and nothing was removed.
                    UpdateGroupIndex();
                    UpdateKeyGroupIndex(layerIndex);                 
                }
            } catch (Exception e) {
                Console.WriteLine("[MultiLayer] RemoveStudy layer:{0}, panel:{1}, study:{2}, error:{3}", layerIndex, panelIndex, studyIndex, e.Message);
            }
        }

        public void RemoveStudies(int layerIndex, int panelIndex, bool overlay) {
            if (layerIndex >= 0 && layerIndex < layers.Count) {
                layers[layerIndex].RemoveStudies(panelIndex, overlay);
            }
        }

        /// <summary>
        /// Change the symbol of the supplementary
        /// </summary>
        /// <param name="fromLayerIndex">The original layer index</param>
        /// <param name="fromPanelIndex">The original panel index.</param>///
        /// <param name="studyIndex">The study index</param>
        /// <param name="toLayerIndex">The target layer by group.</param>
        public void ChangeSymbolOfStudy(int fromLayerIndex, int fromPanelIndex, int studyIndex, int toLayerIndex) {
            // Moves a study to another layer and keeps its place in the group layout. The study's
            // group and axis side are noted, followers are collected, the study is removed from
            // the source layer and added to the target. The new target panel then takes the old
            // group number while other groups at or above it move up by one. Expert-advisor
            // sub-studies travel with it and get their old groups and axis sides back.
            if (fromLayerIndex != toLayerIndex && (fromLayerIndex >= 0 && fromLayerIndex < layers.Count) && (toLayerIndex >= 0 && toLayerIndex < layers.Count)) {
                ChartLayerViewModel fromLayer = layers[fromLayerIndex];
                if (fromPanelIndex >= 0 && fromPanelIndex < fromLayer.Panels.Count) {
                    ChartPanelViewModel fromPanel = fromLayer.Panels[fromPanelIndex];
                    StudyCollection fromStudies = fromPanel.MasterStudyGroup.Studies;
                    Study study = fromStudies[studyIndex];
                    List<Study> supportPlotStudies = new List<Study>();
                    // When a non-overlay study at index 0 moves, the other studies in its panel go
                    // along and are re-added to the target panel afterwards.
                    if (!study.IsOverlay && studyIndex == 0 && fromStudies.Count > 1) {
                        for (int j = 1; j < fromStudies.Count; j++) {
                            supportPlotStudies.Add(fromStudies[j]);
                        }
                    }

                    int currentGroup = GetGroupIndex(fromLayerIndex, fromPanelIndex);
                    var priceAxisPosition = fromPanel.PriceAxisPosition;
                    Dictionary<string, ChangeSymbolOfStudyOptions> subStudyDict = null;
                    List<Study> subStudyListTemp = null;
                    List<Study> subStudyForTarget = null;
                    AddStudyOptions studyOption = null;
                    // Each sub-study is searched for in the source layer. Non-overlay ones found
                    // have their group and axis recorded under their ToString() text, and a copy
                    // of every found one is queued for the target. Sub-studies not found in any
                    // panel go to subStudyListTemp.
                    if (study.IsExpertAdvisor && study.ListSubStudy != null && study.ListSubStudy.Count > 0) {                        
                        studyOption = new AddStudyOptions();
                        studyOption.AutoAddSubStudy = true;
                        studyOption.IsSubStudy = false;
                        subStudyDict = new Dictionary<string, ChangeSymbolOfStudyOptions>();
                        subStudyListTemp = new List<Study>();
                        subStudyForTarget = new List<Study>();
                        foreach (var subStudy in study.ListSubStudy) {
                            int subIndex = -1;
                            for(int i = 0; i < fromLayer.Panels.Count; i++) {
                                subIndex = fromLayer.Panels[i].MasterStudyGroup.Studies.IndexOf(subStudy);
                                if(subIndex != -1) {                                                                       
                                    if (!subStudy.IsOverlay) {
                                        ChangeSymbolOfStudyOptions options = new ChangeSymbolOfStudyOptions();
                                        options.GroupIndex = GetGroupIndex(fromLayerIndex, i);
                                        options.PriceAxisPosition = fromLayer[i].PriceAxisPosition;
                                        subStudyDict.Add(subStudy.ToString(), options);
                                    }                                    
                                    if (subStudy.ListSubStudy != null && subStudy.ListSubStudy.Count > 0) {
                                        for (int j = subStudy.ListSubStudy.Count - 1; j >= 0; j--) {
                                            Study niece = subStudy.ListSubStudy[j];
                                            // Nested sub-studies not shown in any panel of the
                                            // source layer are pruned from the sub-study's own
                                            // list before it is copied.
                                            if (fromLayer.Panels.Select(panel => panel.MasterStudyGroup.Studies).Where(studies => studies.Contains(niece)).Count() == 0) {
                                                subStudy.ListSubStudy.Remove(niece);
                                            }
                                        }
                                    }
                                    subStudyForTarget.Add(subStudy.Copy());
                                    break;
                                }
                            }                            
                            if (subIndex == -1) { subStudyListTemp.Add(subStudy); }
                        }
                    }
                    // The same study object is re-added after removal, with AutoColor and
                    // AutoPeriod turned off so the colours and period it already has are not
                    // recalculated on the target.
                    RemoveStudy(fromLayerIndex, fromPanelIndex, studyIndex);
                    study.AutoColor = false;
                    if(study.Parameters != null) { study.Parameters.AutoPeriod = false; }
                    study.ListSubStudy = subStudyForTarget;
                    AddStudy(toLayerIndex, 0, study, studyOption, null);

                    ChartLayerViewModel toLayer = layers[toLayerIndex];
                    // A non-overlay study was placed in a new last panel by AddStudy, so the last
                    // index names the moved panel.
                    int toPanelIndex = toLayer.Panels.Count - 1;
                    if (!study.IsOverlay) {
                        int toKey = GetKeyOfGroup(toLayerIndex, toPanelIndex);
                        // Say other panels use groups 0, 1, 2, the new panel got 3, and
                        // currentGroup is 1. Groups 1 and 2 become 2 and 3, the new panel then
                        // takes 1, and the numbers stay gap-free.
                        foreach (var key in groupIndexes.Where(item => item.Value >= currentGroup).Select(item => item.Key).ToList()) {
                            if (key != toKey) { groupIndexes[key]++; }
                        }
                        SetGroupIndex(toLayerIndex, toPanelIndex, currentGroup);
                        SetPriceAxisPosition(toLayerIndex, toPanelIndex, priceAxisPosition);
                    }
                    foreach (var subStudy in supportPlotStudies) {
                        AddStudy(toLayerIndex, toPanelIndex, subStudy, null, null);
                    }
                    // Each sub-study is located in the target layer. Sub-studies listed in
                    // subStudyListTemp are removed again. The others take back their recorded
                    // group, shifting the rest up the same way, and their recorded axis side.
                    // Overlays keep their placement.
                    if (study.IsExpertAdvisor && study.ListSubStudy != null && study.ListSubStudy.Count > 0 && subStudyDict != null) {
                        foreach (var subStudy in study.ListSubStudy) {
                            for (int i = 0; i < toLayer.Panels.Count; i++) {
                                int studyIdx = toLayer.Panels[i].MasterStudyGroup.Studies.IndexOf(subStudy);
                                if (studyIdx != -1) {
                                    if (subStudyListTemp.Contains(subStudy)) {
                                        RemoveStudy(toLayerIndex, i, studyIdx);
                                        break;
                                    } else {
                                        if (subStudy.IsOverlay) { break; }
                                        string subStudyDictKey = subStudy.ToString();
                                        KeyValuePair<string, ChangeSymbolOfStudyOptions> subStudyOption = subStudyDict.FirstOrDefault(item => item.Key.Equals(subStudyDictKey));
                                        // FirstOrDefault over a dictionary gives a pair with a
                                        // null Key when nothing matches, which this check catches.
                                        if (subStudyOption.Key == null || !subStudyOption.Key.Equals(subStudyDictKey)) { break; }
                                        int subStudyGroup = subStudyOption.Value.GroupIndex;
                                        int subStudyKey = GetKeyOfGroup(toLayerIndex, i);
                                        foreach ( var key in groupIndexes.Where(item => item.Value >= subStudyGroup).Select(item => item.Key).ToList() ) {
                                            if(key != subStudyKey) { groupIndexes[key]++; }
                                        }
                                        SetGroupIndex(toLayerIndex, i, subStudyGroup);
                                        SetPriceAxisPosition(toLayerIndex, i, subStudyOption.Value.PriceAxisPosition);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Closes the stack gap first: panels in the same group stacked above this one move down by
        /// one, so stacks 0, 1, 2, 3 with 1 removed become 0, 1, 2.
        /// </summary>
        public void RemovePanel(int layerIndex, int panelIndex) {
            try {
                if (layerIndex >= 0 && layerIndex < layers.Count) { 
                    int key = GetKeyOfGroup(layerIndex, panelIndex);
                    int groupIndex = groupIndexes[key];
                    DecreaseStackIndex(groupIndex, layers[layerIndex].Panels[panelIndex].StackIndex);
                    layers[layerIndex].RemovePanel(panelIndex);
                }
            } catch (Exception e) {
                Console.WriteLine("[MultiLayer] RemovePanel layer:{0}, panel:{1}, error:{2}", layerIndex, panelIndex, e.Message);
            }
        }

        /// <summary>
        /// Order matters here. The layer's keys are dropped and groups compacted while the layer is
        /// still in the list, because RemoveLayerFromGroups reads its panel count. Next, label and
        /// stack indexes are renumbered in every surviving group. Only then is the layer disposed
        /// and removed, and later layers are shifted down with their keys. Returns true when that
        /// shift found the primary layer and updated its index, which happens when the primary sat
        /// after the removed layer.
        /// </summary>
        public bool RemoveLayer(int layerIndex) {
            bool reBindPrimaryLayer = false;
            if (layerIndex >= 0 && layerIndex < layers.Count) {
                try {
                    RemoveLayerFromGroups(layerIndex);
                    foreach (int groupIndex in groupIndexes.Select(item => item.Value).Distinct().OrderByDescending(item => item).ToList()) {
                        if (!IsEmptyGroup(groupIndex)) {
                            UpdateLabelIndexInGroup(groupIndex);
                            UpdateStackIndexInGroup(groupIndex);
                        }
                    }
                    
                    if (layerIndex >= 0 && layerIndex < layers.Count) {
                        layers[layerIndex].Dispose();
                        layers.RemoveAt(layerIndex);                        
                    }
                    if(RearrangeLayerIndex(layerIndex)) {
                        reBindPrimaryLayer = true;
                    }                    
                } catch (Exception e) {
                    Console.WriteLine("[MultiLayer] RemoveLayer {0} error:{1}", layerIndex, e.Message);
                }
            }
            return reBindPrimaryLayer;
        }

        public bool RemoveGroup(int groupIndex) {
            bool reBindPrimaryLayer = false;
            try {
                List<int> removeGroupKeys = GetKeysByGroupIndex(groupIndex).OrderByDescending(item => item).ToList();
                // Keys were sorted in descending order, and Distinct keeps first occurrences, so
                // layers come out highest first and removing one does not shift the index of the
                // next.
                List<int> removeLayers = (from item in removeGroupKeys where KeyToPanel(item) == 0 select KeyToLayer(item)).Distinct().ToList();
                List<int> removePanels = (from item in removeGroupKeys where KeyToPanel(item) != 0 select item).ToList();
                if (removeLayers.Count > 0) {
                    foreach (var layerIndex in removeLayers) {
                        // Panels of a layer being removed are dropped from the panel list, because
                        // removing the layer takes them along.
                        removePanels.RemoveAll(item => KeyToLayer(item) == layerIndex);
                        // RemoveLayer comes first in the || so it runs on every pass; the other
                        // order would stop calling it once the flag became true.
                        reBindPrimaryLayer = RemoveLayer(layerIndex) || reBindPrimaryLayer;                        
                    }
                }
                if (removePanels.Count > 0) {
                    foreach(var panelKey in removePanels) {
                        int removeLayerIndex = KeyToLayer(panelKey);
                        int removePanelIndex = KeyToPanel(panelKey);
                        layers[removeLayerIndex].RemovePanel(removePanelIndex);
                    }
                }
            } catch (Exception e) {
                Console.WriteLine("[MultiLayer] RemoveGroup {0} error:{1}", groupIndex, e.Message);
            }
            return reBindPrimaryLayer;
        }

        /// <summary>
        /// Removes every layer except the primary. The primary then gets no gaps, a candle chart,
        /// its first panel active, and its time-series adjustments and NaN list cleared. Finally
        /// every panel of layer 0 gets a right-side price axis. Returns false only when an
        /// exception was caught.
        /// </summary>
        public bool RemoveNonPrimary() {
            try {
                if (Layers.Count > 1) {
                    // Going downward means each removal leaves lower indexes where they were.
                    // RemoveLayer ignores an index equal to Count.
                    for (int i = layers.Count; i >= 0; i--) {
                        if (i != primaryLayerIndex) {
                            RemoveLayer(i);
                        }
                    }
                    ChartLayerViewModel firstLayer = layers[primaryLayerIndex];
                    firstLayer.NoGaps = true;
                    // A first study not named "Candlesticks" is replaced by a candle study without
                    // auto colouring. An existing one has its default colours restored instead.
                    if (!firstLayer.FirstStudy.Name.Equals("Candlesticks")) {
                        ChangeStudy(firstLayer.LayerIndex, 0, "candle", null, false);
                    } else {
                        ReSetFisrtStudyColor(firstLayer.LayerIndex);
                    }
                    firstLayer.ActivePanel = firstLayer.Panels[0];
                    firstLayer.RemoveTimeSeriesIndexes.Clear();
                    firstLayer.AddTimeSeriesValues.Clear();
                    NaNIndexList.Clear();
                }
                // Once the other layers are gone the primary is at position 0, so layers[0] is
                // that layer.
                ChartLayerViewModel lastLayer = layers[0];
                for (int i = 0; i < lastLayer.Panels.Count; i++) {
                    lastLayer.Panels[i].PriceAxisPosition = PriceAxisPositionFlags.RIGHT;
                }
                return true;
            } catch (Exception e) {                
                Console.WriteLine("[MultiLayer] RemoveNonPrimary error:{0}", e.Message);
                return false;
            }
        }

        /// <summary>
        /// Update group index value.
        /// </summary>
        private void UpdateGroupIndex() {
            // Compacts group numbers to 0..n-1 and keeps their order: groups {0, 2, 5} become {0,
            // 1, 2}. The test Max >= Count finds any gap, because n distinct non-negative numbers
            // fill 0..n-1 only when there is none.
            List<int> rawGroupIndex = groupIndexes.Select(item => item.Value).Distinct().OrderBy(item => item).ToList();
            if (rawGroupIndex.Max() >= rawGroupIndex.Count) {
                int value = 0;
                foreach (var group in rawGroupIndex) {
                    if (group > value) {
                        // Renumbering in ascending order never merges groups: 2 becomes 1 before 5
                        // becomes 2, so each target number is already free.
                        foreach (var key in GetKeysByGroupIndex(group)) { groupIndexes[key] = value; }
                    }
                    value += 1;
                }
            }
        }

        /// <summary>
        /// Update StackIndex value in a group.
        /// </summary>
        /// <param name="group"></param>
        private void UpdateStackIndexInGroup(int group) {
            // Renumbers the group's stack order to 0..n-1 and keeps the relative order: stacks 0,
            // 2, 7 become 0, 1, 2.
            List<ChartPanelViewModel> panels = GetPanelsByGroupIndex(group).OrderBy(item => item.StackIndex).ToList();
            int value = 0;
            foreach(ChartPanelViewModel panel in panels) {
                panel.StackIndex = value++;                
            }
        }

        /// <summary>
        /// Update LabelIndex value in a group.
        /// </summary>
        /// <param name="group"></param>
        private void UpdateLabelIndexInGroup(int group) {
            // This local list hides the layers field. It holds the group's layers ordered by
            // label, and they are renumbered from 0 in that order.
            List<ChartLayerViewModel> layers = GetLayersByGroupIndex(group).OrderBy(item => item.LabelIndex).ToList();
            int value = 0;
            foreach(ChartLayerViewModel layer in layers) {
                layer.LabelIndex = value++;
            }
        }

        /// <summary>
        /// Remove key-value from the dictionary.
        /// </summary>
        /// <param name="layerIndex">Index of the layer.</param>       
        private void RemoveLayerFromGroups(int layerIndex) {
            // Removes keys layerIndex*1000 + 0 up to the panel count minus 1, so it has to run
            // while the layer is still in the list. Groups are compacted afterwards.
            if (layerIndex >= 0 && layerIndex < layers.Count) {
                ChartLayerViewModel layer = layers[layerIndex];
                for (int i = 0; i < layer.Panels.Count; i++) {
                    int key = GetKeyOfGroup(layerIndex, i);
                    groupIndexes.Remove(key);
                }
                UpdateGroupIndex();
            }
        }

        /// <summary>
        /// Each panel in the group stacked above stackIndex moves down by one; the panel at
        /// stackIndex itself is not changed.
        /// </summary>
        private void DecreaseStackIndex(int group, int stackIndex) {
            foreach(var panel in groupIndexes.Where(item => item.Value == group).Select(item => GetPanelFromKey(item.Key)).Where(panel => panel.StackIndex > stackIndex).ToList()) {
                panel.StackIndex--;
            }
        }

        /// <summary>
        /// Swaps two layers in the list and rewrites both LayerIndex values. groupIndexes keys and
        /// primaryLayerIndex are not changed here.
        /// </summary>
        public void SwapLayer(int fromIndex, int toIndex) {
            if (fromIndex != toIndex && fromIndex >= 0 && fromIndex < layers.Count && toIndex >= 0 && toIndex < layers.Count) {
                ChartLayerViewModel swap = layers[toIndex];
                layers[toIndex] = layers[fromIndex];
                layers[toIndex].LayerIndex = toIndex;
                layers[fromIndex] = swap;
                layers[fromIndex].LayerIndex = fromIndex;
            }
        }

        /// <summary>
        /// Bring the panel to the front.
        /// </summary>
        /// <param name="layerIndex">The index of the layer.</param>
        /// <param name="panelIndex">The index of the panel.</param>
        /// <returns>Bool</returns>
        public bool BringToFront(int layerIndex, int panelIndex) {
            // Puts the panel on top of its group's stack (count - 1) and packs the others below it
            // in their old order: A0 B1 C2 with A brought forward become B0 C1 A2. Returns true
            // only when the panel was not already on top.
            bool result = false;
            
            try {
                if (layerIndex >= 0 && layerIndex < layers.Count) {
                    ChartLayerViewModel layer = layers[layerIndex];
                    if (panelIndex >= 0 && panelIndex < layer.Panels.Count) {
                        ChartPanelViewModel panel = layer.Panels[panelIndex];
                        int group = groupIndexes[GetKeyOfGroup(layerIndex, panelIndex)];

                        List<ChartPanelViewModel> panels = GetPanelsByGroupIndex(group).OrderBy(item => item.StackIndex).ToList();
                        int topIndex = panels.Count - 1;

                        if (panel.StackIndex != topIndex) {
                            result = true;
                            panel.StackIndex = topIndex;
                            int i = 0;
                            foreach (var item in panels) {
                                if (item != panel) { item.StackIndex = i++; }
                            }
                        }
                    }
                }
            } catch (Exception e) {
                Console.WriteLine("[MultiLayer] BringToFront => layer:{0}, panel:{1}, error:{2}", layerIndex, panelIndex, e.Message);
            }

            return result;
        }

        /// <summary>
        /// Chage StackIndex in a group.
        /// </summary>
        public void ChangeStack(int layerIndex, int panelIndex, int newIndex) {
            // Moves a panel to stack position newIndex in its group and shifts the panels in
            // between by one. From 3 to 1, panels at 1 and 2 become 2 and 3. From 1 to 3, panels
            // at 2 and 3 become 1 and 2. Panel 0 of a layer is never moved here, because
            // panelIndex must be above 0.
            if (layerIndex >= 0 && layerIndex < layers.Count) {
                ChartLayerViewModel layer = layers[layerIndex];
                if (panelIndex > 0 && panelIndex < layer.Panels.Count) {
                    ChartPanelViewModel panel = layer.Panels[panelIndex];
                    int old = panel.StackIndex;
                    if(old != newIndex) {
                        int group = groupIndexes[GetKeyOfGroup(layerIndex, panelIndex)];
                        int mode, start, end;
                        if (old > newIndex) {
                            mode = 1;
                            start = newIndex;
                            end = old;
                        } else {
                            mode = -1;
                            start = old;
                            end = newIndex;
                        }
                        foreach (ChartPanelViewModel item in groupIndexes.Where(item => item.Value == group).Select(item => GetPanelFromKey(item.Key)).Where(item => item != panel && item.StackIndex >= start && item.StackIndex <= end).ToList()) {
                            item.StackIndex += mode;
                        }
                        panel.StackIndex = newIndex;
                    }                  
                }
            }
        }

        /// <summary>
        /// Re-keys a layer's entries after its position or panel order changed. The layer's stored
        /// LayerIndex names the old keys, which are taken in ascending order and given keys for
        /// panels 0..n-1 at the current position. Nothing changes unless the old key count equals
        /// the panel count. A layer now at position 1 with LayerIndex 2 and keys 2000, 2001 gets
        /// 1000 and 1001 with the same groups.
        /// </summary>
        public void UpdateKeyGroupIndex(int layerIndex) {
            try {
                List<int> oldKeys = GetAllKeysByLayerIndex(layers[layerIndex].LayerIndex);
                if (oldKeys.Count == layers[layerIndex].Panels.Count) {
                    int i = 0;
                    foreach (var oldKey in oldKeys) {
                        int groupIndex = groupIndexes[oldKey];
                        int newKey = GetKeyOfGroup(layerIndex, i++);
                        if (newKey != oldKey) {
                            // The old key is removed before the new one is written, so a key
                            // reused within the same layer is not lost.
                            groupIndexes.Remove(oldKey);
                            groupIndexes[newKey] = groupIndex;
                        }
                    }
                }
            } catch (Exception e) {
                Console.WriteLine("[MultiLayer] UpdateKeyGroupIndex of layer:{0} error:{1}", layerIndex, e.Message);
            }
        }

        /// <summary>
        /// Rearrange layer's name.
        /// </summary>
        /// <param name="startIndex">Start index of the layer's list</param> 
        public bool RearrangeLayerIndex(int startIndex) {
            bool primaryFound = false;
            for (int i = startIndex; i < layers.Count; i++) {
                // Keys are rebuilt before LayerIndex is overwritten, because UpdateKeyGroupIndex
                // reads the old LayerIndex to find them. Walking upward moves each layer into key
                // space the one before it already left.
                UpdateKeyGroupIndex(i);
                if (layers[i].LayerIndex == primaryLayerIndex) {
                    primaryLayerIndex = i;
                    primaryFound = true;
                }
                layers[i].LayerIndex = i;
            }
            return primaryFound;
        }

        /// <summary>
        /// MoveToPanelUp.(Swap)
        /// </summary>
        /// <param name="layerIndex">Layer's index</param>
        /// <param name="panel">Panel index</param>
        public void MovePanelUp(int layerIndex, int panel) {
            if (layerIndex >= 0 && layerIndex < layers.Count) {
                layers[layerIndex].MovePanelUp(panel);
            }
        }

        /// <summary>
        /// MoveToPanelDown.(Swap)
        /// </summary>
        /// <param name="layerIndex">Layer's index</param>
        /// <param name="panel">Panel index</param>
        public void MovePanelDown(int layerIndex, int panel) {
            if (layerIndex >= 0 && layerIndex < layers.Count) {
                layers[layerIndex].MovePanelDown(panel);
            }
        }

        /// <summary>
        /// MoveGroupUp.(Swap)
        /// </summary>
        /// <param name="groupIndex">Target group index</param>     
        public void MoveGroupUp(int groupIndex) {
            // Swaps this group's number with the previous one, so 2 and 1 trade places. Both key
            // lists are captured before writing, so the second loop does not pick up keys just
            // moved.
            int previousGroupIdx = groupIndex - 1;
            List<int> groupKeys = groupIndexes.Where(item => item.Value == groupIndex).Select(item => item.Key).ToList();
            List<int> previousGroupKeys = groupIndexes.Where(item => item.Value == previousGroupIdx).Select(item => item.Key).ToList();
            foreach (var key in groupKeys) {
                groupIndexes[key] = previousGroupIdx;
            }
            foreach (var key in previousGroupKeys) {
                groupIndexes[key] = groupIndex;
            }
        }

        /// <summary>
        /// MoveGroupDown.(Swap)
        /// </summary>
        /// <param name="groupIndex">Target group index</param>  
        public void MoveGroupDown(int groupIndex) {
            // Swaps this group's number with the next one. Both key lists are captured first, for
            // the same reason as in MoveGroupUp.
            int nextGroupIdx = groupIndex + 1;
            List<int> groupKeys = groupIndexes.Where(item => item.Value == groupIndex).Select(item => item.Key).ToList();
            List<int> nextGroupKeys = groupIndexes.Where(item => item.Value == nextGroupIdx).Select(item => item.Key).ToList();
            foreach (var key in groupKeys) { groupIndexes[key] = nextGroupIdx; }
            foreach (var key in nextGroupKeys) { groupIndexes[key] = groupIndex; }
        }

        /// <summary>
        /// With isNewGroup, the panel starts a new group at toGroupIndex with stack 0, and
        /// toGroupIndex is freed by shifting groups up. Otherwise it joins the existing group on
        /// top of its stack and, when it is a layer's panel 0, after that group's labels.
        /// Afterwards the key is written, groups are compacted, the old group's stacks are closed
        /// up, and the axis side is applied.
        /// </summary>
        public void MoveToGroup(int layerIndex, int panelIndex, int toGroupIndex, bool isNewGroup, PriceAxisPositionFlags priceAxisPosition) {
            if (layerIndex >= 0 && layerIndex < layers.Count) {
                ChartLayerViewModel layer = layers[layerIndex];
                if (panelIndex >= 0 && panelIndex < layer.Panels.Count) {
                    try {
                        int key = GetKeyOfGroup(layerIndex, panelIndex);
                        int fromGroupIndex = groupIndexes[key];

                        if (isNewGroup) {                          
                            layer.Panels[panelIndex].StackIndex = 0;
                            if (panelIndex == 0) {
                                layer.LabelIndex = 0;
                            }
                                // Increase group index.
                                for (int group = groupIndexes.Select(item => item.Value).Max(); group >= toGroupIndex; group--) {
                                int newGroupIndex = group + 1;
                                foreach (var oldKey in GetKeysByGroupIndex(group)) { groupIndexes[oldKey] = newGroupIndex; }
                            }
                        } else if (fromGroupIndex != toGroupIndex) {
                            // Max over the target group throws when it has no members, and the
                            // catch below then logs it.
                            layers[layerIndex].Panels[panelIndex].StackIndex = GetPanelsByGroupIndex(toGroupIndex).Select(item => item.StackIndex).Max() + 1;
                            if (panelIndex == 0) {
                                    layer.LabelIndex = GetLayersByGroupIndex(toGroupIndex).Select(item => item.LabelIndex).Max() + 1;
                            }
                        }
                        groupIndexes[key] = toGroupIndex;
                        UpdateGroupIndex();
                        UpdateStackIndexInGroup(fromGroupIndex);
                        SetPriceAxisPosition(layerIndex, panelIndex, priceAxisPosition);
                    } catch(Exception e) {
                        Console.WriteLine("[MultiLayer] MoveToGroup layer:{0}, panel:{1}, to group:{2}, error:{3}", layerIndex, panelIndex, toGroupIndex, e.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Clear all layers' information.
        /// </summary>
        /// <param name="remainFirstStudy">remains the first study.</param>
        /// <param name="resetToDefault">Resets to default values, including price axis and add candlebar study.</param>
        public void ClearChart(bool remainFirstStudy, bool resetToDefault, bool remainTrendlineAndDrawing) {
            // Removes every non-primary layer and strips the primary back to its first panel. The
            // remaining layer becomes layer 0 in group 0. remainFirstStudy keeps the primary's
            // first study, and remainTrendlineAndDrawing keeps trend lines and drawings on first
            // panels. With resetToDefault, the axis goes to the right, a candle study is added and
            // the first panel becomes active.
            if (layers != null && layers.Count > 0) {
                ctTemplate = null;

                // Going from the end means RemoveAt never shifts a layer not yet visited. Each
                // removal before the primary lowers primaryLayerIndex by one, so primary 2 becomes
                // 1 after layer 1 goes and the comparison keeps naming the same layer.
                for (int i = layers.Count - 1; i >= 0; i--) {
                    ChartLayerViewModel layer = layers[i];
                    if (layer.Panels == null || layer.Panels.Count == 0) { return; }
                    if (i != primaryLayerIndex || !remainFirstStudy) {
                        layer.Panels[0].RemoveAllStudies();
                    } else if (remainFirstStudy) {
                        layer.Panels[0].RemoveStudies();
                    }
                    if(!remainTrendlineAndDrawing) {
                        layer.Panels[0].Trend.RemoveAll();
                        layer.Panels[0].DrawObject.Clear();
                    }
                    layer.Panels[0].StackIndex = 0;
                    layer.LabelIndex = 0;
                    // Panels are removed from the last down to index 1, so indexes stay valid and
                    // panel 0 remains.
                    for (int j = layer.Panels.Count - 1; j > 0; j--) {
                        layer.RemovePanel(layer.Panels[j]);
                    }
                    if (i != primaryLayerIndex) {
                        layer.RemoveSymbols();
                        layer.Dispose();
                        layer = null;
                        layers.RemoveAt(i);
                        if (i <= primaryLayerIndex) {
                            primaryLayerIndex--;
                        }
                    } else {
                        layer.LabelIndex = 0;
                        layer.Panels[0].StackIndex = 0;
                        layer.NoGaps = true;
                        layer.RemoveTimeSeriesIndexes.Clear();
                        layer.AddTimeSeriesValues.Clear();
                    }
                }
                ChartLayerViewModel lastLayer = layers[0];
                lastLayer.LabelIndex = 0;
                lastLayer.LayerIndex = 0;

                NaNIndexList.Clear();
                primaryLayerIndex = 0;
                // The group map goes back to the single entry key 0 in group 0, as set up by the
                // constructor.
                groupIndexes.Clear();
                groupIndexes.Add(0, 0);

                if (resetToDefault) {
                    lastLayer.Panels[0].PriceAxisPosition = PriceAxisPositionFlags.RIGHT;
                    // add candlebar type study
                    lastLayer.Panels[0].AddStudy(new CandleStudy(), false);
                    lastLayer.ActivePanel = lastLayer.Panels[0];
                }
            }
        }

        public void ClearGroupIndexes() {
            groupIndexes.Clear();
        }

        /// <summary>
        /// ClearChart has already disposed the non-primary layers; this loop disposes what is left.
        /// layers becomes null, so the chart cannot be used after Dispose.
        /// </summary>
        public void Dispose() {
            ClearChart(false, false, false);
            if (layers != null) {
                for (int i = 0; i < layers.Count; i++) {
                    layers[i].Dispose();
                }
                layers.Clear();
                layers = null;
            }
        }

        #region static methods

        /// <summary>
        /// Color picker.
        /// Rotate colors by default. 
        /// </summary>
        private ThemeColor GetFirstStudyColor(int layerIndex) {
            // Returns the colour that marks a layer: the line colour for a line study, otherwise
            // the up colour. The first matching type test wins. Unrecognised types fall back to
            // IBCandleUp.
            Study firstStudy = layers[layerIndex].FirstStudy;
            if (firstStudy is LineStudy) {
                return firstStudy.Line.Color;
            } else if (firstStudy is CandleStudy) {
                return (firstStudy as CandleStudy).UpColor;
            } else if (firstStudy is HeikinAshiStudy) {
                return (firstStudy as HeikinAshiStudy).UpColor;
            } else if (firstStudy is BarStudy) {
                return (firstStudy as BarStudy).UpColor;
            }           
            return ThemeColor.IBCandleUp;
        }

        /// <summary>
        /// Paints a layer's first study in a single colour (up and down, plus shadow for candles).
        /// An explicit chartColor wins. Otherwise the palette entry after the colour of the last
        /// earlier layer of the same study kind is taken, wrapping at the end: entry 2 of 6 leads
        /// to 3, entry 5 to 0. If that colour is already used earlier, GetNextColor picks another.
        /// Without an earlier layer of that kind, palette entry 0 is used.
        /// </summary>
        private void SetFisrtStudyColor(int layerIndex, Study firstStudy, string chartColor = null) {
            CandleStudyColors candleColors = new CandleStudyColors();
            ThemeColor color = candleColors[0];
            int count, i;
            if (chartColor != null) {
                color = chartColor.ToThemeColor();
            } else {
                List<ThemeColor> upColors = new List<ThemeColor>();
                if (firstStudy is CandleStudy) {
                    upColors = layers.Where(layer => layer.LayerIndex < layerIndex && layer.FirstStudy is CandleStudy).Select(layer => (layer.FirstStudy as CandleStudy).UpColor).ToList();
                } else if (firstStudy is BarStudy) {
                    upColors = layers.Where(layer => layer.LayerIndex < layerIndex && layer.FirstStudy is BarStudy).Select(layer => (layer.FirstStudy as BarStudy).UpColor).ToList();
                } else if (firstStudy is LineStudy) {
                    upColors = layers.Where(layer => layer.LayerIndex < layerIndex && layer.FirstStudy is LineStudy).Select(layer => (layer.FirstStudy as LineStudy).Line.Color).ToList();
                }

                if (upColors.Count > 0) {
                    ThemeColor lastLayerColor = upColors.Last();

                    for (count = candleColors.Count, i = 0; i < count; i++) {
                        if (lastLayerColor == candleColors[i]) {
                            color = candleColors[(i + 1) % count];
                            break;
                        }
                    }
                    if (upColors.Contains(color)) {
                        color = candleColors.GetNextColor(upColors, color);
                    }
                }               
            }

            if (firstStudy is CandleStudy) {
                (firstStudy as CandleStudy).ShadowColor = (firstStudy as CandleStudy).UpColor = (firstStudy as CandleStudy).DownColor = color;
            } else if(firstStudy is BarStudy) {
                (firstStudy as BarStudy).UpColor = (firstStudy as BarStudy).DownColor = color;
            } else if (firstStudy is LineStudy) {
                firstStudy.Line.Color = firstStudy.Line.DownColor = color;
            }
        }

        /// <summary>
        /// Restores fixed default colours by study kind. HeikinAshi is tested before Candle, and
        /// the first matching is-test wins, so it gets its own branch.
        /// </summary>
        private void ReSetFisrtStudyColor(int layerIndex) {
            Study firstStudy = layers[layerIndex].FirstStudy;
            if (firstStudy is HeikinAshiStudy) {
                (firstStudy as HeikinAshiStudy).ShadowColor = ThemeColor.Black;
                (firstStudy as HeikinAshiStudy).UpColor = ThemeColor.Green;
                (firstStudy as HeikinAshiStudy).DownColor = ThemeColor.Red;
            } else if (firstStudy is CandleStudy) {
                ((CandleStudy)firstStudy).Lines[0].Color = ThemeColor.Purple;
                ((CandleStudy)firstStudy).Lines[1].Color = ((CandleStudy)firstStudy).Lines[2].Color = ThemeColor.White;
                ((CandleStudy)firstStudy).Lines[3].Color = ThemeColor.Yellow;
            } else if (firstStudy is BarStudy) {
                (firstStudy as BarStudy).UpColor = (firstStudy as BarStudy).DownColor = ThemeColor.White;
            } else if (firstStudy is LineStudy) {
                firstStudy.Line.Color = ThemeColor.IBCandleUp;
            }
        }

        /// <summary>
        /// Recolours the layer's current first study. A null chartColor picks the next palette
        /// colour, as in the private overload.
        /// </summary>
        public void SetFisrtStudyColor(int layerIndex, string chartColor) {
            Study firstStudy = layers[layerIndex].FirstStudy;
            SetFisrtStudyColor(layerIndex, firstStudy, chartColor);           
        }

        /// <summary>
        /// Get the whole list of overlay category's MenuItem.
        /// </summary>
        /// <returns>The MenuItem list.</returns>
        public static IEnumerable<MenuItem> GetOverlayMenu() {
            return ChartMenus.OverlayMenu;
        }

        /// <summary>
        /// Get the whole list of indicator category's MenuItem.
        /// </summary>
        /// <returns>The MenuItem list.</returns>
        public static IEnumerable<MenuItem> GetIndicatorMenu() {
            return ChartMenus.IndicatorMenu;
        }

        /// <summary>
        /// Get the whole list of the system category's MenuItem.
        /// </summary>
        /// <returns>The MenuItem list.</returns>
        public static IEnumerable<MenuItem> GetSignalMenu() {
            return ChartMenus.SignalMenu;
        }

        /// <summary>
        /// Get a built-in study by name.
        /// </summary>
        /// <param name="name">The command name.</param>
        /// <returns>Study.</returns>
        public Study GetStudy(string name) {
            // Looks up the upper-cased name in StudyCommands. When the command's OwnerType derives
            // from Study, it is created through its parameterless constructor, so each call gives
            // a new instance. Unknown names and non-study owners give null.
            if (string.IsNullOrEmpty(name)) { return null; }            
            if (StudyCommands.Commands.TryGetValue(name.ToUpper(), out RoutedCommand command)) {
                Type type = command.OwnerType;
                if (type.IsSubclassOf(typeof(Study))) {
                    return (Study)Activator.CreateInstance(type);
                }
            }
            return null;
        }

        /// <summary>
        /// Static version of GetStudy, usable without a Chart instance.
        /// </summary>
        public static Study GetBuiltInStudy(string name) {
            if (string.IsNullOrEmpty(name)) { return null; }            
            if (StudyCommands.Commands.TryGetValue(name.ToUpper(), out RoutedCommand command)) {
                Type type = command.OwnerType;
                if (type.IsSubclassOf(typeof(Study))) {
                    return (Study)Activator.CreateInstance(type);
                }
            }
            return null;
        }

        /// <summary>
        /// Gives the default parameters of a newly created study, or null for an unknown name or a
        /// study without parameters.
        /// </summary>
        public static StudyParameters GetStudyParameters(string name) {
            Study study = GetBuiltInStudy(name);
            if (study == null) {
                return null;
            }
            return study.Parameters;
        }

        /// <summary>
        /// Set StudyLines' properties.
        /// </summary>     
        /// <param name="study">the study with lines</param>
        /// <param name="lines">the lines for change</param>
        public static void UpdateStudyLines(Study study, ICollection<StudyLineFullUpdate> lines) {
            // Copies only plot type, line type, width, opacity and horizontal value, matched by
            // position. Colours are left alone, unlike the line handling in AddStudy and
            // EditStudy. lines must not be null, because foreach over null throws.
            int i = 0;
            foreach (var od in lines) {
                if (i < study.Lines.Count) {
                    StudyLine line = study.Lines[i];
                    line.PlotType = od.PlotType;
                    line.LineType = od.LineType;
                    line.Width = od.Width;
                    line.Opacity = od.Opacity;
                    if (line is HorizontalLine) {
                        ((HorizontalLine)line).Value = od.HorizontalVal;
                    }
                }
                i++;
            }
        }

        #endregion
        #region trendline
        /// <summary>
        /// The trend-line and drawing methods below share one pattern: a bad layer or panel index
        /// makes them do nothing, or return null for the getters.
        /// </summary>
        public void AddTrendLine(int layerIndex, int panel, TrendObjectData data) {
            if ((layerIndex >= 0 && layerIndex < layers.Count)) {
                ChartLayerViewModel layer = layers[layerIndex];
                if (panel >= 0 && panel < layer.Panels.Count) {
                    layer.Panels[panel].Trend.AddItem(data);
                }
            }
        }
        public TrendData GetTrendLines(int layerIndex, int panel) {
            if ((layerIndex >= 0 && layerIndex < layers.Count)) {
                ChartLayerViewModel layer = layers[layerIndex];
                if (panel >= 0 && panel < layer.Panels.Count) {
                    return layer.Panels[panel].Trend.GetTrendData();
                }
            }
            return null;
        }
        public void RemoveTrendLine(int layerIndex, int panel, int trendIndex) {
            if ((layerIndex >= 0 && layerIndex < layers.Count)) {
                ChartLayerViewModel layer = layers[layerIndex];
                // A trend index outside the panel's items is also ignored.
                if (panel >= 0 && panel < layer.Panels.Count && (trendIndex >= 0 && trendIndex < layer.Panels[panel].Trend.Items.Count)) {
                    layer.Panels[panel].Trend.RemoveItem(trendIndex);
                }
            }
        }
        public void RemoveTrendLines(int layerIndex, int panel) {
            if ((layerIndex >= 0 && layerIndex < layers.Count)) {
                ChartLayerViewModel layer = layers[layerIndex];
                if (panel >= 0 && panel < layer.Panels.Count) {
                    layer.Panels[panel].Trend.RemoveAll();
                }
            }
        }
        public void UpdateTrendLine(int layerIndex, int panel, int index, TrendObjectData data) {
            if ((layerIndex >= 0 && layerIndex < layers.Count)) {
                ChartLayerViewModel layer = layers[layerIndex];
                if (panel >= 0 && panel < layer.Panels.Count) {
                    layer.Panels[panel].Trend.UpdateItem(index, data);
                }
            }
        }
        #endregion
        #region drawobject        

        /// <summary>
        /// Drawing objects are kept as strings in the panel's DrawObject list, appended in call
        /// order.
        /// </summary>
        public void AddDrawObject(int layerIndex, int panel, string data) {
            if ((layerIndex >= 0 && layerIndex < layers.Count)) {
                ChartLayerViewModel layer = layers[layerIndex];
                if (panel >= 0 && panel < layer.Panels.Count) {
                    layer.Panels[panel].DrawObject.Add(data);
                }
            }
        }
        public void UpdateDrawObject(int layerIndex, int panel, int objectIndex, string data) {
            if ((layerIndex >= 0 && layerIndex < layers.Count)) {
                ChartLayerViewModel layer = layers[layerIndex];
                if (panel >= 0 && panel < layer.Panels.Count
                    && objectIndex >= 0 && objectIndex < layer.Panels[panel].DrawObject.Count) {
                    // Only an index already in the list is replaced; nothing is appended here.
                    layer.Panels[panel].DrawObject[objectIndex] = data;
                }
            }
        }
        public List<string> GetDrawObjects(int layerIndex, int panel) {
            if ((layerIndex >= 0 && layerIndex < layers.Count)) {
                ChartLayerViewModel layer = layers[layerIndex];
                if (panel >= 0 && panel < layer.Panels.Count) {
                    return layer.Panels[panel].DrawObject;
                }
            }
            return null;
        }
        /// <summary>
        /// Clears every drawing on the panel; the overload below removes a single one by index.
        /// </summary>
        public void RemoveDrawObject(int layerIndex, int panel) {
            if ((layerIndex >= 0 && layerIndex < layers.Count)) {
                ChartLayerViewModel layer = layers[layerIndex];
                if (panel >= 0 && panel < layer.Panels.Count) {
                    layer.Panels[panel].DrawObject.Clear();
                }
            }
        }
        public void RemoveDrawObject(int layerIndex, int panel, int objectIndex) {
            if ((layerIndex >= 0 && layerIndex < layers.Count)) {
                ChartLayerViewModel layer = layers[layerIndex];
                if (panel >= 0 && panel < layer.Panels.Count
                    && objectIndex >= 0 && objectIndex >= 0 && objectIndex < layer.Panels[panel].DrawObject.Count) {
                    layer.Panels[panel].DrawObject.RemoveAt(objectIndex);
                }
            }
        }
        #endregion        
    }
}
