/*
 * Defines a drawing surface with four abstract figure primitives, and builds dot, line, rectangle
 * and ellipse helpers on top of them. Each helper starts its own figure with BeginFigure and then
 * adds segments, so one helper call yields one figure. Disposing the context calls Close, which
 * lets a using block finish the drawing.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace SelreVel.Windows.Media
{
	public abstract class GeometryContext : IDisposable
	{
		public abstract void ArcTo(Point point, Size size,
			double rotationAngle, bool isLargeArc,
			SweepDirection sweepDirection,
			bool isStroked, bool isSmoothJoin);
		public abstract void BeginFigure(Point startPoint,
			bool isFilled, bool isClosed);
		public abstract void Close();
		public abstract void LineTo(Point point, bool isStroked,
			bool isSmoothJoin);

		/// <summary>
		/// Because this is an explicit implementation, it is reachable only through an IDisposable
		/// reference, such as the one a using statement holds.
		/// </summary>
		void IDisposable.Dispose()
		{
			Close();
		}

		public void DrawDot(Point point)
		{
			// Draws a stroked line of zero length from the point back to itself, inside an
			// unfilled closed figure.
			BeginFigure(point, false, true);
			LineTo(point, true, false);
		}

		public void DrawDot(double x, double y)
		{
			DrawDot(new Point(x, y));
		}

		public void DrawEllipse(Point startPoint, Point endPoint)
		{
			DrawEllipse(startPoint, endPoint, false);
		}

		public void DrawEllipse(Point startPoint, Point endPoint,
			bool isFilled)
		{
			// The radii stay signed so the arc endpoints land on the box's horizontal midline
			// whichever corner comes first, while Math.Abs keeps the arc size positive. For
			// example, start (0,0) and end (10,6) give radii 5 and 3, point1 (0,3) and point2
			// (10,3), and two clockwise large arcs of size 5x3: one from point1 to point2 and one
			// back again, each tracing half the ellipse.
			double radiusX = (endPoint.X - startPoint.X) / 2;
			double radiusY = (endPoint.Y - startPoint.Y) / 2;
			Size size = new Size(Math.Abs(radiusX), Math.Abs(radiusY));

			Point point1 = new Point(startPoint.X, startPoint.Y + radiusY);
			Point point2 = new Point(endPoint.X, endPoint.Y - radiusY);
			BeginFigure(point1, isFilled, true);
			ArcTo(point2, size, 0, true, SweepDirection.Clockwise,
				true, false);
			ArcTo(point1, size, 0, true, SweepDirection.Clockwise,
				true, false);
		}

		public void DrawLine(Point startPoint, Point endPoint)
		{
			BeginFigure(startPoint, false, false);
			LineTo(endPoint, true, false);
		}

		public void DrawLine(double x1, double y1, double x2, double y2)
		{
			BeginFigure(new Point(x1, y1), false, false);
			LineTo(new Point(x2, y2), true, false);
		}

		public void DrawRect(Point startPoint, Point endPoint)
		{
			DrawRect(startPoint, endPoint, false);
		}

		public void DrawRect(Point startPoint, Point endPoint,
			bool isFilled)
		{
			// Visits the corners in the order start, (start.X, end.Y), end, (end.X, start.Y). The
			// fourth edge comes from isClosed being true rather than from a fourth LineTo.
			BeginFigure(startPoint, isFilled, true);
			LineTo(new Point(startPoint.X, endPoint.Y), true, false);
			LineTo(endPoint, true, false);
			LineTo(new Point(endPoint.X, startPoint.Y), true, false);
		}

		public void DrawRect(double x1, double y1, double x2, double y2)
		{
			DrawRect(x1, y1, x2, y2, false);
		}

		public void DrawRect(double x1, double y1, double x2, double y2,
			bool isFilled)
		{
			BeginFigure(new Point(x1, y1), isFilled, true);
			LineTo(new Point(x1, y2), true, false);
			LineTo(new Point(x2, y2), true, false);
			LineTo(new Point(x2, y1), true, false);
		}
	}
}
