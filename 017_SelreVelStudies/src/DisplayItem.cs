/*
 * A bindable item that stores its own display color and a flag saying whether to use it, which
 * lets containers such as DisplayCollection and DisplayList stamp both onto it.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using SelreVel.Windows.Data;
using SelreVel.Windows.Media;

namespace SelreVel.Studies
{
	[DataContract]
	public class DisplayItem : BindableObject, IDisplayColor
	{
		#region Protected Fields
		private ThemeColor displayColor;
		private bool useDisplayColor;
		#endregion // Protected Fields

		#region Public Properties
		/// <summary>
		/// Hidden from property browsers; the setter only stores the value and makes no
		/// change-notification call.
		/// </summary>
		[Browsable(false)]
		public virtual ThemeColor DisplayColor
		{
			get
			{
				return displayColor;
			}
			set
			{
				displayColor = value;
			}
		}

		[Browsable(false)]
		public virtual bool UseDisplayColor
		{
			get
			{
				return useDisplayColor;
			}
			set
			{
				useDisplayColor = value;
			}
		}
		#endregion // Public Properties

		#region Public Methods
		/// <summary>
		/// The supplied color is returned unless the flag is set.
		/// </summary>
		public virtual ThemeColor GetColor(ThemeColor color)
		{
			return useDisplayColor ? displayColor : color;
		}

		/// <summary>
		/// Copies the display color settings from the given item
		/// </summary>
		/// <param name="item"></param>
		public virtual void CopyFrom(DisplayItem item)
		{
			// Reads the other item's fields directly, so overrides of its properties are bypassed,
			// and a null item throws a NullReferenceException.
			displayColor = item.displayColor;
			useDisplayColor = item.useDisplayColor;
		}
		#endregion // Public Methods
	}
}
