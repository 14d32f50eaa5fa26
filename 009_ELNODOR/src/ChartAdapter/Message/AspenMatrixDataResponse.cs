/*
 * Matrix data for one MatrixID, keyed by two string levels; Dispose only drops the dictionary
 * reference and does not clear it.
 */
using System;
using System.Collections.Generic;

namespace ELNODOR.ChartAdapter.Message
{
	public class AspenMatrixDataResponse : BaseChartMessage, IDisposable
	{
		public string MatrixID;

		public IDictionary<string, IDictionary<string, object>> MatrixData;

		public void Dispose()
		{
			if(null != MatrixData)
			{
				MatrixData = null;
			}
		}
	}
}
