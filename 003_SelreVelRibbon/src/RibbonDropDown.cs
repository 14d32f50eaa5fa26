/*
 * A Selector whose items appear in a templated drop-down, with an IsDropDownOpen flag that raises
 * bubbling DropDownOpened and DropDownClosed routed events. A request to open before the control
 * is loaded is deferred: coercion holds the value at false, and a Loaded handler re-coerces it
 * later through the dispatcher. Closing is reported in one of two ways. If the template supplies a
 * PART_Popup, the popup's Closed event reports it, hooked up in OnApplyTemplate; otherwise the
 * property change reports it.
 */
namespace SelreVel.Ribbon {
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Threading;

    /// <summary>
    /// The template is searched for a Popup by this name; without one, DropDownClosed is raised
    /// directly from the IsDropDownOpen change.
    /// </summary>
    [TemplatePart( Name = "PART_Popup", Type = typeof( Popup ) )]
    public class RibbonDropDown : Selector {
        private Popup _dropDownPopup;

        static RibbonDropDown( ) {
            DropDownOpenedEvent = EventManager.RegisterRoutedEvent( "DropDownOpened", RoutingStrategy.Bubble, typeof( EventHandler ), typeof( RibbonDropDown ) );
            DropDownClosedEvent = EventManager.RegisterRoutedEvent( "DropDownClosed", RoutingStrategy.Bubble, typeof( EventHandler ), typeof( RibbonDropDown ) );

            // Default DefaultStyleKey for control to be of its own type
            DefaultStyleKeyProperty.OverrideMetadata( typeof( RibbonDropDown ), new FrameworkPropertyMetadata( typeof( RibbonDropDown ) ) );
        }

        public override void OnApplyTemplate( ) {
            base.OnApplyTemplate( );
            // Detaching from the previous popup first keeps a re-templated control from getting
            // Closed events from a popup it no longer uses.
            if ( _dropDownPopup != null ) {
                _dropDownPopup.Closed -= OnPopupClosed;
            }

            // A null result leaves the popup unset, and closing then goes through the property
            // callback. This happens when the template lacks the part or the part has a different
            // type.
            _dropDownPopup = Template.FindName( "PART_Popup", this ) as Popup;

            if ( _dropDownPopup != null ) {
                _dropDownPopup.Closed += OnPopupClosed;
            }
        }

        #region Header

        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(
            "Header", typeof( Object ), typeof( RibbonDropDown ),
                new FrameworkPropertyMetadata( null ) );

        public Object Header {
            get { return GetValue( HeaderProperty ); }
            set { SetValue( HeaderProperty, value ); }
        }

        #endregion Header

        #region IsDropDownOpen

        /// <summary>
        /// The default is false and the property binds two-way, so a bound source also sees values
        /// the control sets on itself. Every assignment passes through CoerceIsDropDownOpen first.
        /// </summary>
        public static readonly DependencyProperty IsDropDownOpenProperty = DependencyProperty.Register(
            "IsDropDownOpen", typeof( Boolean ), typeof( RibbonDropDown ),
                new FrameworkPropertyMetadata( BooleanBoxes.FalseBox, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    OnIsDropDownOpenChanged, CoerceIsDropDownOpen ) );

        public Boolean IsDropDownOpen {
            get { return ( Boolean ) GetValue( IsDropDownOpenProperty ); }
            set { SetValue( IsDropDownOpenProperty, BooleanBoxes.Box( value ) ); }
        }

        private static void OnIsDropDownOpenChanged( DependencyObject d, DependencyPropertyChangedEventArgs e ) {
            var dropDown = d as RibbonDropDown;
            if ( dropDown != null ) {
                // True always raises DropDownOpened. False raises DropDownClosed here only when no
                // popup exists, because otherwise OnPopupClosed reports it.
                if ( ( bool ) e.NewValue ) {
                    dropDown.OnDropDownOpened( new RoutedEventArgs( DropDownOpenedEvent ) );
                }
                else if ( dropDown._dropDownPopup == null ) {
                    dropDown.OnDropDownClosed( new RoutedEventArgs( DropDownClosedEvent ) );
                }
            }
        }

