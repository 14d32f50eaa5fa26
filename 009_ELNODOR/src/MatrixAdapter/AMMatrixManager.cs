/*
 * Builds and maintains matrix views. For each matrix ID it spreads the requested symbols over five
 * hashed buckets per exchange, opens one chart table per bucket and study group through
 * AMChartClient, and keeps a cache of bar series for each chart. Chart table responses arrive at
 * ChartTableCallback and are routed by chart ID back to their matrix. There they are merged into
 * the cache and reduced to one current value per symbol and field, and they are sent to the client
 * as an AspenMatrixDataResponse when anything is reported. A watch must be started before its
 * callbacks can be processed, because only registered chart IDs are handled. Ending a watch
 * removes the charts it opened.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using SelreVel.Charts.DataModels;
using SelreVel.Core;
using SelreVel.Core.API.TSC;
using ELNODOR.ChartAdapter;
using ELNODOR.ChartAdapter.Message;
using SelreVel.Utilities;

namespace ELNODOR.MatrixAdapter {
	/// <summary>
	/// Per-chart cache. SymbolList maps symbol to field name to that field's bar values, indexed by
	/// bar number, and only SINGLE_BACKWARD_TIME fields get a list. Field2BackwardMax holds how
	/// many bars back each field may look for a value.
	/// </summary>
	public class CacheData : IDisposable {
		public int Size;
		public ConcurrentDictionary<String, ConcurrentDictionary<String, List<Object>>> SymbolList;
		public Dictionary<String, int> Field2BackwardMax;

		public CacheData() {
			Size = 0;
			SymbolList = new ConcurrentDictionary<String, ConcurrentDictionary<String, List<Object>>>();
			Field2BackwardMax = new Dictionary<String, int>();
		}

		public void Dispose() {
			if (SymbolList != null) {
				SymbolList = null;
			}
			if (Field2BackwardMax != null) {
				Field2BackwardMax = null;
			}
		}

		/// <summary>
		/// Empties each bar list but keeps the symbol and field keys, so the replace path can
		/// refill the lists in place.
		/// </summary>
		public void ClearData() {
			Size = 0;			
			foreach (KeyValuePair<String, ConcurrentDictionary<String, List<Object>>> item in SymbolList) {				
				if (item.Value != null) {
					foreach (KeyValuePair<String, List<Object>> val in item.Value) {
						val.Value.Clear();
					}
				}
			}
		}

		/// <summary>
		/// The first template entry for a field name wins. Later duplicates are skipped instead of
		/// making Add throw.
		/// </summary>
		public void ConstructField2BackwardMax(List<FieldTemplate> tmplt) {
			foreach (FieldTemplate field in tmplt) {				
				if (!Field2BackwardMax.ContainsKey(field.FieldName)) {
					Field2BackwardMax.Add(field.FieldName, field.MaxBackwardCount);
				}
			}
		}
	}

	/// <summary>
	/// Pairs a generated chart ID with the study group it draws. The manager later matches groups
	/// by reference, not by value.
	/// </summary>
	public class ChartItem : IDisposable {
		public String ChartID;
		public MatrixStudyGroup StudyGroup;

		public ChartItem(String chartId, MatrixStudyGroup studyGroup) {
			ChartID = chartId;
			StudyGroup = studyGroup;
		}

		public void Dispose() {
			if (StudyGroup != null) {
				StudyGroup = null;
			}
		}
	}

	/// <summary>
	/// One hash bucket. ChartIDs holds one chart per study group, and Symbols holds the symbols
	/// hashed into this bucket, which all of those charts show.
	/// </summary>
	public class HashChartItem : IDisposable {
		public List<ChartItem> ChartIDs;
		public List<String> Symbols;

		public void Dispose() {
			if (ChartIDs != null) {
				ChartIDs = null;
			}
			if (Symbols != null) {
				Symbols = null;
			}
		}
	}

	/// <summary>
	/// State for one matrix. MapChartIDs maps an exchange number to its buckets, Data maps symbol
	/// to field to the last value reported to the client, and CData maps a chart ID to that chart's
	/// CacheData.
	/// </summary>
	public class MatrixData : IDisposable {
		public String MatrixID;
		public Dictionary<int, List<HashChartItem>> MapChartIDs;
		public List<MatrixStudyGroup> StudyGroups;
		public ConcurrentDictionary<String, ConcurrentDictionary<String, Object>> Data;
        public ConcurrentDictionary<String, CacheData> CData;

		public void Dispose() {
            if (MapChartIDs != null) {
                MapChartIDs = null;
            }
			if (StudyGroups != null) {
				StudyGroups = null;
			}
			if (Data != null) {
				Data = null;
			}
            if (CData != null) {
                CData = null;
            }
		}
	}

	public class AMMatrixManager
	{
		/// <summary>
		/// Filler for missing double bars, used where null is used for other types. Lookups walk
		/// back past it, and change detection treats an old GAP like an absent value.
		/// </summary>
		private const double GAP = 1.09E24;

		private AMMatrixHub _matrixHub;
		private AMChartClient _chartClient;
		/// <summary>
		/// _id2Data is keyed by matrix ID. _chartId2Data maps each chart opened for a matrix back
		/// to that matrix, so chart table responses can find it.
		/// </summary>
		private Dictionary<String, MatrixData> _id2Data;
		private Dictionary<String, MatrixData> _chartId2Data;

		public AMMatrixManager(AMMatrixHub matrixHub, AMChartClient chartClient) {
			this._matrixHub = matrixHub;
			this._chartClient = chartClient;			
			this._id2Data = new Dictionary<String, MatrixData>();
			this._chartId2Data = new Dictionary<String, MatrixData>();
		}
		
		/// <summary>
		/// Study groups are fixed when a matrix ID is first seen, so a later request for the same
		/// ID reuses the stored groups and ignores its own. Bar conflation follows the client's
		/// device setting on every call.
		/// </summary>
		internal void StartWatchingSymbols(AspenMatrixGhostRequest rqst) {
			if (rqst.ResetQueue) {
				DelegateQueuePool.Instance.EmptyBarQueues();
			}

			if (_chartClient.IsDeviceOptimized) {
				_chartClient.SetBarConflation(true);
			} else {
				_chartClient.SetBarConflation(false);
			}
			
			MatrixData mData;
			if (!_id2Data.TryGetValue(rqst.MatrixID, out mData)) {
				mData = new MatrixData();
                mData.MatrixID = rqst.MatrixID;
				mData.MapChartIDs = new Dictionary<int, List<HashChartItem>>();
                mData.Data = new ConcurrentDictionary<String, ConcurrentDictionary<String, Object>>();
                mData.CData = new ConcurrentDictionary<String, CacheData>();
				mData.StudyGroups = (List<MatrixStudyGroup>)rqst.StudyGroups;
				this._id2Data.Add(rqst.MatrixID, mData);				
			}

			StartWatchingSymbol(rqst, mData);
		}

		/// <summary>
		/// Converts template groups into study groups. Each group starts with a CANDLE study on
		/// layer 0 and panel 0, followed by the template's studies. An existing matrix with this ID
		/// is ended first, with a one-second pause, so the ghost request then builds new MatrixData
		/// with fresh chart IDs. The forwarded request always empties the bar queues.
		/// </summary>
		internal void StartWatchingSymbols(AspenMatrixStudyTemplateRequest rqst) {
			if (this._id2Data.ContainsKey(rqst.MatrixID)) {
				this.EndWatchingSymbols(rqst);
				System.Threading.Thread.Sleep(1000);
			}

			List<MatrixStudyGroup> groups = new List<MatrixStudyGroup>();			
			foreach (String key in rqst.StudyTemplateGroups.Keys) {
				StudyTemplateGroup g = rqst.StudyTemplateGroups[key];
				MatrixStudyGroup mg = new MatrixStudyGroup();
				mg.BarWidth = g.BarWidth;
				mg.BarWindow = g.BarWindow;
				mg.StudyList = new List<AddStudyRequest>();			
				mg.TrendList = null;
				mg.Template = g.FieldTemplates;
				mg.DelayNextGroup = 1000;
				AddStudyRequest da = new AddStudyRequest();
				da.LayerIndex = 0;
				da.PanelIndex = 0;
				da.StudyID = "CANDLE";
				mg.StudyList.Add(da);
				foreach (StudyTemplate t in g.StudyTemplates) {
					mg.StudyList.Add(t.Study);
				}
				groups.Add(mg);
			}		

			AspenMatrixGhostRequest mrqst = new AspenMatrixGhostRequest();
			mrqst.ClientSessionID = rqst.ClientSessionID;
			mrqst.MatrixID = rqst.MatrixID;
			mrqst.StudyGroups = groups;
			mrqst.Symbols = rqst.SymbolItems;
			mrqst.ResetQueue = true;
			this.StartWatchingSymbols(mrqst);
		}

		/// <summary>
		/// Sends a remove request for every chart of the matrix and then forgets the matrix. For an
		/// unknown matrix ID it only turns conflation off.
		/// </summary>
		internal void EndWatchingSymbols(AspenMatrixRequest rqst) {
			if (rqst.ResetQueue) {
				DelegateQueuePool.Instance.EmptyBarQueues();
			}

			MatrixData mData;
			if (_id2Data.TryGetValue(rqst.MatrixID, out mData)) {
				EndWatchingSymbols(mData.MapChartIDs);
				_id2Data.Remove(rqst.MatrixID);
			}
			_chartClient.SetBarConflation(false);
		}

		/// <summary>
		/// Works in three passes. It clears the symbol lists of all existing buckets, hashes the
		/// requested symbols into buckets, and then, for each study group, opens, updates or closes
		/// each bucket's chart. A bucket left with no symbols has its open chart removed.
		/// </summary>
		private void StartWatchingSymbol(AspenMatrixGhostRequest rqst, MatrixData data) {
			foreach (int exchg in data.MapChartIDs.Keys) {
				List<HashChartItem> hcIds = data.MapChartIDs[exchg];
				foreach (HashChartItem hci in hcIds) {
					if (hci.Symbols.Count > 0) {
						hci.Symbols.Clear();
						hci.Symbols = new List<String>();
					}
				}
			}

			// Five buckets per exchange, and each bucket has its own chart for every study group.
			int symCnt = 5;
			foreach (SymbolItem item in rqst.Symbols) {
				int exchg = item.Exchange;
				List<HashChartItem> hcIds;
				// An exchange's buckets are made the first time one of its symbols appears and are
				// kept on later calls, so their chart IDs stay stable.
				if (!data.MapChartIDs.TryGetValue(exchg, out hcIds)) {
					hcIds = new List<HashChartItem>(symCnt);
					for (int j = 0; j < symCnt; j++) {
						HashChartItem hci = new HashChartItem();
						hci.ChartIDs = new List<ChartItem>();
						hci.Symbols = new List<String>();                        
						foreach (MatrixStudyGroup g in data.StudyGroups) {
							String chartId = "MATRIX_" + Guid.NewGuid().ToString();
							hci.ChartIDs.Add(new ChartItem(chartId, g));
						}
						hcIds.Add(hci);
					}
					data.MapChartIDs.Add(exchg, hcIds);
				}
				// The remainder lies between -4 and 4, and Abs maps it to 0 through 4. For
				// example, a hash of -7 gives -2, so the symbol goes to slot 2. A symbol listed
				// twice lands in the same bucket and is added only once.
				int slot = Math.Abs(item.Symbol.GetHashCode() % symCnt);
				HashChartItem tmp = hcIds[slot];
				if (!tmp.Symbols.Contains(item.Symbol)) {
					tmp.Symbols.Add(item.Symbol);
					ConcurrentDictionary<String, Object> cd;
					// Data entries persist across calls, so values reported earlier remain as the
					// old values for change detection.
					if (!data.Data.TryGetValue(item.Symbol, out cd)) {						
						cd = new ConcurrentDictionary<String, Object>();
						data.Data.TryAdd(item.Symbol, cd);
					}
				}
			}

			foreach (MatrixStudyGroup mg in data.StudyGroups) {
				foreach (int exchg in data.MapChartIDs.Keys) {
					List<HashChartItem> hcIds = data.MapChartIDs[exchg];					
					foreach (HashChartItem tmp in hcIds) {
						foreach (ChartItem ci in tmp.ChartIDs) {
							if (object.ReferenceEquals(mg, ci.StudyGroup)) {
								// Only charts that were opened have a cache entry, so a bucket
								// that was never filled sends no remove request here.
								if (tmp.Symbols.Count == 0 && data.CData.ContainsKey(ci.ChartID)) {
									CacheData oldTable;
									data.CData.TryRemove(ci.ChartID, out oldTable);
									_chartId2Data.Remove(ci.ChartID);
									RemoveChartRequest remRqst = new RemoveChartRequest();
									remRqst.ChartID = ci.ChartID;
									_chartClient.ProcessAspenChartRequest(remRqst);
								}
								if (tmp.Symbols.Count > 0) {
									Boolean isNewChart = false;
									// A fresh cache replaces any old one and discards earlier
									// bars, so the table starts empty for the new symbol set.
									CacheData cDataTable = new CacheData();
									cDataTable.ConstructField2BackwardMax(ci.StudyGroup.Template);
									if (!data.CData.ContainsKey(ci.ChartID)) {
										isNewChart = true;
										data.CData.TryAdd(ci.ChartID, cDataTable);
										_chartId2Data.Add(ci.ChartID, data);
									} else {
										data.CData[ci.ChartID] = cDataTable;
									}

									foreach (String sym in tmp.Symbols) {
										ConcurrentDictionary<String, List<Object>> fieldData = new ConcurrentDictionary<String, List<Object>>();
										cDataTable.SymbolList.TryAdd(sym, fieldData);
										foreach (FieldTemplate ft in ci.StudyGroup.Template) {											
											// New fields start as null, and TryAdd leaves any
											// value already stored for this symbol and field
											// unchanged.
											data.Data[sym].TryAdd(ft.FieldName, null);
											if (ft.FieldType == FieldTemplateFieldType.TableFieldType_SINGLE_BACKWARD_TIME) {
												// Only these fields keep bar history. Other fields
												// have no list in the cache.
												fieldData.TryAdd(ft.FieldName, new List<Object>());
											}
										}
									}

									ChartTableRequest tblRqst = new ChartTableRequest();
									tblRqst.ChartID = ci.ChartID;
									tblRqst.Symbols = tmp.Symbols;
									tblRqst.Template = ci.StudyGroup.Template;
									tblRqst.ClearChart = rqst.ClearChart;
									tblRqst.IsFlexRealTime = rqst.IsFlexRealTime;
									tblRqst.AllData = rqst.AllData;
									// A new chart also receives its studies, trends and bar
									// settings. An existing chart is sent only the new symbols and
									// template.
									if (isNewChart) {
										tblRqst.StudyList = ci.StudyGroup.StudyList;
										tblRqst.TrendList = ci.StudyGroup.TrendList;
										tblRqst.BarWidth = ci.StudyGroup.BarWidth;
										tblRqst.BarWindow = ci.StudyGroup.BarWindow;
									}
									_chartClient.ProcessAspenChartRequest(tblRqst);
								}
							}
						}
					}
				}
				// Pauses between groups, and the pause grows with the symbol count: DelayNextGroup
				// 1000 with 50 symbols gives 1000 + 50 * 20 = 2000 ms on the caller's thread.
				if (mg.DelayNextGroup > 0) {
					System.Threading.Thread.Sleep(mg.DelayNextGroup + rqst.Symbols.Count * 20);
				}
			}
		}

		/// <summary>
		/// Walks every bucket of every exchange, including empty ones, so it may send remove
		/// requests for charts that were never opened.
		/// </summary>
		private void EndWatchingSymbols(Dictionary<int, List<HashChartItem>> mapChartIds) {
			foreach (int exchg in mapChartIds.Keys) {
				List<HashChartItem> items = mapChartIds[exchg];
				foreach (HashChartItem hc in items) {
					foreach (ChartItem item in hc.ChartIDs) {
						_chartId2Data.Remove(item.ChartID);
						RemoveChartRequest rqst = new RemoveChartRequest();
						rqst.ChartID = item.ChartID;
						_chartClient.ProcessAspenChartRequest(rqst);
					}
				}
			}
		}

		/// <summary>
		/// Only updateChartTable responses that carry data and a chart ID registered by
		/// StartWatchingSymbol are processed. updateSymbol and unknown callbacks are ignored.
		/// </summary>
		internal void ChartTableCallback(ChartTableResponse resp) {
			if (resp == null || resp.RespCallback == null) {
				return;
			}
			
			using (new ResponseElementDispose()) {				
				switch (resp.RespCallback) {
					case "updateChartTable":
						if (resp.Data == null) {
							return;
						}
						
						String chartId = resp.ChartID;
						MatrixData data;
						
						if (_chartId2Data.TryGetValue(chartId, out data)) {
							ProcessChartTableResponse(chartId, resp.Data, data);
						}
						
						break;
					case "updateSymbol":
						break;
				}
			}
		}

		/// <summary>
		/// Merges one chart table response into the chart's cache. For each symbol and field it
		/// takes the value at the current bar, walking back up to the field's backward max past GAP
		/// or null. Replace responses rebuild the cache and report every field, while other types
		/// patch bars from ChgBar onward and report only changed values. Symbols not in the cache
		/// are skipped, and an exception for a field is swallowed so that field is left out.
		/// </summary>
		private void ProcessChartTableResponse(String chartId, ChartTableData cDataResp,
			MatrixData mData) {
			Dictionary<String, IDictionary<String, Object>> update = new Dictionary<string, IDictionary<string, object>>();

			int chgBar = cDataResp.ChgBar;
			int curBar = cDataResp.CurBar;
			int type = cDataResp.Type;
			Dictionary<String, Dictionary<String, Object>> cTables = cDataResp.SymbolList;
			List<double> timeSeries = cDataResp.TimeSeries;
							
			// Today's UTC midnight. On daily charts, for a field whose backward max is 999, the
			// walk back stops at bars whose time is earlier than this.
			double todayTimestamp = DateTime.UtcNow.Date.ToTimestamp();
			Boolean isBigRange = cDataResp.BarWidth.WidthType == BarWidthVal.BarWidthType.DAILY;

			// The indexer throws if the chart has no cache entry. The callback only passes IDs
			// found in _chartId2Data, and those are added together with their cache entry.
			CacheData sData = mData.CData[chartId];
			if (type == (int)ChartTableRequestType.CTRT_Replace) {
				sData.ClearData();

				if (cTables != null) {
					foreach (KeyValuePair<String, Dictionary<String, Object>> symItem in cTables) {
						// valid symbol					
						if (sData.SymbolList.ContainsKey(symItem.Key)) {
							// symbol item
							if (symItem.Value != null) {
								foreach (KeyValuePair<String, Object> fieldItem in symItem.Value) {
									try {
										if (fieldItem.Value != null) {
											Object newval = null;

											// List values are appended to the emptied bar list,
											// which exists only for SINGLE_BACKWARD_TIME fields.
											// Plain values are reported as they are.
											if (fieldItem.Value is List<Object>) {
												List<Object> lst = null;
												if (fieldItem.Value.GetType() == typeof(int)) {
													lst = new List<Object>() { fieldItem.Value };
												} else {
													lst = fieldItem.Value as List<Object>;
												}

												List<Object> curData = sData.SymbolList[symItem.Key][fieldItem.Key];
												if (lst != null && lst.Count > 0) {
													for (int i = 0; i < lst.Count; i++) {
														curData.Add(lst[i]);
													}
													// Pads the list until curBar is a valid index, using
													// GAP when the series holds doubles. For example,
													// three values with curBar 4 give [a, b, c, GAP,
													// GAP]: the value at bar 4 is GAP, and with a
													// backward max of 2 the walk reaches c.
													while (curBar >= curData.Count) {
														if (curData[0] is double) {
															curData.Add(GAP);
														} else {
															curData.Add(null);
														}
													}

													newval = curData[curBar];
													int maxBackward = sData.Field2BackwardMax.ContainsKey(fieldItem.Key) ? sData.Field2BackwardMax[fieldItem.Key] : 0;
													int j = 0;
													if (newval is double) {
														while ((double)newval == GAP && j < maxBackward) {
															j++;
															if (curBar - j < 0 || isBigRange && maxBackward == 999 && timeSeries[curBar - j] < todayTimestamp) {
																break;
															}

															newval = curData[curBar - j];
														}
													} else {
														while (newval == null && j < maxBackward) {
															j++;
															if (curBar - j < 0) {
																break;
															}

															newval = curData[curBar - j];
														}
													}
												}												
											} else {
												newval = fieldItem.Value;
											}

											// On replace, every processed field is stored and
											// reported, whether or not it changed.
											mData.Data[symItem.Key][fieldItem.Key] = newval;
											IDictionary<String, Object> symVal;
											if (!update.TryGetValue(symItem.Key, out symVal)) {
												symVal = new Dictionary<String, Object>();
												update.Add(symItem.Key, symVal);
											}
											symVal.Add(fieldItem.Key, newval);
										}
									} catch (Exception) {
									}
								}
							}
						}
					}
					// Size is the bar count implied by curBar, and it is set only when the
					// response carried symbol tables.
					sData.Size = curBar + 1;
				}
			} else {
				if (cTables != null) {
					foreach (KeyValuePair<String, Dictionary<String, Object>> symItem in cTables) {
						// valid symbol					
						if (sData.SymbolList.ContainsKey(symItem.Key)) {
							// symbol item
							if (symItem.Value != null) {
								foreach (KeyValuePair<String, Object> fieldItem in symItem.Value) {
									try {
										List<Object> data = null;
										// The field's bars arrive as a list whose first entry is
										// bar ChgBar.
										if (fieldItem.Value.GetType() == typeof(int)) {
											data = new List<Object>() { fieldItem.Value };
										} else {
											data = fieldItem.Value as List<Object>;
										}
										// Fields without a bar list in the cache are skipped.
										if (sData.SymbolList[symItem.Key].ContainsKey(fieldItem.Key)) {
											List<Object> curData = sData.SymbolList[symItem.Key][fieldItem.Key];
											if (data != null && data.Count > 0) {
												for (int i = 0; i < data.Count; i++) {
													// Grows the list so that index chgBar + i exists.
													// For example, with count 3, chgBar 4 and i 0, it
													// adds 4 - 3 + 1 = 2 fillers, giving count 5, and
													// then writes bar 4.
													if (chgBar + i >= curData.Count) {
														for (int j = chgBar + i - curData.Count + 1; j > 0; j--) {
															if (data[i] is double) {
																curData.Add(GAP);
															} else {
																curData.Add(null);
															}
														}
													}
													curData[chgBar + i] = data[i];
												}

												// The current bar is capped at the last stored
												// index, so a curBar past the end of the list reads
												// the last bar instead.
												int size = Math.Min(curBar, curData.Count - 1);
												Object old = mData.Data[symItem.Key][fieldItem.Key];
												Object newval = curData[size];
												int m = size;												
												int maxBackward = sData.Field2BackwardMax.ContainsKey(fieldItem.Key) ? sData.Field2BackwardMax[fieldItem.Key] : 0;
												int n = 0;
												if (newval is double) {
													while ((double)newval == GAP && n < maxBackward) {
														n++;
														if (m - n < 0 || isBigRange && maxBackward == 999 && timeSeries[curBar - n] < todayTimestamp) {
															break;
														}

														newval = curData[m - n];
													}
												} else {
													while (newval == null && n < maxBackward) {
														n++;
														if (m - n < 0) {
															break;
														}

														newval = curData[m - n];
													}
												}

												Boolean changed = false;
												// For doubles with a real old value, a different
												// value or a GAP result counts as a change, so a
												// lost value is reported as GAP. With no old value
												// or an old GAP, only a real new value counts.
												// StudyTextData is compared with Equals, and a
												// switch to or from null counts as a change. Values
												// of other types are never reported on this path.
												if (old is double || (old == null && newval is double)) {
													if (old != null && (double)old != GAP) {
														// double data type												
														if ((double)newval == GAP || (double)old != (double)newval) {
															changed = true;
															mData.Data[symItem.Key][fieldItem.Key] = newval;
														}
													} else if ((double)newval != GAP) {
														changed = true;
														mData.Data[symItem.Key][fieldItem.Key] = newval;
													}
												} else if (old is StudyTextData || (old == null && newval is StudyTextData)) {
													if (old != null) {
														// StudyTextData data type
														if (newval != null) {
															StudyTextData oldVal = (StudyTextData)old;
															StudyTextData newVal = (StudyTextData)newval;
															if (!oldVal.Equals(newVal)) {
																changed = true;
															}
														} else {
															changed = true;
														}
													} else if (newval != null) {
														changed = true;
													}
													if (changed) {
														mData.Data[symItem.Key][fieldItem.Key] = newval;
													}
												}
												if (changed) {
													IDictionary<String, Object> symVal;
													if (!update.TryGetValue(symItem.Key, out symVal)) {
														symVal = new Dictionary<String, Object>();
														update.Add(symItem.Key, symVal);
													}
													symVal.Add(fieldItem.Key, newval);
												}
											}
										}
									} catch (Exception) {
									}
								}
							}
						}
					}
					sData.Size = curBar + 1;
				}
			}
			// Sends the client one message per response, holding only symbols that have reported
			// fields. The response data is cleared afterwards in every case.
			if (update.Count > 0) {
				AspenMatrixDataResponse respDataResp = new AspenMatrixDataResponse();
				respDataResp.MatrixID = mData.MatrixID;
				respDataResp.MatrixData = update;
				this._chartClient.SendMsgToClient(respDataResp);
			}
			cDataResp.Clear();
		}
	}
}
