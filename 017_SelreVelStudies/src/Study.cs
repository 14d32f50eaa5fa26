/*
 * Defines the abstract base for chart studies, plus two serialization shapes and an empty
 * disposable. A study holds its output lines, its parameters and its display properties, and
 * computes values in a subclass's Calculate. Calculate pulls input series from a StudyCache
 * through GetDataSeries and writes results into the lines, with the first line exposed as Output.
 * The name and the primitive and overlay flags are read lazily from class attributes and then
 * cached. A static scan of the assembly supplies the parameter types that the data contract
 * serializer needs through the KnownType attribute.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;

using SelreVel.Core.API.Price;
using SelreVel.Utilities;
using SelreVel.Core.API.Util;
using SelreVel.Windows.Media;

namespace SelreVel.Studies
{
    /// <summary>
    /// Subclasses must implement Calculate; the KnownType attribute makes the serializer call
    /// GetStudyParameterTypes so that concrete StudyParameters subclasses in Parameters can be
    /// deserialized.
    /// </summary>
    [DataContract]
    [System.ComponentModel.TypeConverter( typeof( LocalizableTypeConverter ) )]
    [LocalizationResourceType ( typeof ( SelreVel.Studies.Study ) )]
    [KnownType ( "GetStudyParameterTypes" )]
    public abstract class Study : DisplayItem, IDisposable
    {
        /// <summary>
        /// Cached display name; null means not yet resolved, so the Name getter runs its lookup
        /// again.
        /// </summary>
        private String name;
        /// <summary>
        /// Attached property that lets any UI element carry a reference to the study it shows.
        /// </summary>
        public static readonly DependencyProperty StudyProperty = DependencyProperty.RegisterAttached("Study", typeof(Study), typeof(Study),
             null);
        public static Study GetStudy( DependencyObject obj )
        {
            return (Study) obj.GetValue( StudyProperty );
        }

        public static void SetStudy( DependencyObject obj , Study study)
        {
            obj.SetValue(StudyProperty, study);
        }

        [Browsable( false )]
        [IgnoreDataMember]
        public virtual String Name
        {
            get
            {
                // Resolution order is a StudyNameAttribute, then a resource string keyed by the
                // runtime type name, then the bare type name. If the attribute's DisplayName is
                // null, the field stays null and the lookup repeats on the next read.
                if ( name  == null )
                {
                    // Passing true also finds the attribute when it sits on a base study class
                    // rather than on the concrete type.
                    Object[] att = this.GetType().GetCustomAttributes(typeof(StudyNameAttribute), true);
                    if ( att.Length > 0 )
                    {
                        name = ((StudyNameAttribute)att[ 0 ]).DisplayName;
                    }
                    else
                    {
                        String resourceName = this.GetType().Name;
                        // ResourceManager.GetString returns null when no resource has that key,
                        // which triggers the type-name fallback below.
                        name = Studies.Properties.Resources.ResourceManager.GetString ( resourceName ) ;
                        if ( name == null )
                            name = resourceName;
                    }
                }
                return name;
            }
            protected set
            {
                name = value;
            }
        }
        private string description;
        [Browsable( false )]
        [IgnoreDataMember]
        public virtual String Description
        {
            get
            {
                return description;
            }
            protected set
            {
                description = value;
            }
        }

        /// <summary>
        /// Parameters may be null; Delay, Ahead, ToString and Copy each check for that.
        /// </summary>
        private StudyParameters parms;
        [DataMemberAttribute]
        [Browsable( true )]
        [System.ComponentModel.TypeConverter(typeof(ExpandableObjectConverter))]
        public virtual StudyParameters Parameters
        {
            get
            {
                return parms;
            }
            set
            {
                parms = value;
            }
        }
        /// <summary>
        /// The getter recreates this collection when it is null, for example after Dispose has set
        /// it to null.
        /// </summary>
        private StudyLineCollection lines = new StudyLineCollection();

        [DataMemberAttribute]
        [System.ComponentModel.TypeConverter(typeof(ExpandableObjectConverter))]
        public virtual StudyLineCollection Lines
        {
            get
            {
                if ( lines == null )
                {
                    lines = new StudyLineCollection();
                }
                return lines;
            }
            set
            {
                // Assigning null is ignored, so a caller can never clear the collection through
                // the setter.
                if ( value != null )
                {
                    lines = value;
                }
            }
        }

        /// <summary>
        /// The first line is the study's primary output; this returns null when there are no lines.
        /// </summary>
        [Browsable( false )]
        public virtual StudyLine Line
        {
            get
            {
                if ( lines.Count > 0 )
                    return lines[ 0 ];
                return null;
            }
        }

        /// <summary>
        /// Reads and writes the DataArray of the primary line, so a single-output study can treat
        /// Output as its whole result.
        /// </summary>
        [Browsable( false )]
        public virtual System.Collections.Generic.IList<double> Output
        {
            get 
            {
                StudyLine line = Line;
                if ( line != null )
                {
                    return line.DataArray;
                }
                return null;
            }
            set 
            {
                Line.DataArray = value;
            }
        }
        /// <summary>
        /// Returns the nearest non-NaN value at or before index, looking back at most eight
        /// positions, and NaN when none is found. Example: for index 10, positions 10 through 3 are
        /// checked. Position 0 is never examined because the loop stops when i reaches 0.
        /// </summary>
        public double GetPrevData ( IList<double> Data , int index )
        {
            if ( index >= 0 && Data != null && Data.Count > 0 )
            {
                int i = index;
                while ( i > 0 )
                {
                    if ( !double.IsNaN ( Data[ i ] ) )
                        return Data[ i ];
                    i--;
                    // After i is decremented to index-8, this check ends the search.
                    if ( index-7 > i )
                        break;
                }
            }
            return double.NaN;
        }

        /// <summary>
        /// Holds the display settings; Scale, DefaultScale and AutoColor are only views onto this
        /// object, so they are marked IgnoreDataMember while this property itself is serialized.
        /// </summary>
        private StudyProperties props = new StudyProperties();
        [DataMemberAttribute]
        [Browsable( false )]
        public virtual StudyProperties Properties
        {
            get
            {
                return props;
            }
            set
            {
                props = value;
            }
        }

        [Browsable( false )]
        public virtual int BarPitch
        {
            get
            {
                // breadth of each vertical bar (in pixels)
                return 4;
            }
        }
        /// <summary>
        /// Delay and Ahead both come from the parameters and are 0 when there are none.
        /// </summary>
        [Browsable( false )]
        public virtual int Delay
        {
            get
            {
                if ( parms == null )
                    return 0;
                return parms.Delay;
            }
        }
        [Browsable( false )]
        public virtual int Ahead
        {
            get
            {
                if ( parms == null )
                    return 0;
                return parms.Ahead;
            }
        }
        /// <summary>
        /// Not a data member, so it is not serialized. The three-argument GetDataSeries overload
        /// sets it, and every later fetch through the two-argument overload is then shifted by this
        /// amount.
        /// </summary>
        private int shift = 0;
        [Browsable( false )]
        public virtual int Shift
        {
            get
            {
                return shift;
            }
            set
            {
                shift = value;
            }
        }
        [Browsable( true )]
        [IgnoreDataMember]
		[TypeConverter ( typeof ( StudyScaleConverter ) )]
        public virtual AspenScale Scale
        {
            get
            {
                return props.Scale;
            }
            set
            {
                props.Scale = value;
            }
        }
        [Browsable( false )]
        [IgnoreDataMember]
        public virtual AspenScale DefaultScale
        {
            get
            {
                return props.DefaultScale;
            }
            set
            {
                props.DefaultScale = value;
            }
        }

        [IgnoreDataMember]
        public virtual bool AutoColor
        {
            get
            {
                return props.AutoColor;
            }
            set
            {
                props.AutoColor = value;
            }
        }

        /// <summary>
        /// Nullable so that null means the PrimitiveAttribute has not been read yet; after the
        /// first read the result is fixed for the instance.
        /// </summary>
        private bool? isPrimitive;
        [Browsable( false )]
        public bool IsPrimitive
        {
            get
            {
                if ( isPrimitive == null )
                {
                    Object[] att = this.GetType().GetCustomAttributes( typeof ( PrimitiveAttribute ), true );
                    if ( att.Length > 0 )
                    {
                        isPrimitive = ((PrimitiveAttribute)att[ 0 ]).IsPrimitive;
                    }
                    else
                    {
                        isPrimitive = false;
                    }
                }
                return isPrimitive.Value;
            }
        }

        /// <summary>
        /// Same lazy attribute caching as isPrimitive, except that the protected setter lets a
        /// subclass override the attribute's answer.
        /// </summary>
        private bool? isOverlay;
        [Browsable( false )]
        public bool IsOverlay
        {
            get
            {
                if ( isOverlay == null )
                {
                    Object[] att = this.GetType().GetCustomAttributes(typeof(OverlayAttribute), true);
                    if ( att.Length > 0 )
                    {
                        isOverlay = ((OverlayAttribute)att[ 0 ]).IsOverlay;
                    }
                    else
                    {
                        isOverlay = false;
                    }
                }
                return isOverlay.Value;
            }
            protected set 
            {
                isOverlay = value;
            }
        }

        /// <summary>
        /// The sub-study and parent links below form a tree of studies. None of them are data
        /// members, so they are lost on serialization and must be rebuilt afterwards.
        /// </summary>
        private bool _isSubStudy = false;
        [Browsable(false)]
        public bool IsSubStudy
        {
            get
            {
                return _isSubStudy;
            }
            set
            {
                _isSubStudy = value;
            }
        }


        private bool _isSubPanel = false;
        [Browsable(false)]
        public bool IsSubPanel
        {
            get
            {
                return _isSubPanel;
            }
            set
            {
                _isSubPanel = value;
            }
        }

        private Study _parentStudy = null;
        [Browsable(false)]
        public Study ParentStudy
        {
            get
            {
                return _parentStudy;
            }
            set
            {
                _parentStudy = value;
            }
        }

        private List<Study> _lstSubStudy = null;
        [Browsable(false)]
        public List<Study> ListSubStudy
        {
            get
            {
                return _lstSubStudy;
            }
            set
            {
                _lstSubStudy = value;
            }
        }

        /// <summary>
        /// Unlike the sub-study flags, this flag and BackTesting are data members and survive
        /// serialization.
        /// </summary>
        private bool _isExpertAdv = false;
        [DataMemberAttribute]
        [Browsable(false)]
        public virtual bool IsExpertAdvisor
        {
            get
            {
                return _isExpertAdv;
            }
            set
            {
                _isExpertAdv = value;
            }
        }
        
        /// <summary>
        /// May be null; Dispose clears and drops it only when it holds entries.
        /// </summary>
        private List<StudyText> _lstBackTesting;
        [DataMemberAttribute]
        [Browsable(false)]
        public virtual List<StudyText> BackTesting
        {
            get
            {
                return _lstBackTesting;
            }
            set
            {
                _lstBackTesting = value;
            }
        }

        /// <summary>
        /// NaN means no trigger price has been set.
        /// </summary>
        private double _triggerPrice = double.NaN;

        /// <summary>
        /// The data contract serializer does not run field initializers, and this field is not a
        /// data member, so without this hook a deserialized study would hold 0 instead of NaN.
        /// </summary>
        [OnDeserializing]
        private void InitTriggerPriceOnDeserializing ( StreamingContext context )
        {
            _triggerPrice = double.NaN;
        }

        [Browsable(false)]
        public double TriggerPrice
        {
            get
            {
                return _triggerPrice;
            }
            set
            {
                _triggerPrice = value;
            }
        }
        private string _triggerTrend = "";
        [Browsable(false)]
        public string TriggerTrend
        {
            get
            {
                return _triggerTrend;
            }
            set
            {
                _triggerTrend = value;
            }
        }

        /// <summary>
        /// Only the setter is overridden: it pushes the color to every existing line before storing
        /// it on the base item. Lines added later do not receive it from here.
        /// </summary>
        [Browsable( false )]
        [IgnoreDataMember]
        public override ThemeColor DisplayColor
        {
            set
            {
                foreach ( StudyLine line in lines )
                {
                    line.DisplayColor = value;
                }
                base.DisplayColor = value;
            }
        }

        [Browsable( false )]
        [IgnoreDataMember]
        public override bool UseDisplayColor
        {
            set
            {
                foreach ( StudyLine line in lines )
                {
                    line.UseDisplayColor = value;
                }
                base.UseDisplayColor = value;
            }
        }

        /// <summary>
        /// Subclasses compute their results into Lines, normally fetching inputs through
        /// GetDataSeries with the given cache.
        /// </summary>
        public abstract void Calculate ( StudyCache cache );

        /// <summary>
        /// MemberwiseClone is shallow, so the clone shares its parameters, properties and sub-study
        /// list with this study; only the lines are replaced, with the result of lines.Clone().
        /// </summary>
        public virtual Study Clone()
        {
            Study study = (Study)this.MemberwiseClone();
            study.lines = this.lines.Clone();

            return study;
        }

        /// <summary>
        /// Unlike Clone, this also gives the copy its own parameters, properties and recursively
        /// copied sub-studies. ParentStudy is carried over unchanged by MemberwiseClone.
        /// </summary>
        public virtual Study Copy()
        {
            Study study = (Study)this.MemberwiseClone();
            study.lines = this.lines.Copy();
            if ( this.ListSubStudy != null )
            {
                study.ListSubStudy = new List<Study>();
                foreach ( Study ss in this.ListSubStudy )
                {
                    study.ListSubStudy.Add ( ss.Copy () );
                }
            }
            study.parms = this.parms != null ? this.parms.Clone() : null;
            study.props = this.props.Clone();
            return study;
        }
        /// <summary>
        /// Returns null when the cache is null or has no such series. When shift is nonzero, the
        /// series is passed through Function.ShiftArray before it is returned.
        /// </summary>
        protected IList<double> GetDataSeries( StudyCache cache, DataSeries descriptor )
        {
            IList<double> data = null;
            if ( cache != null )
            {
                data = cache.GetDataSeries( this, descriptor );

                // optional shift
                if ( shift != 0 && data != null )
                    data = Function.ShiftArray( data, shift );
            }

            return data;
        }

        /// <summary>
        /// Stores the shift in the instance field rather than using it only for this call, so it
        /// also applies to later calls of the two-argument overload.
        /// </summary>
        protected IList<double> GetDataSeries ( StudyCache cache , DataSeries descriptor , int shift )
        {
            this.shift = shift;
            return GetDataSeries ( cache , descriptor ) ;
        }

        /// <summary>
        /// Produces "Name (parameters)" when the parameters render to a non-empty string, and just
        /// the name otherwise.
        /// </summary>
        public override String ToString()
        {
            if ( Name != null )
            {
                String tooltipParams = null;
                if ( parms != null )
                {
                   tooltipParams = parms.ToString();
                }
                if ( !String.IsNullOrEmpty( tooltipParams ) )
                {
                    return Name + " (" + tooltipParams + ")";
                }
                else
                {
                    return Name;
                }
            }
            return base.ToString();
        }

        /// <summary>
        /// Builds a list of count NaN entries, the placeholder for "no value" used elsewhere, such
        /// as in GetPrevData; for example, count 3 gives [NaN, NaN, NaN]. A count of 0 gives an
        /// empty list, while a negative count makes the List constructor throw.
        /// </summary>
        protected virtual List<double> CreateDefaultArray( int count )
        {
            List<double> data = new List<double>( count );
            while ( count-- > 0 )
            {
                data.Add( double.NaN );
            }
            return data;
        }

        /// <summary>
        /// Both lists are filled together by a single EnumerateTypes pass and are reused on every
        /// later call.
        /// </summary>
        private static List<Type> studyTypes = null;
        private static List<Type> parmTypes = null;


        /// <summary>
        /// Returns a new array on each call, so callers can modify the result without affecting the
        /// cached list.
        /// </summary>
        public static Type[] GetStudyTypes()
        {
            if ( studyTypes == null )
            {
                EnumerateTypes();
            }
            return studyTypes.ToArray ();
        }

        public static Type[] GetStudyParameterTypes()
        {
            if ( parmTypes == null )
            {
                EnumerateTypes();
            }
            return parmTypes.ToArray();
        }

        /// <summary>
        /// Scans only the assembly that defines Study. The abstract Study type itself passes
        /// IsAssignableFrom and is included, and the else-if puts a type that matches both checks
        /// only in the study list.
        /// </summary>
        private static void EnumerateTypes()
        {
            studyTypes = new List<Type>();
            parmTypes = new List<Type>();

            Type study = typeof ( Study );
            Type parm = typeof( StudyParameters );
            foreach ( Type t in study.Assembly.GetTypes () )
            {
                if ( study.IsAssignableFrom ( t ) )
                {
                    studyTypes.Add( t );
                }
                else if ( parm.IsAssignableFrom ( t ) )
                {
                    parmTypes.Add( t );
                }
            }
        }

        /// <summary>
        /// Collections are cleared and dropped only when they hold entries; an empty collection is
        /// left in place. Each sub-study is disposed before the list is cleared.
        /// </summary>
        public virtual void Dispose()
        {
            if ( lines != null )
            {
                if ( lines.Count > 0 )
                {
                    lines.Clear();
                    lines = null;
                }
            }
            if ( _lstSubStudy != null )
            {
                if ( _lstSubStudy.Count > 0 )
                {
                    foreach ( Study substudy in _lstSubStudy )
                    {
                        substudy.Dispose();
                    }
                    _lstSubStudy.Clear();
                    _lstSubStudy = null;
                }
            }
            if ( _lstBackTesting != null )
            {
                if ( _lstBackTesting.Count > 0 )
                {
                    _lstBackTesting.Clear();
                    _lstBackTesting = null;
                }
            }
        }
    }


    /// <summary>
    /// A plain serializable shape that carries only parameters and lines, without the study's
    /// display or behavior members.
    /// </summary>
    [DataContractAttribute]
    public class StudyDataModel
    {
        private StudyParameters parms;
        [DataMemberAttribute]
        public StudyParameters Parameters
        {
            get
            {
                return parms;
            }
            set
            {
                parms = value;
            }
        }

        private Collection<StudyLine> lines;
        [DataMemberAttribute]
        public Collection<StudyLine> Lines
        {
            get
            {
                return lines;
            }
            set
            {
                lines = value;
            }
        }
    }

    /// <summary>
    /// Serialized as a collection; the KnownType entry lets HorizontalLine items, a kind of
    /// StudyLine, be written and read back.
    /// </summary>
    [CollectionDataContract]
    [KnownType(typeof(HorizontalLine))]
    public class StudyLineDataModelCollection : System.Collections.ObjectModel.Collection<StudyLine>
    {
    }

    /// <summary>
    /// Dispose does nothing, so instances hold nothing to release.
    /// </summary>
    public class StudyDispose : IDisposable
    {
        public void Dispose()
        {
        }

    }
}