        private void OnPopupClosed( object sender, EventArgs e ) {
            OnDropDownClosed( new RoutedEventArgs( DropDownClosedEvent ) );
        }

        /// <summary>
        /// Example: setting true in a constructor, before IsLoaded, stores false as the effective
        /// value but keeps true as the base value. OpenOnLoad later re-coerces that base value to
        /// open the drop-down. False values pass through unchanged.
        /// </summary>
        private static object CoerceIsDropDownOpen( DependencyObject d, object value ) {
            if ( ( bool ) value ) {
                var dropDown = d as RibbonDropDown;
                if ( ( dropDown != null ) && !dropDown.IsLoaded ) {
                    dropDown.RegisterToOpenOnLoad( );
                    return BooleanBoxes.FalseBox;
                }
            }

            return value;
        }

        private void RegisterToOpenOnLoad( ) {
            Loaded += OpenOnLoad;
        }

        private void OpenOnLoad( object sender, RoutedEventArgs e ) {
            // Delay this because the ResourceDictionary may not be valid yet.
            Dispatcher.BeginInvoke( DispatcherPriority.Input, new MethodDelegate( delegate( object param ) {
                // CoerceValue re-runs CoerceIsDropDownOpen on the base value. IsLoaded is now
                // true, so a pending true takes effect and triggers OnIsDropDownOpenChanged.
                CoerceValue( IsDropDownOpenProperty );
                return null;
            } ), null );
        }

        private void CloseOnEvent( object sender, EventArgs e ) {
            IsDropDownOpen = false;
        }

        private void CloseOnMouseLeftButtonDown( object sender, MouseButtonEventArgs e ) {
            // The drop-down closes only while the mouse is not over this control.
            if ( !IsMouseOver ) {
                IsDropDownOpen = false;
            }
        }

        #endregion IsDropDownOpen

        #region DropDownOpened

        private static readonly RoutedEvent DropDownOpenedEvent;

        /// <summary>
        /// Called when <see cref="IsDropDownOpen">IsDropDownOpen</see> is true.
        /// </summary>
        protected virtual void OnDropDownOpened( RoutedEventArgs e ) {
            // Overrides should call the base method, because the routed event is raised only here.
            RaiseEvent( e );
        }

        public event EventHandler DropDownOpened {
            add { AddHandler( DropDownOpenedEvent, value ); }
            remove { RemoveHandler( DropDownOpenedEvent, value ); }
        }

        #endregion DroppedDown

        #region DropDownClosed

        private static readonly RoutedEvent DropDownClosedEvent;

        /// <summary>
        /// Called when <see cref="IsDropDownOpen">IsDropDownOpen</see> is changed to false or the DropDown Popup gets closed due to an external event.
        /// </summary>
        protected virtual void OnDropDownClosed( RoutedEventArgs e ) {
            RaiseEvent( e );
        }

        public event EventHandler DropDownClosed {
            add { AddHandler( DropDownClosedEvent, value ); }
            remove { RemoveHandler( DropDownClosedEvent, value ); }
        }

        #endregion DropDownClosed

        #region MaxDropDownHeight

        /// <summary>
        /// The default is fixed when the type initializes, at one third of the primary screen
        /// height. For example, a 1080-pixel screen gives 360, and that value stays even if the
        /// screen resolution changes later.
        /// </summary>
        public static readonly DependencyProperty MaxDropDownHeightProperty =
            DependencyProperty.Register(
            "MaxDropDownHeight",
            typeof( Double ),
            typeof( RibbonDropDown ),
            new FrameworkPropertyMetadata( SystemParameters.PrimaryScreenHeight / 3.0 ) );

        /// <summary>
        /// Gets or sets the maximum drop down height
        /// </summary>
        [Bindable( true )]
        [TypeConverter( typeof( LengthConverter ) )]
        [Category( "Layout" )]
        public Double MaxDropDownHeight {
            get { return ( Double ) GetValue( MaxDropDownHeightProperty ); }
            set { SetValue( MaxDropDownHeightProperty, value ); }
        }

        #endregion MaxDropDownHeight
    }
}
