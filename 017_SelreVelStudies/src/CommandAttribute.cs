/*
 * An attribute that carries an ICommand, supplied either through the constructor or through the
 * Command property.
 */
using System;
using System.Windows.Input;

namespace SelreVel.Studies
{
	public class CommandAttribute : Attribute
	{
		private ICommand _command;

		public CommandAttribute()
		{
		}

		public CommandAttribute(ICommand command)
		{
			_command = command;
		}

		public ICommand Command
		{
			get { return _command; }
			set { _command = value; }
		}
	}
}
