/*
 * Immutable event data naming the changed preference key and its new value, both set once in the
 * constructor. The value is an untyped object.
 */
using System;


namespace Nap.Event
{
    public class PreferenceChangeEventArgs : EventArgs
    {
        private readonly string key;

        public string Key
        {
            get { return key; }
        }

        private readonly object newVal;

        public object NewValue
        {
            get { return newVal; }
        }


        public PreferenceChangeEventArgs(string key, object newVal)
        {
            this.key = key;
            this.newVal = newVal;
        }
    }
}
