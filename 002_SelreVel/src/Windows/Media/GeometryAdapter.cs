/*
 * Owns one PathGeometry and exposes it as Geometry. Open returns a PathGeometryContext over that
 * same object, so drawing through the context rewrites the exposed figures in place.
 */
using System.Windows;
using System.Windows.Media;

namespace SelreVel.Windows.Media
{
	public class GeometryAdapter
	{
		private PathGeometry geometry;

		public GeometryAdapter()
		{
			geometry = new PathGeometry();
		}

		public Geometry Geometry
		{
			get { return geometry; }
		}

		public Transform Transform
		{
			get
			{
				return geometry.Transform;
			}
			set
			{
				geometry.Transform = value;
			}
		}

		public void Clear()
		{
			geometry.Clear();
		}

		public GeometryContext Open()
		{
			return new PathGeometryContext(geometry);
		}
	}
}
