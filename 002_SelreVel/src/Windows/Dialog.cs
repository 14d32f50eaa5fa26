/*
 * Implements a movable in-page dialog that its control template draws inside a Popup.
 * OnApplyTemplate looks up the popup, caption and close button parts. Show opens the popup, may
 * position it and moves focus, and the caption drag handlers shift the popup's offsets with the
 * mouse. Clicks on default, cancel or close buttons and Alt+F4 set DialogResult and call Close.
 * Close raises a cancelable Closing before shutting the popup, and the popup's own Closed event is
 * relayed as the dialog's Closed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace SelreVel.Windows
{
    [TemplatePart(Name = "PART_CloseButton", Type = typeof(Button))]
    [TemplatePart(Name = "PART_Popup", Type = typeof(Popup))]
    public class Dialog : ContentControl
    {
        static Dialog()
        {
            // CornerRadius is registered without metadata, so its default is the default
            // CornerRadius value.
            CornerRadiusProperty = DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(Dialog), null);
            CloseButtonVisibilityProperty = DependencyProperty.Register("CloseButtonVisibility", typeof(Visibility), typeof(Dialog), new FrameworkPropertyMetadata(Visibility.Visible));
            // The default caption brush is a vertical gradient whose second stop sits at 0.1, so
            // the second color pads the rest of the height.
            CaptionBackgroundProperty = DependencyProperty.Register("CaptionBackground", typeof(Brush), typeof(Dialog), new FrameworkPropertyMetadata(new LinearGradientBrush()
            {
                StartPoint = new Point(0, 0),
                EndPoint = new Point(0, 1),
                GradientStops = new GradientStopCollection()
                {
                    new GradientStop()
                    {
                        Color = Color.FromArgb(255, 0x00, 0x54, 0xE3),
                        Offset = 0
                    },
                    new GradientStop()
                    {

                        Color = Color.FromArgb(255, 0x3D, 0x95, 0xFF),
                        Offset = 0.1
                    }
                }
            }));
            DialogBorderBrushProperty = DependencyProperty.Register("DialogBorderBrush", typeof(Brush), typeof(Dialog), new FrameworkPropertyMetadata(new SolidColorBrush(Color.FromArgb(255, 0, 0, 160))));
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(Dialog), new FrameworkPropertyMetadata(typeof(Dialog)));
            // Left, Top and Title reuse the Window properties through AddOwner and share their
            // identifiers and metadata.
            LeftProperty = Window.LeftProperty.AddOwner(typeof(Dialog));
            TopProperty = Window.TopProperty.AddOwner(typeof(Dialog));
            TitleProperty = Window.TitleProperty.AddOwner(typeof(Dialog));
        }

        public Dialog()
        {
            // Passing true also receives clicks that inner handlers already marked handled, so
            // buttons inside the content still close the dialog.
            AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(OnButtonClick), true);
        }

        #region Template

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Each part is optional. Without a popup, Show, Close and dragging do nothing. Without
            // a caption there is no dragging. Without a close button, only default buttons, cancel
            // buttons and Alt+F4 set the result.
            popup = (Popup)GetTemplateChild("PART_Popup");
            if (popup != null)
            {
                popup.Closed += popup_Closed;
            }

            caption = (UIElement)GetTemplateChild("PART_Caption");
            if (caption != null)
            {
                caption.MouseLeftButtonDown += caption_MouseLeftButtonDown;
            }

            closeButton = (Button)GetTemplateChild("PART_CloseButton");
        }

        #endregion

        #region Properties

        #region Left

        public double Left
        {
            get
            {
                return (double)GetValue(LeftProperty);
            }
            set
            {
                SetValue(LeftProperty, value);
            }
        }

        public static readonly DependencyProperty LeftProperty;

        #endregion

        #region Top

        public double Top
        {
            get
            {
                return (double)GetValue(TopProperty);
            }
            set
            {
                SetValue(TopProperty, value);
            }
        }

        public static readonly DependencyProperty TopProperty;

        #endregion

        #region CornerRadius

        public CornerRadius CornerRadius
        {
            get
            {
                return (CornerRadius)GetValue(CornerRadiusProperty);
            }
            set
            {
                SetValue(CornerRadiusProperty, value);
            }
        }

        public static readonly DependencyProperty CornerRadiusProperty;

        #endregion

        #region DialogResult

        /// <summary>
        /// This is a plain field, not a dependency property, so it cannot be a binding target; the
        /// click and key handlers write it before closing.
        /// </summary>
        [System.ComponentModel.TypeConverter(typeof(DialogResultConverter))]
        public bool? DialogResult
        {
            get
            {
                return result;
            }

            set
            {
                result = value;
            }
        }

        #endregion

        #region Title

        public object Title
        {
            get
            {
                return GetValue(TitleProperty);
            }
            set
            {
                SetValue(TitleProperty, value);
            }
        }

        public static readonly DependencyProperty TitleProperty;

        #endregion

        #region CloseButtonVisibility

        public Visibility CloseButtonVisibility
        {
            get
            {
                return (Visibility)GetValue(CloseButtonVisibilityProperty);
            }
            set
            {
                SetValue(CloseButtonVisibilityProperty, value);
            }
        }

        public static readonly DependencyProperty CloseButtonVisibilityProperty;

        #endregion

        #region CaptionBackground

        public Brush CaptionBackground
        {
            get
            {
                return (Brush)GetValue(CaptionBackgroundProperty);
            }
            set
            {
                SetValue(CaptionBackgroundProperty, value);
            }
        }

        public static readonly DependencyProperty CaptionBackgroundProperty;

        #endregion

        #region DialogBorderBrush

        public Brush DialogBorderBrush
        {
            get
            {
                return (Brush)GetValue(DialogBorderBrushProperty);
            }
            set
            {
                SetValue(DialogBorderBrushProperty, value);
            }
        }

        public static readonly DependencyProperty DialogBorderBrushProperty;

        #endregion

        #region WindowStartupLocation

        /// <summary>
        /// Defaults to Manual, the enum's zero value, and Show then leaves the position alone; only
        /// CenterOwner is acted on.
        /// </summary>
        public WindowStartupLocation WindowStartupLocation
        {
            get
            {
                return startuplocation;
            }
            set
            {
                startuplocation = value;
            }
        }

        #endregion
        #endregion

        #region Events

        /// <summary>
        /// Starts a drag only when there is a popup to move, and captures the mouse on the dialog
        /// so moves and the release arrive even outside the caption.
        /// </summary>
        private void caption_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (popup != null)
            {
                isDragging = true;
                dragPoint = e.GetPosition(popup);
                CaptureMouse();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Ends a drag started on the caption; a release that is not part of a drag is left
        /// unhandled.
        /// </summary>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (isDragging)
            {
                isDragging = false;
                ReleaseMouseCapture();
                e.Handled = true;
            }
            base.OnMouseLeftButtonUp(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (isDragging)
            {
                Point current = e.GetPosition(popup);
                double left = popup.HorizontalOffset;
                double top = popup.VerticalOffset;
                // The popup moves by the mouse's shift since the last point, measured against the
                // popup. For example, offsets (100, 50), last point (10, 10) and current (15, 12)
                // give offsets (105, 52).
                double x = left + (current.X - dragPoint.X);
                double y = top + (current.Y - dragPoint.Y);
                popup.HorizontalOffset = x;
                popup.VerticalOffset = y;
                // Shifting the last point by the same amount makes it equal the current position,
                // (15, 12) in the example, so the next move is measured from here and not from the
                // drag start.
                dragPoint.Offset(x - left, y - top);
                e.Handled = true;
            }
            base.OnMouseMove(e);
        }
        #endregion

        #region Methods

        /// <summary>
        /// Opens the popup before positioning, then focuses the content if it is a Control, or else
        /// the dialog itself; it returns at once without waiting for a close.
        /// </summary>
        public virtual void Show()
        {
            if (popup != null)
            {
                popup.IsOpen = true;
            }
            if (startuplocation != System.Windows.WindowStartupLocation.Manual)
            {
                SetStartupLocation();
            }

            Control c = Content as Control;
            if (c != null)
            {
                c.Focus();
            }
            else
            {
                Focus();
            }
        }

        /// <summary>
        /// Centers the dialog over its visual parent: a parent of 800 by 600 and a dialog of 200 by
        /// 100 give (300, 250).
        /// </summary>
        private void SetStartupLocation()
        {
            if (startuplocation == WindowStartupLocation.CenterOwner)
            {
                FrameworkElement parent = VisualParent as FrameworkElement;
                if (parent != null)
                {
                    Point p = new Point(parent.ActualWidth / 2 - this.ActualWidth / 2, parent.ActualHeight / 2 - this.ActualHeight / 2);
                    // Without UI permission the point stays relative to the parent instead of
                    // being converted to screen coordinates.
                    if (PermissionHelper.HasUIPermission)
                    {
                        p = parent.PointToScreen(p);
                    }
                    Left = p.X;
                    Top = p.Y;
                }
            }
        }

        /// <summary>
        /// Does nothing unless the popup is open, and a Closing handler that sets Cancel keeps it
        /// open; Closed comes later from the popup's own Closed event.
        /// </summary>
        public virtual void Close()
        {
            if (popup != null && popup.IsOpen)
            {
                System.ComponentModel.CancelEventArgs e = new System.ComponentModel.CancelEventArgs();
                OnClosing(e);
                if (!e.Cancel)
                {
                    popup.IsOpen = false;
                }
            }
        }

        /// <summary>
        /// IsDefault is tested first, so a button that is both default and cancel yields true.
        /// </summary>
        private void OnButtonClick(object sender, RoutedEventArgs e)
        {
            Button button = e.OriginalSource as Button;
            if (button != null)
            {
                if (button.IsDefault)
                {
                    result = true;
                    Close();
                }
                else
                    if (button.IsCancel || button == closeButton)
                    {
                        result = false;
                        Close();
                    }
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Alt turns F4 into a system key, so SystemKey is read when Key is System; the event
            // is not marked handled and still reaches the base class.
            if ((e.Key == Key.System ? e.SystemKey : e.Key) == Key.F4 && (Keyboard.Modifiers & ModifierKeys.Alt) != 0)
            {
                result = false;
                Close();
            }
            base.OnKeyDown(e);
        }
        #endregion

        #region Events
        public event System.ComponentModel.CancelEventHandler Closing;

        protected virtual void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            if (Closing != null)
            {
                Closing(this, e);
            }
        }

        public event EventHandler Closed;

        protected virtual void OnClosed(EventArgs e)
        {
            if (Closed != null)
            {
                Closed(this, e);
            }
        }

        /// <summary>
        /// Relays every close of the popup, whether from Close or from anything else that sets
        /// IsOpen to false, as the dialog's Closed event.
        /// </summary>
        private void popup_Closed(object sender, EventArgs e)
        {
            OnClosed(e);
        }

        #endregion

        #region Fields
        private bool? result;
        private UIElement caption;
        private Button closeButton;
        private Popup popup;
        private WindowStartupLocation startuplocation;
        #endregion

        /// <summary>
        /// True only while a caption drag holds mouse capture, which is also what lets OnMouseMove
        /// use the popup without a null test.
        /// </summary>
        private bool isDragging;
        private Point dragPoint;
    }
}
