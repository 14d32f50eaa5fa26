/*
 * Root message type carrying the client session ID, plus the matrix request family and its payload
 * types. AspenMatrixRequest holds the command type and data flags. The ghost and study-template
 * variants add symbol lists and study groups, and they release these in Dispose. Study-template
 * groups are keyed by string, and each group holds its own bar settings, study templates and field
 * templates.
 */
using System.Collections.Generic;
using SelreVel.Charts.DataModels;
using SelreVel.Charts.Models;
using SelreVel.Charts.ViewModels;
using SelreVel.Studies;
using SelreVel.TrendLines.DataModels;
using SelreVel.Core.API.Main;
using SelreVel.Charts;
using System;
using System.Collections.Concurrent;

namespace ELNODOR.ChartAdapter.Message
{
	public abstract class BaseChartMessage
	{
		public string ClientSessionID;
	}

	public class AspenMatrixGhostRequest : AspenMatrixRequest, IDisposable
	{
		public IList<SymbolItem> Symbols;

		public IList<MatrixStudyGroup> StudyGroups;

		public void Dispose()
		{
			// Lists are cleared before the references are dropped, so any other holder of the same
			// list instance also sees it empty.
			if(null != Symbols)
			{
				Symbols.Clear();
				Symbols = null;
			}

			if( null != StudyGroups)
			{
				StudyGroups.Clear();
				StudyGroups = null;
			}
		}

	}

	public class AspenMatrixRequest : BaseChartMessage
	{
		public string MatrixID;

		public MatrixCmd CmdType;

		public bool AllData;

		public bool ResetQueue;

		/// <summary>
		/// ClearChart and IsFlexRealTime default to true; AllData and ResetQueue default to false.
		/// </summary>
		public bool ClearChart = true;

		public bool IsFlexRealTime = true;

		public AspenMatrixRequest()
			: base()
		{}
	}

	public class MatrixStudyGroup : IDisposable
	{
		public SetBarWidthRequest BarWidth;

		public SetBarWindowRequest BarWindow;

		public List<AddStudyRequest> StudyList;

		public List<AddTrendlineRequest> TrendList;

		public List<FieldTemplate> Template;

		public int DelayNextGroup;

		/// <summary>
		/// Unlike the other Dispose methods here, this one only nulls the references and leaves the
		/// lists' contents in place.
		/// </summary>
		public void Dispose()
		{
			if(null != BarWidth)
			{
				BarWidth = null;
			}

			if (null != BarWindow)
			{
				BarWindow = null;
			}

			if (null != StudyList)
			{
				StudyList = null;
			}

			if (null != TrendList)
			{
				TrendList = null;
			}

			if(null != Template)
			{
				Template = null;
			}
		}
	}

	public class SymbolItem
	{
		public string Symbol;
		public int Exchange;
		public SymbolItem(string symbol, int exch)
		{
			Symbol = symbol;
			Exchange = exch;
		}
	}

	public class AspenMatrixStudyTemplateRequest : AspenMatrixRequest, IDisposable
	{
		public List<SymbolItem> SymbolItems;

		public Dictionary<string, StudyTemplateGroup> StudyTemplateGroups;

		public void Dispose()
		{
			if( null != SymbolItems )
			{
				SymbolItems.Clear();
				SymbolItems = null;
			}

			if (null != StudyTemplateGroups)
			{
				// Each group is disposed, which empties its template lists, before the dictionary
				// is cleared; a null group value would throw here.
				foreach(var group in StudyTemplateGroups.Values)
				{
					group.Dispose();
				}

				StudyTemplateGroups.Clear();
				StudyTemplateGroups = null;
			}
		}
	}

	public class StudyTemplateGroup : IDisposable
	{
		public string GroupId;

		public SetBarWidthRequest BarWidth;

		public SetBarWindowRequest BarWindow;

		public IList<StudyTemplate> StudyTemplates;

		public List<FieldTemplate> FieldTemplates;

		public void Dispose()
		{
			if( null != StudyTemplates )
			{
				StudyTemplates.Clear();
				StudyTemplates = null;
			}

			if (null != FieldTemplates)
			{
				FieldTemplates.Clear();
				FieldTemplates = null;
			}

		}
	}

	public class StudyTemplate
	{
		public string TemplateId;
		public string TemplateParentId;
		public AddStudyRequest Study;

		public StudyTemplate( )
		{
			TemplateParentId = null;
		}
	}
}
