/*
 * Add places primitive studies after the existing leading run of primitives, ahead of the rest.
 */
namespace SelreVel.Charts
{
	using SelreVel.Studies;

	public class StudyCollection : DisplayCollection<Study>
	{
		public StudyCollection() : base()
		{
		}

		public new void Add(Study study)
		{
			if (study.IsPrimitive)
			{
				int index;

				// E.g. with [primitive, primitive, other] the loop stops at 2 and the new
				// primitive is inserted there.
				for (index = 0; index < Count; index++)
				{
					if (!this[index].IsPrimitive)
					{
						break;
					}
				}
				Insert(index, study);
			}
			else
			{
				base.Add(study);
			}
		}

		public void RemoveStudies()
		{
			int n = this.Count;

			while (n-- > 1)
			{
				RemoveAt(n);
			}
		}

		public void RemoveStudies(bool overlay)
		{
			// Index 0 is spared unless overlays are being removed.
			int n = overlay ? 0 : 1;

			for (int index = this.Count; --index >= n; )
			{
				var o = this[index];
				if (overlay == o.IsOverlay)
				{
					RemoveAt(index);
				}
			}
		}
	}
}
