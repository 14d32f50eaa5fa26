namespace SelreVel.ApplicationModel
{
    using System;
    using System.Collections.Specialized;
    using System.Windows;

    /// <summary>
    /// Weakly listens for a <see cref="INotifyCollectionChanged.CollectionChanged"/> event.
    /// </summary>
    internal class CollectionChangedEventListener : IWeakEventListener
    {
        private readonly INotifyCollectionChanged _source;
        private readonly NotifyCollectionChangedEventHandler _handler;

        public CollectionChangedEventListener(INotifyCollectionChanged source, NotifyCollectionChangedEventHandler handler)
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

        public NotifyCollectionChangedEventHandler Handler
        {
            get {return this._handler;}
        }

        public INotifyCollectionChanged Source
        {
            get {return this._source;}
        }

        /// <see cref="IWeakEventListener.ReceiveWeakEvent"/>
        public Boolean ReceiveWeakEvent(Type managerType, Object sender, EventArgs e)
        {
            this._handler(sender, (NotifyCollectionChangedEventArgs)e);
            return true;
        }
    }
}
