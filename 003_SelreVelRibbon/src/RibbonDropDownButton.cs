/*
 * A menu-based drop-down button that acts as an ICommand source, wraps its items in RibbonMenuItem
 * containers and reads two template parts, PART_Popup and PART_ToggleButton. It reacts when
 * Command is a RibbonCommand and either Command or the template changes. It rebuilds a
 * RibbonToolTip from the command and binds that tooltip so it hides while the toggle is checked.
 * It also gives the toggle a separate command of its own, which is executable only while the menu
 * has items.
 */
namespace SelreVel.Ribbon {
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Threading;

    public class RibbonDropDownButton : MenuBase, ICommandSource {
        private Popup ElementPopup = null;
        private RibbonToggleButton ElementDropDownToggle = null;

        #region Command

        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(
            "Command", typeof( ICommand ), typeof( RibbonDropDownButton ),
            new FrameworkPropertyMetadata( OnCommandChanged )
        );

        /// <summary>
        /// Command to invoke when this button is pressed.
        /// </summary>
        public ICommand Command {
            get { return ( ICommand ) GetValue( CommandProperty ); }
            set { SetValue( CommandProperty, value ); }
        }

        #endregion Command

        #region CommandParameter

        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register(
            "CommandParameter", typeof( object ), typeof( RibbonDropDownButton ),
            new FrameworkPropertyMetadata( null ) );

        /// <summary>
        /// Parameters to pass when invoking Command.
        /// </summary>
        public object CommandParameter {
            get { return GetValue( CommandParameterProperty ); }
            set { SetValue( CommandParameterProperty, value ); }
        }

        #endregion CommandParameter

        #region CommandTarget

        public static readonly DependencyProperty CommandTargetProperty = DependencyProperty.Register(
            "CommandTarget", typeof( IInputElement ), typeof( RibbonDropDownButton ),
            new FrameworkPropertyMetadata( null ) );

        public IInputElement CommandTarget {
            get { return ( IInputElement ) GetValue( CommandTargetProperty ); }
            set { SetValue( CommandTargetProperty, value ); }
        }

        #endregion CommandTarget

        #region ToolTip

        /// <summary>
        /// Only an unset tooltip is replaced. The command must have a title, a description or an
        /// image, and the template must already hold a RibbonToggleButton part. Before the template
        /// is applied the value stays null, which is why OnApplyTemplate coerces again.
        /// </summary>
        public static object CoerceToolTip( DependencyObject d, object value ) {
            // Give RibbonToolTip when Command is a RibbonCommand
            if ( value == null ) {
                var button = ( RibbonDropDownButton ) d;
                var command = button.Command as RibbonCommand;

                // Setup a default RibbonToolTip by default
                if ( command != null &&
                    ( !string.IsNullOrEmpty( command.ToolTipTitle ) || !string.IsNullOrEmpty( command.ToolTipDescription ) ||
                    command.ToolTipImageSource != null ) ) {
                    if ( button.GetTemplateChild( "PART_ToggleButton" ) is RibbonToggleButton ) {
                        value = new RibbonToolTip( command );
                    }
                }
            }
            return value;
        }

        static RibbonDropDownButton( ) {
            Type ownerType = typeof( RibbonDropDownButton );
            DefaultStyleKeyProperty.OverrideMetadata( ownerType, new FrameworkPropertyMetadata( ownerType ) );
            // The tooltip is recomputed on every CoerceValue call. ShowOnDisabled lets it appear
            // even while the button is disabled.
            ToolTipProperty.OverrideMetadata( ownerType, new FrameworkPropertyMetadata( null, CoerceToolTip ) );
            ToolTipService.ShowOnDisabledProperty.OverrideMetadata( ownerType, new FrameworkPropertyMetadata( true ) );
        }

        #endregion ToolTip

        public override void OnApplyTemplate( ) {
            base.OnApplyTemplate( );
            // The parts are read before the updates run, because both updates look up
            // PART_ToggleButton and achieve nothing until it exists.
            ElementPopup = GetTemplateChild( "PART_Popup" ) as Popup;
            ElementDropDownToggle = GetTemplateChild( "PART_ToggleButton" ) as RibbonToggleButton;
            UpdateToolTip( );
            UpdateToggleButtonCommand( );
        }

        protected override void OnLostMouseCapture( MouseEventArgs e ) {
            base.OnLostMouseCapture( e );

            var originalSource = e.OriginalSource as DependencyObject;
            var captured = Mouse.Captured as DependencyObject;
            // The popup closes only when this control itself lost capture and no other element has
            // taken it over.
            if ( ( originalSource == this ) && ( captured != this ) && ( captured == null ) ) {
                ElementPopup.IsOpen = false;
            }
        }

        /// <summary>
        /// Data items that are not already a RibbonMenuItem or a RibbonSeparator get a new
        /// RibbonMenuItem as their container.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride( ) {
            return new RibbonMenuItem( );
        }

        protected override bool IsItemItsOwnContainerOverride( object item ) {
            return item is RibbonMenuItem || item is RibbonSeparator;
        }

        protected override void PrepareContainerForItemOverride( DependencyObject element, object item ) {
            base.PrepareContainerForItemOverride( element, item );

            var container = element as RibbonMenuItem;
            if ( container != null ) {
                var itemCommand = item as ICommand;
                // An ICommand data item becomes the container's Command. A list of RibbonCommand
                // objects therefore yields menu items whose header, icon and tooltip are coerced
                // from each command.
                if ( itemCommand != null ) {
                    container.Command = itemCommand;
                }
            }
        }

        private static void OnCommandChanged( DependencyObject d, DependencyPropertyChangedEventArgs e ) {
            var button = ( RibbonDropDownButton ) d;
            button.UpdateToolTip( );
            button.UpdateToggleButtonCommand( );
        }

        private void UpdateToolTip( ) {
            // Re-coercion comes first so that the binding below attaches to the tooltip that is
            // current after the Command change.
            CoerceValue( ToolTipProperty );

            // Trigger visibility of tool tip based on drop down status
            var binding = new Binding( "IsChecked" );
            binding.Source = GetTemplateChild( "PART_ToggleButton" );
            // The converter maps checked to Collapsed, so the tooltip is hidden while the
            // drop-down toggle is checked and shown when it is not.
            binding.Converter = new RibbonBooleanToVisibilityConverter( );
            var toolTip = ToolTip as RibbonToolTip;
            // A tooltip that is not a RibbonToolTip gets no binding.
            if ( toolTip != null ) {
                toolTip.SetBinding( UIElement.VisibilityProperty, binding );
            }
        }

        private void UpdateToggleButtonCommand( ) {
            var toggleButton = ( RibbonToggleButton ) GetTemplateChild( "PART_ToggleButton" );
            var command = Command as RibbonCommand;
            if ( ( toggleButton != null ) && ( command != null ) ) {
                // The toggle never receives the outer Command. A fresh RibbonCommand is created on
                // each call, and whether it can execute depends on this control's item count.
                var intermediateCommand = new RibbonCommand( );
                intermediateCommand.CanExecute += IntermediateCommand_CanExecute;
                toggleButton.Command = intermediateCommand;
            }
        }

        private void IntermediateCommand_CanExecute( object sender, CanExecuteRoutedEventArgs e ) {
            // Otherwise CanExecute keeps its default of false, so with zero items the toggle
            // reports the command as not executable.
            if ( Items.Count > 0 ) {
                e.CanExecute = true;
            }
        }
    }
}
