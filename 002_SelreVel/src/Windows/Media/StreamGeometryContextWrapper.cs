/*
 * Adapts a StreamGeometryContext to the GeometryContext surface by passing every call and argument
 * straight through, so the shared helpers can draw into a StreamGeometry. Close closes the wrapped
 * context, and it also runs when the wrapper is disposed.
 */
using System.Windows;
using System.Windows.Media;

namespace SelreVel.Windows.Media
{
	public class StreamGeometryContextWrapper : GeometryContext
	{
		private StreamGeometryContext context;

		public StreamGeometryContextWrapper(StreamGeometryContext context)
		{
			this.context = context;
		}

		public override void ArcTo(Point point, Size size,
			double rotationAngle, bool isLargeArc,
			SweepDirection sweepDirection,
			bool isStroked, bool isSmoothJoin)
		{
			context.ArcTo(point, size, rotationAngle, isLargeArc,
				sweepDirection, isStroked, isSmoothJoin);
		}

		public override void BeginFigure(Point startPoint, bool isFilled,
			bool isClosed)
		{
			context.BeginFigure(startPoint, isFilled, isClosed);
		}

		public override void LineTo(Point point, bool isStroked,
			bool isSmoothJoin)
		{
			context.LineTo(point, isStroked, isSmoothJoin);
		}

		public override void Close()
		{
			context.Close();
		}
	}
}
