/*
 * Watches a property on any DependencyObject by binding its own Value property one way to a path
 * on that object. When the bound value changes, the Value callback raises ValueChanged with the
 * listener as sender and with the old and new values. Dispose removes the binding and so ends the
 * notifications.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace SelreVel.Windows
{
    public class PropertyChangedListener : DependencyObject, IDisposable
    {
        public PropertyChangedListener(DependencyObject source, string path) : this(source, new PropertyPath(path))
        {
        }

        public PropertyChangedListener(DependencyObject source, DependencyProperty property) : 
            this(source, new PropertyPath(property))
        {
        }

        public PropertyChangedListener(DependencyObject source, PropertyPath path)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }

            // The source is also kept weakly for the Source property, which returns null once the
            // object has been collected.
            _source = new WeakReference(source);

            binding = new Binding();
            binding.Path = path;
            binding.Mode = BindingMode.OneWay;
            binding.Source = source;
            BindingOperations.SetBinding(this, ValueProperty, binding);
        }

        public DependencyObject Source
        {
            get
            {
                // Any exception while reading the weak reference becomes null.
                try
                {
                    return _source.IsAlive ? _source.Target as DependencyObject : null;
                }
                catch
                {
                    return null;
                }
            }
        }

        #region Value
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value",
            typeof(object),
            typeof(PropertyChangedListener), 
            new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnPropertyChanged)));

        /// <summary>
        /// Runs when the bound value changes. The handler is copied first, so an unsubscribe
        /// between the test and the call cannot make it null.
        /// </summary>
        private static void OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PropertyChangedListener listener = (PropertyChangedListener)d;

            var handler = listener.ValueChanged;
            if (handler != null)
            {
                handler(d, e);
            }
        }

        public object Value
        {
            get
            {
                return GetValue(ValueProperty);
            }
            set
            {
                SetValue(ValueProperty, value);
            }
        }
        #endregion

        public event DependencyPropertyChangedEventHandler ValueChanged;

        public void Dispose()
        {
            // Clearing the binding drops Value back to its null default, which can itself raise
            // one last ValueChanged.
            BindingOperations.ClearBinding(this, ValueProperty);
        }

        private WeakReference _source;
        private Binding binding;
    }
}
