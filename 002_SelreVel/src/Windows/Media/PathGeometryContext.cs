/*
 * Rewrites an existing PathGeometry's figures in place instead of rebuilding them. Each drawing
 * call reuses the figure or segment at the current position, and it creates or replaces one only
 * when nothing suitable is there. figureIndex and segmentIndex record how far the current pass has
 * got. EndFigure removes the segments past that point and Close removes the figures past it, so
 * after Close the geometry holds exactly what this pass drew. A context starts at figure 0, and
 * its indices never move back.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace SelreVel.Windows.Media
{
	public class PathGeometryContext : GeometryContext
	{
		private PathGeometry geometry;
		private PathFigureCollection figures;
		private PathSegmentCollection segments;

		private PathFigure figure;
		/// <summary>
		/// Index of the figure that the next BeginFigure reuses or creates. EndFigure advances it.
		/// </summary>
		private int figureIndex;
		/// <summary>
		/// Position of the next segment within the current figure. BeginFigure resets it to 0.
		/// </summary>
		private int segmentIndex;

		public PathGeometryContext(PathGeometry geometry)
		{
			this.geometry = geometry;
			this.figures = geometry.Figures;
		}

		public override void BeginFigure(Point startPoint, bool isFilled,
			bool isClosed)
		{
			EndFigure();
			// Reuses the figure already at this position if one exists, and otherwise appends a
			// new one.
			if (figureIndex < figures.Count)
			{
				figure = figures[figureIndex];
			}
			else
			{
				figure = new PathFigure();
				figures.Add(figure);
			}
			// Properties are written only when they differ, so a figure redrawn with the same
			// values keeps its existing property values.
			if (figure.StartPoint != startPoint)
			{
				figure.StartPoint = startPoint;
			}
			if (figure.IsFilled != isFilled)
			{
				figure.IsFilled = isFilled;
			}
			if (figure.IsClosed != isClosed)
			{
				figure.IsClosed = isClosed;
			}
			this.segments = figure.Segments;
			this.segmentIndex = 0;
		}

		public override void Close()
		{
			EndFigure();
			// Removes figures left over from an earlier, longer drawing. For example, with 5
			// existing figures and 3 drawn, this removes the figures at indices 3 and 4.
			while (figureIndex < figures.Count)
			{
				figures.RemoveAt(figureIndex);
			}
		}

		private void EndFigure()
		{
			if (figure != null)
			{
				// Removes stale segments beyond the ones drawn in this figure, so a figure redrawn
				// with fewer segments loses its old tail.
				while (segmentIndex < segments.Count)
				{
					segments.RemoveAt(segmentIndex);
				}
				figure = null;
				figureIndex++;
			}
		}

		public override void ArcTo(Point point, Size size,
			double rotationAngle, bool isLargeArc,
			SweepDirection sweepDirection,
			bool isStroked, bool isSmoothJoin)
		{
			if (isStroked)
			{
				ArcSegment segment;
				if (segmentIndex < segments.Count)
				{
					// A segment of a different type in this slot is replaced with a new
					// ArcSegment, not converted.
					segment = segments[segmentIndex] as ArcSegment;
					if (segment == null)
					{
						segment = new ArcSegment();
						segments[segmentIndex] = segment;
					}
				}
				else
				{
					segment = new ArcSegment();
					segments.Add(segment);
				}

				if (segment.Point != point)
				{
					segment.Point = point;
				}
				if (segment.IsLargeArc != isLargeArc)
				{
					segment.IsLargeArc = isLargeArc;
				}
				if (segment.RotationAngle != rotationAngle)
				{
					segment.RotationAngle = rotationAngle;
				}
				if (segment.Size != size)
				{
					segment.Size = size;
				}
				if (segment.SweepDirection != sweepDirection)
				{
					segment.SweepDirection = sweepDirection;
				}
				segmentIndex++;
			}
			else
			{
				// An unstroked arc acts as a move: it ends the current figure and starts the next
				// one at point with the same fill and closed flags, which leaves a gap.
				bool isClosed = figure.IsClosed;
				bool isFilled = figure.IsFilled;
				EndFigure();
				BeginFigure(point, isFilled, isClosed);
			}
		}

		public override void LineTo(Point point, bool isStroked,
			bool isSmoothJoin)
		{
			if (isStroked)
			{
				LineSegment segment;
				if (segmentIndex < segments.Count)
				{
					// A segment of a different type in this slot is replaced with a new
					// LineSegment.
					segment = segments[segmentIndex] as LineSegment;
					if (segment == null)
					{
						segment = new LineSegment();
						segments[segmentIndex] = segment;
					}
				}
				else
				{
					segment = new LineSegment();
					segments.Add(segment);
				}

				if (segment.Point != point)
				{
					segment.Point = point;
				}
				segmentIndex++;
			}
			else
			{
				// An unstroked line is handled as a move, in the same way as in ArcTo.
				bool isClosed = figure.IsClosed;
				bool isFilled = figure.IsFilled;
				EndFigure();
				BeginFigure(point, isFilled, isClosed);
			}
		}
	}
}
