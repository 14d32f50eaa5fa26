/*
 * Holds a study's lines as a serializable collection, with helpers to add several lines at once,
 * duplicate the set and find the next line that isn't horizontal. The KnownType attributes let the
 * data contract serializer recognise the listed StudyLine subclasses among the items.
 */
using System;
using System.Runtime.Serialization;
using SelreVel.Collections.ObjectModel;

namespace SelreVel.Studies
{
    [CollectionDataContract]
    [KnownType(typeof(HorizontalLine))]
    [KnownType(typeof(DirectionLine))]
    [KnownType(typeof(TicLine))]
    [KnownType(typeof(TextLine))]
    public class StudyLineCollection : ExpandableCollection<StudyLine>
    {
        public StudyLineCollection()
            : base()
        {
        }

        public StudyLineCollection(System.Collections.Generic.IList<StudyLine> list)
            : base (list)
        {
        }

        /// <summary>
        /// A null array throws, while the elements are added one at a time, in order, with no null
        /// check.
        /// </summary>
        public void AddRange(params StudyLine[] lines)
        {
            if (lines == null)
            {
                throw new ArgumentNullException();
            }

            for (Int32 i = 0; i < lines.Length; i++)
            {
                Add(lines[i]);
            }
        }

        /// <summary>
        /// The copy is shallow per line: StudyLine.Clone is a MemberwiseClone, so each clone shares
        /// its original's StudyLineModel and data list.
        /// </summary>
        public StudyLineCollection Clone()
        {
            StudyLineCollection cln = new StudyLineCollection();

            foreach (StudyLine l in this.Items)
            {
                cln.Add(l.Clone());
            }

            return cln;
        }

        /// <summary>
        /// This goes deeper than Clone, because each line gets its own StudyLineModel through
        /// model.Copy; the other fields are still copied by MemberwiseClone.
        /// </summary>
        public StudyLineCollection Copy()
        {
            StudyLineCollection cpy = new StudyLineCollection();

            foreach (StudyLine l in this.Items)
            {
                cpy.Add(l.Copy());
            }

            return cpy;
        }

        /// <summary>
        /// Returns the first line at or after startingPoint that isn't a HorizontalLine, or null if
        /// none remains or startingPoint is at or past Count.
        /// </summary>
        public StudyLine NextNonHorizontal(int startingPoint)
        {
            StudyLine line = null;

            for (var i = startingPoint; i < Count && line == null; i++)
            {
                if (!(Items[i] is HorizontalLine))
                {
                    line = Items[i];
                }
            }

            return line;
        }
    }
}
