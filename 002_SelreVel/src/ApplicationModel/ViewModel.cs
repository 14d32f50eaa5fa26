namespace SelreVel.ApplicationModel
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Linq;
 
    /// <summary>
    /// Base class for all ViewModel classes in the application.
    /// It provides support for property change notifications 
    /// and has a DisplayName property.  This class is abstract.
    /// </summary>
    public abstract class ViewModel : Model, IDisposable
    {
        /// <summary>
        /// The weak event managers hold listeners only weakly. These lists keep them alive for the
        /// view model's lifetime; without them the listeners could be collected and the handlers
        /// would stop firing.
        /// </summary>
        private List<PropertyChangedEventListener> _propertyChangedListeners;
        private List<CollectionChangedEventListener> _collectionChangedListeners;

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="ViewModel"/> class.
		/// </summary>
		protected ViewModel()
		{
		}

		#endregion // Constructor
 
		/// <summary>
		/// Gets/sets a user-friendly name for this object.
		/// </summary>
		public virtual String DisplayName 
		{ 
			get;
            protected set;
		}

        /// <inheritdoc />
        public void Dispose()
        {
            this.OnDispose();
        }

        /// <summary>
        /// Invoked when this object is being removed from the application
        /// and will be subject to garbage collection.
        /// </summary>
        protected virtual void OnDispose()
        {
        }

        #region Event Listeners

        /// <summary>
        /// Created on first use, so view models that never subscribe allocate no list.
        /// </summary>
        private List<PropertyChangedEventListener> PropertyChangedListeners
        {
            get
            {
                if (this._propertyChangedListeners == null)
                {
                    this._propertyChangedListeners = new List<PropertyChangedEventListener>();
                }
                return this._propertyChangedListeners;
            }
        }

        private List<CollectionChangedEventListener> CollectionChangedListeners
        {
            get
            {
                if (this._collectionChangedListeners == null)
                {
                    this._collectionChangedListeners = new List<CollectionChangedEventListener>();
                }
                return this._collectionChangedListeners;
            }
        }

        /// <summary>
        /// Adds a <see cref="PropertyChangedEventHandler"/> to the specified observable object.
        /// </summary>
        /// <param name="source">Observable object.</param>
        /// <param name="handler">Handler.</param>
        protected void AddPropertyChangedHandler(INotifyPropertyChanged source, PropertyChangedEventHandler handler)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            if (handler == null)
            {
                throw new ArgumentNullException("handler");
            }

            // Each call creates a new listener. Adding the same source and handler twice makes the
            // handler run twice per event, and one removal undoes only one of them.
            var listener = new PropertyChangedEventListener(source, handler);
            this.PropertyChangedListeners.Add(listener);
            // String.Empty subscribes to changes of every property on the source rather than one
            // named property.
            PropertyChangedEventManager.AddListener(source, listener, String.Empty);
        }

        /// <summary>
        /// Adds a <see cref="NotifyCollectionChangedEventHandler"/> to the specified observable collection.
        /// </summary>
        /// <param name="source">Observable collection.</param>
        /// <param name="handler">Handler.</param>
        protected void AddCollectionChangedHandler(INotifyCollectionChanged source, NotifyCollectionChangedEventHandler handler)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            if (handler == null)
            {
                throw new ArgumentNullException("handler");
            }

            var listener = new CollectionChangedEventListener(source, handler);
            this.CollectionChangedListeners.Add(listener);
            CollectionChangedEventManager.AddListener(source, listener);
        }

        /// <summary>
        /// Removes a <see cref="PropertyChangedEventHandler"/> from the specified observable object.
        /// </summary>
        /// <param name="source">Observable object.</param>
        /// <param name="handler">Handler.</param>
        protected void RemovePropertyChangedHandler(INotifyPropertyChanged source, PropertyChangedEventHandler handler)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            if (handler == null)
            {
                throw new ArgumentNullException("handler");
            }

            // Matches by source reference and delegate equality. LastOrDefault takes the most
            // recently added duplicate; if nothing matches, the call does nothing.
            var listener = this.PropertyChangedListeners.LastOrDefault(l => l.Source == source && l.Handler == handler);
            if (listener != null)
            {
                this.PropertyChangedListeners.Remove(listener);
                // Uses the same empty property name as the add call, or the manager would not find
                // the registration.
                PropertyChangedEventManager.RemoveListener(source, listener, String.Empty);
            }
        }

        /// <summary>
        /// Removes a <see cref="NotifyCollectionChangedEventHandler"/> from the specified observable collection.
        /// </summary>
        /// <param name="source">Observable collection.</param>
        /// <param name="handler">Handler.</param>
        protected void RemoveCollectionChangedHandler(INotifyCollectionChanged source, NotifyCollectionChangedEventHandler handler)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            if (handler == null)
            {
                throw new ArgumentNullException("handler");
            }
            
            // Same matching rule as for property handlers: the latest matching listener goes, and
            // no match means nothing happens.
            var listener = this.CollectionChangedListeners.LastOrDefault(l => l.Source == source && l.Handler == handler);
            if (listener != null)
            {
                this.CollectionChangedListeners.Remove(listener);
                CollectionChangedEventManager.RemoveListener(source, listener);
            }
        }

        #endregion // Event Listeners
    }
}
