/*
 * Keeps a name-to-theme registry and one current theme, and tells subscribers when the current
 * theme is replaced. Subscribers are held only through weak references to their handler delegates,
 * so each must keep its own delegate referenced. Registering a theme does not activate it;
 * SetTheme or the CurrentTheme setter does that, and only an actual change of reference raises
 * CurrentThemeChanged. Dead references are pruned whenever the event is raised or a handler is
 * removed.
 */
using System;
using System.Collections.Generic;

namespace SelreVel.Windows.Media
{
    public static class ThemeManager
    {
        static Dictionary<string, Theme> _themes;
        static Theme _currentTheme;
        static List<WeakReference> _themeChangedHandlers;

        static ThemeManager()
        {
            _themes = new Dictionary<string, Theme > ();
            // A default Theme, so CurrentTheme has a value before any theme is set.
            _currentTheme = new Theme();
            _themeChangedHandlers = new List<WeakReference > ();
        }

        /// <summary>
        /// Gets the current theme.
        /// </summary>
        public static Theme CurrentTheme
        {
            get { return _currentTheme; }
            set
            {
                // Assigning the theme that is already current raises nothing.
                if (_currentTheme != value)
                {
                    _currentTheme = value;

                    CallWeakReferenceHandlers(_themeChangedHandlers);
                }
            }
        }

        public static void RegisterTheme(string name, Theme theme)
        {
            // The first registration under a name wins, and later ones are ignored without error.
            if (!_themes.ContainsKey(name))
            {
                _themes.Add(name, theme);
            }
        }

        public static Theme GetTheme(string name)
        {
            Theme theme = null;

            if (_themes.TryGetValue(name, out theme))
            {
                return theme;
            }

            return null;
        }

        public static void SetTheme(string name)
        {
            Theme theme = null;
            // An unknown name leaves the current theme unchanged and raises no event.
            if (_themes.TryGetValue(name, out theme))
            {
                CurrentTheme = theme;
            }
        }

        public static event EventHandler CurrentThemeChanged
        {
            add
            {
                lock (_themeChangedHandlers)
                {
                    // Adding the same delegate twice stores two entries, so it is then called
                    // twice per change.
                    AddWeakReferenceHandler(ref _themeChangedHandlers, value);
                }
            }
            remove
            {
                lock (_themeChangedHandlers)
                {
                    RemoveWeakReferenceHandler(_themeChangedHandlers, value);
                }
            }
        }

        internal static void AddWeakReferenceHandler(ref List<WeakReference> handlers, EventHandler handler)
        {
            handlers.Add(new WeakReference(handler));
        }

        internal static void CallWeakReferenceHandlers(List<WeakReference> handlers)
        {
            if (handlers != null)
            {
                EventHandler[] callees = new EventHandler[handlers.Count];
                int count = 0;

                // Walks backward so that RemoveAt does not shift entries not yet visited. As a
                // result, live handlers run in reverse order of subscription: with A, B and C
                // subscribed, C runs first, then B, then A.
                for (int i = handlers.Count - 1; i >= 0; --i)
                {
                    WeakReference reference = handlers[i];
                    EventHandler handler = reference.Target as EventHandler;
                    if (handler == null)
                    {
                        // Clean up old handlers that have been collected                    
                        handlers.RemoveAt(i);
                    }
                    else
                    {
                        // The array holds the live delegates strongly until they have run.
                        callees[count] = handler;
                        count++;
                    }
                }

                // Call the handlers that we snagged as live references
                for (int i = 0; i < count; i++)
                {
                    // The sender is always null, so handlers read CurrentTheme to learn the new
                    // theme.
                    callees[i](null, EventArgs.Empty);
                }
            }
        }

        internal static void RemoveWeakReferenceHandler(List<WeakReference> handlers, EventHandler handler)
        {
            if (handlers != null)
            {
                for (int i = handlers.Count - 1; i >= 0; --i)
                {
                    WeakReference reference = handlers[i];
                    EventHandler existingHandler = reference.Target as EventHandler;
                    // Delegate equality compares target and method, so a newly created equivalent
                    // delegate also matches, and every matching entry is removed, not just one.
                    if ((existingHandler == null) || (existingHandler == handler))
                    {
                        // Clean up old handlers that have been collected 
                        // in addition to the handler that is to be removed.
                        handlers.RemoveAt(i);
                    }
                }
            }
        }
    }
}
