namespace SelreVel.IO
{
	/// <summary>
	/// This class encapsulates the parameters for a File or Folder dialog.
	/// </summary>
	public class DialogParms
	{
		/// <summary>
		/// All five values are set once in the constructor and passed through unchanged. None is
		/// checked, so any of them may be null.
		/// </summary>
		readonly string initialFileName;
		readonly string initialDirectory;
		/// <summary>
		/// Expected with its leading dot, as in ".txt".
		/// </summary>
		readonly string defaultExt;
		readonly string title;
		readonly string filter;
		
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="initialFileName"></param>
		/// <param name="initialDirectory"></param>
		/// <param name="defaultExt">The default extension, e.g., ".txt".</param>
		/// <param name="title"></param>
		/// <param name="filter">Specified like "Ascii Files (*.blw)|*.blw|All Files (*.*)|*.*".</param>
		public DialogParms( string initialFileName, string initialDirectory,
			string defaultExt, string title, string filter)
		{
			this.initialFileName = initialFileName;
			this.initialDirectory = initialDirectory;
			this.defaultExt = defaultExt;
			this.title = title;
			this.filter = filter;
		}

		/// <summary>
		/// Gets the default extension.
		/// </summary>
		public string DefaultExt
		{
			get { return defaultExt; }
		}

		/// <summary>
		/// Gets the initial file name.
		/// </summary>
		public string InitialFileName
		{
			get { return initialFileName; }
		}

		/// <summary>
		/// Gets the initial directory.
		/// </summary>
		public string InitialDirectory
		{
			get { return initialDirectory; }
		}

		/// <summary>
		/// Gets the dialog title.
		/// </summary>
		public string Title
		{
			get { return title; }
		}

		/// <summary>
		/// Gets the filter.
		/// </summary>
		public string Filter
		{
			get { return filter; }
		}
	}
}
