/*
 * Abstract bindable base for control view models: subclasses supply product and version strings, a
 * ControlDataModel, and Dispose.
 */
using System;
using SelreVel.Windows.Data;

namespace SelreVel.Controls
{
	public abstract class ControlViewModel : BindableObject, IDisposable
	{
		public abstract string Product { get; }
		public abstract string Version { get; }

		public abstract ControlDataModel DataModel { get; set; }

		public abstract void Dispose();

		protected ControlViewModel()
		{
		}
	}
}
