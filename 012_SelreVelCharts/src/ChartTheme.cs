/*
 * Exposes chart brushes that read straight from ThemeManager's current theme, and tells bindings
 * to refresh whenever that theme is swapped or one of its properties changes. The constructor
 * attaches to the current theme's PropertyChanged and to ThemeManager.CurrentThemeChanged; on a
 * swap, OnThemeChanged moves the PropertyChanged subscription to the new theme. Both handlers
 * raise PropertyChanged with a null name, which signals that every property may have changed, so
 * no brush needs its own notification.
 */
namespace SelreVel.Charts
{
	using System;
	using System.ComponentModel;

	using SelreVel.ApplicationModel;
	using SelreVel.Windows.Media;

	using Brush = System.Windows.Media.Brush;

	public class ChartTheme : ViewModel
	{
		private Theme theme;

		/// <summary>
		/// Delegates are kept in fields so the exact instance that was added can later be removed
		/// from the old theme.
		/// </summary>
		private EventHandler themeChangedHandler;
		private PropertyChangedEventHandler themePropertyChangedHandler;

		public ChartTheme()
		{
			themeChangedHandler = OnThemeChanged;
			themePropertyChangedHandler = OnThemePropertyChanged;

			theme = ThemeManager.CurrentTheme;
			theme.PropertyChanged += themePropertyChangedHandler;

			ThemeManager.CurrentThemeChanged += themeChangedHandler;
		}

		public static ChartTheme Instance
		{
			get
			{
				return _instance;
			}
		}

		public Brush Background
		{
			get
			{
				return theme.Background1;
			}
		}

		public Brush GridLineBrush
		{
			get
			{
				return theme.GridLines;
			}
		}

		public Brush BorderBrush
		{
			get
			{
				return theme.Border1;
			}
		}

		public Brush TitleBrush
		{
			get
			{
				return theme.Heading1;
			}
		}

		public Brush ScaleBrush
		{
			get
			{
				return theme.Text1;
			}
		}

		public Brush ScaleBackground
		{
			get
			{
				return theme.Background1;
			}
		}

		public Brush ScaleLabelBrush
		{
			get
			{
				return theme.Text2;
			}
		}

		public Brush StudyLabelBrush
		{
			get
			{
				return theme.Heading2;
			}
		}

		public Brush CursorBrush
		{
			get
			{
				return theme.Cursor;
			}
		}

		public Brush CursorBackground
		{
			get
			{
				return theme.Background1;
			}
		}

		public Brush CursorForeground
		{
			get
			{
				return theme.Text1;
			}
		}

		public Brush LockedScaleBrush
		{
			get
			{
				return theme.Cyan;
			}
		}

		private void OnThemeChanged(object sender, EventArgs e)
		{
			if (theme != null)
			{
				theme.PropertyChanged -= themePropertyChangedHandler;
			}

			theme = ThemeManager.CurrentTheme;

			if (theme != null)
			{
				theme.PropertyChanged += themePropertyChangedHandler;
			}

			RaisePropertyChanged(null);
		}

		private void OnThemePropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			RaisePropertyChanged(null);
		}

		/// <summary>
		/// Created by the type initialiser, so Instance returns one shared object that is already
		/// subscribed.
		/// </summary>
		private static ChartTheme _instance = new ChartTheme();
	}
}
