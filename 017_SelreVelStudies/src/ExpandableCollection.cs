namespace SelreVel.Collections.ObjectModel
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    /// <summary>
    /// Base of StudyLineCollection: a plain list collection (the study's Lines property carries the
    /// ExpandableObjectConverter that shows it expanded in a property grid).
    /// </summary>
    public class ExpandableCollection<T> : Collection<T>
    {
        public ExpandableCollection()
        {
        }

        /// <summary>
        /// Wraps the given list, as Collection&lt;T&gt; does: changes show through both.
        /// </summary>
        public ExpandableCollection(IList<T> list)
            : base(list)
        {
        }
    }
}
