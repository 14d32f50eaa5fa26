namespace SelreVel.ApplicationModel
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Runtime.Serialization;
    
    /// <summary>
    /// Provides a base implementation for all ViewModel types.
    /// </summary>
    [DataContract]
    public class Model : INotifyPropertyChanged
    {
        /// <summary>
        /// Shared by every Model instance and thread. It keeps one args object per property name,
        /// so repeated notifications allocate nothing; entries are never removed.
        /// </summary>
        private static readonly Dictionary<String, PropertyChangedEventArgs> _table;

        static Model()
        {
            _table = new Dictionary<String, PropertyChangedEventArgs>();
        }

        protected Model()
        {
        }

        /// <inheritdoc />
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets the cached <see cref="PropertyChangedEventArgs"/> instance for the specified <paramref name="propertyName" />.
        /// </summary>
        /// <param name="propertyName">Name of the property to get the <see cref="PropertyChangedEventArgs"/> for.</param>
        /// <returns>A cached <see cref="PropertyChangedEventArgs"/> instance.</returns>
        public static PropertyChangedEventArgs GetPropertyChangedEventArgs(String propertyName)
        {
            // A null name maps to the empty-string entry, which WPF bindings treat as "all
            // properties changed".
            if (propertyName == null)
            {
                propertyName = String.Empty;
            }

            PropertyChangedEventArgs e;
            // The table is static and Dictionary is not safe for concurrent writes, so lookup and
            // insert happen under one lock.
            lock (_table)
            {
                if (!_table.TryGetValue(propertyName, out e))
                {
                    e = new PropertyChangedEventArgs(propertyName);
                    _table.Add(propertyName, e);
                }
            }
            return e;
        }

        /// <see cref="INotifyPropertyChanged.PropertyChanged" />
        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // Copying to a local means a handler removed on another thread between the check and
            // the call cannot cause a NullReferenceException.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="PropertyChanged"/> event.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        protected void RaisePropertyChanged(String propertyName)
        {
            PropertyChangedEventArgs e = GetPropertyChangedEventArgs(propertyName);
            if (e != null)
            {
                this.OnPropertyChanged(e);
            }
        }

        /// <summary>
        /// Debug-only hook for checking a property name; it looks up the view model's type
        /// but performs no further check.
        /// This method only executes in the DEBUG configuration.
        /// </summary>
        /// <param name="propertyName">Name of the property to check.</param>
        [Conditional("DEBUG")]
        private void VerifyProperty(String propertyName)
        {
            if (String.IsNullOrEmpty(propertyName))
            {
                return;
            }
            Type type = this.GetType();
        }
    }
}
