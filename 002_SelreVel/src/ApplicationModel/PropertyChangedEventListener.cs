namespace SelreVel.ApplicationModel
{
    using System;
    using System.ComponentModel;
    using System.Windows;

    /// <summary>
    /// Weakly listens for a <see cref="INotifyPropertyChanged.PropertyChanged"/> event.
    /// </summary>
    internal class PropertyChangedEventListener : IWeakEventListener
    {
        /// <summary>
        /// Source and handler are kept so ViewModel can find this listener again by the same pair
        /// when removing it.
        /// </summary>
        private readonly INotifyPropertyChanged _source;
        private readonly PropertyChangedEventHandler _handler;

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyChangedEventListener"/> class.
        /// </summary>
        /// <param name="source">The publishing source.</param>
        /// <param name="handler">Method called when a change occurs.</param>
        public PropertyChangedEventListener(INotifyPropertyChanged source, PropertyChangedEventHandler handler)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            if (handler == null)
            {
                throw new ArgumentNullException("handler");
            }

            this._source = source;
            this._handler = handler;
        }

        /// <summary>
        /// Gets the handler.
        /// </summary>
        public PropertyChangedEventHandler Handler
        {
            get {return this._handler;}
        }

        /// <summary>
        /// Gets the source.
        /// </summary>
        public INotifyPropertyChanged Source
        {
            get {return this._source;}
        }

        /// <see cref="IWeakEventListener.ReceiveWeakEvent"/>
        public Boolean ReceiveWeakEvent(Type managerType, Object sender, EventArgs e)
        {
            // The cast relies on this listener being registered only through
            // PropertyChangedEventManager, which delivers PropertyChangedEventArgs. Returning true
            // tells the weak event manager the event was handled.
            this._handler(sender, (PropertyChangedEventArgs)e);
            return true;
        }
    }
}
