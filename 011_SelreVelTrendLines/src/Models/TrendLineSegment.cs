/*
 * Serializable model of one drawable segment: two TrendPoints, style values, a label and a flag
 * set saying whether drawing runs past either end. Extension state lives in one EndPoints field,
 * which ToggleExtend, Extend, Truncate and the IsExtended properties read or change. Clone gives
 * each copy its own points, and TrendViewModel maps these members to and from TrendLineData.
 */
using System.Collections.Generic;
using System.Windows;
using System.Runtime.Serialization;
using SelreVel.ApplicationModel;
using SelreVel.Utilities;
using SelreVel.Windows.Media;

namespace SelreVel.TrendLines.Models
{
    [DataContract]
    public class TrendLineSegment : Model
    {
        [DataMember] public ThemeColor Color { get { return color; } set { color = value; } }

        TrendPoint startPoint = new TrendPoint();
        TrendPoint endPoint = new TrendPoint();
        ThemeColor color = ThemeColor.ManualRedTrendline;
        double lineThickness = 1.0;
        private EndPoints extendedPoints;
        private string label;
        private Rect labelRect;
        private bool visible = true;
        private bool baseline;
        private double opacityLevel = 0;
        /// <summary>
        /// Properties carries no DataMember attribute, so only TrendViewModel's converters carry
        /// it, and they hand over the dictionary itself rather than a copy.
        /// </summary>
        private Dictionary<string, object> properties = new Dictionary<string,object>();

        [DataMember]
        public string Label
        {
            get { return this.label; }
            set { this.label = value; }
        }

        [DataMember]
        public Rect LabelRect
        {
            get { return this.labelRect; }
            set { this.labelRect = value; }
        }

        [DataMember]
        public double LineThickness
        {
            get { return lineThickness; }
            set { lineThickness = value; }
        }

        [DataMember]
        public TrendPoint StartPoint
        {
            get { return startPoint; }
            set {startPoint = value;}
        }

        [DataMember]
        public TrendPoint EndPoint
        {
            get { return endPoint; }
            set { endPoint = value;}
        }

        [DataMember]
        public EndPoints ExtendedPoints
        {
            get { return this.extendedPoints; }
            set { this.extendedPoints = value; }
        }

        [DataMember]
        public double OpacityLevel
        {
            get { return opacityLevel; }
            set { opacityLevel = value; }
        }
        
        /// <summary>
        /// Left out of serialization because it is derived from ExtendedPoints, which is saved
        /// instead; setting it goes through Extend with the Start flag.
        /// </summary>
        [IgnoreDataMember] 
        public bool IsExtendedStartPoint
        {
            get { return (this.extendedPoints & EndPoints.Start) != 0; }
            set { Extend(value, EndPoints.Start); }
        }

        [IgnoreDataMember]
        public bool IsExtendedEndPoint
        {
            get { return (this.extendedPoints & EndPoints.End) != 0; }
            set { Extend(value, EndPoints.End); }
        }

        [DataMember]
        public bool IsVisible
        {
            get { return visible; }
            set { visible = value; }
        }

        public Dictionary<string, object> Properties
        {
            get { return properties; }
            set { properties = value; }
        }

        [DataMember]
        public bool IsBaseline
        {
            get { return this.baseline; }
            set { this.baseline = value; }
        }

        /// <summary>
        /// MemberwiseClone copies every field, then the points are replaced with copies so moving
        /// the clone leaves the original alone; the Properties dictionary stays shared with the
        /// original.
        /// </summary>
        public virtual TrendLineSegment Clone()
        {
            TrendLineSegment tl = (TrendLineSegment)this.MemberwiseClone();
            if (this.label != null)
                tl.label = string.Copy(this.label);
            tl.startPoint = TrendPoint.Copy(this.startPoint);
            tl.endPoint = TrendPoint.Copy(this.endPoint);
            return tl;
        }

        /// <summary>
        /// Toggle the state of segment drawing before/after either end point.
        /// </summary>
        /// <param name="ep">Affected end point.</param>
        public void ToggleExtend(EndPoints ep)
        {
            // When none of ep's bits are set they are ORed in; otherwise the field is masked with
            // ep XOR EndPoints.Both, the same clearing step that Extend(false, ep) uses.
            if ((extendedPoints & ep) == 0)
            {
                extendedPoints |= ep;
            }
            else
            {
                extendedPoints &= (ep ^ EndPoints.Both);
            }
        }

        public void Extend(EndPoints ep)
        {
            Extend(true, ep);
        }

        public void Truncate(EndPoints ep)
        {
            Extend(false, ep);
        }

        /// <summary>
        /// Shared by Extend, Truncate, the IsExtended setters and TrendObject's bulk methods;
        /// calling it twice with the same arguments gives the same flags as calling it once.
        /// </summary>
        internal void Extend(bool extend, EndPoints ep)
        {
            if (extend)
            {
                extendedPoints |= ep;
            }
            else
            {
                extendedPoints &= (ep ^ EndPoints.Both);
            }
        }

        /// <summary>
        /// The text comes from the resource string Segment, followed by a space and the label when
        /// one is set; for example, label "A" appends " A".
        /// </summary>
        public override string ToString()
        {
            if (!string.IsNullOrEmpty(this.label))
                return SelreVel.TrendLines.Properties.Resources.Segment + " " + this.label;
            return SelreVel.TrendLines.Properties.Resources.Segment;
        }
    }
}
