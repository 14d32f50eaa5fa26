/*
 * Abstract base for drawable trend objects: an ordered Segments list, a name and a property bag,
 * all serialized by data contract. Subclass constructors fill Segments, and their named accessors
 * read fixed indices; Clone and the extension methods work on each segment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace SelreVel.TrendLines.Models
{
    /// <summary>
    /// KnownType lets the serializer rebuild these segment subclasses when they appear in the
    /// base-typed Segments list.
    /// </summary>
    [DataContract]
    [KnownType(typeof(RangeLineSegment))]
    [KnownType(typeof(RangeArcSegment))]
    [KnownType(typeof(TrendArcSegment))]
    public abstract class TrendObject : TrendModel
    {
        List<TrendLineSegment> segments = new List<TrendLineSegment>();
        Dictionary<string, object> properties = new Dictionary<string, object>();

        [DataMember]
        public List<TrendLineSegment> Segments
        {
            get { return this.segments; }
            set { this.segments = value; }
        }

        [DataMember]
        public string Name
        {
            get;
            set;
        }

        [DataMember]
        public Dictionary<string, object> Properties
        {
            get { return this.properties; }
            set { this.properties = value; }
        }

        /// <summary>
        /// Segments get a fresh list of cloned segments, so editing the copy leaves the original's
        /// lines alone; the Properties dictionary stays shared.
        /// </summary>
        public override TrendModel Clone()
        {
            TrendObject to = (TrendObject)this.MemberwiseClone();
            to.segments = new List<TrendLineSegment>(this.segments.Count);
            foreach (var tls in this.segments)
            {
                to.segments.Add(tls.Clone());
            }
            return to;
        }

        /// <summary>
        /// Applies the flag change to each segment in turn; ToggleExtend below flips each segment
        /// separately, so mixed states stay mixed.
        /// </summary>
        public virtual void Extend(EndPoints ep)
        {
            foreach (var seg in segments)
                seg.Extend(true, ep);
        }

        public virtual void Truncate(EndPoints ep)
        {
            foreach (var seg in segments)
                seg.Extend(false, ep);
        }

        /// <summary>
        /// Toggle the state of segment drawing before/after either end point of each segment.
        /// </summary>
        /// <param name="ep">Affected end point.</param>
        public virtual void ToggleExtend(EndPoints ep)
        {
            foreach (var seg in segments)
                seg.ToggleExtend(ep);
        }
    }
}
