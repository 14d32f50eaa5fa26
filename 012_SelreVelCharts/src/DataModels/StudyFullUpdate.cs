/*
 * Study model extended with identity, flags, the raw inputs object, extra named values, a line
 * index, a parameter label and scale data. Its Dispose override clears Extra and Inputs, then
 * passes on to StudyData to clear Lines.
 */
using SelreVel.Charts.ViewModels;
using System;
using System.Collections.Generic;

namespace SelreVel.Charts.DataModels
{
    public class StudyFullUpdate: StudyData
    {
        #region Constructors

        public StudyFullUpdate()
        {
            // Extra starts empty, while Inputs stays null until set.
            Extra = new Dictionary<string,object>();
        }
        #endregion

        #region Properties

        public string ID
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        public StudyFlags Flags
        {
            get;
            set;
        }

        public StudyTypeFlags TypeFlags
        {
            get;
            set;
        }

        public Dictionary<String, Object> Extra
        {
            get;
            set;
        }

        public Object Inputs
        {get;set;}
        
        public int LineIndex
        {
            get;
            set;
        }

        public String ParamValLabel
        {
            get;
            set;
        }

        /// <summary>
        /// Scale of study and it's subWindow
        /// </summary>
        public int Scale { get; set; }

        /// <summary>
        /// Greatest scale of main study, and its subWindows.
        /// </summary>
        public int MaxDataScale { get; set; }

        /// <summary>
        /// Ignores the disposing argument and marks this level disposed on any call. It then passes
        /// true to the base, which clears Lines and sets its own flag. A second call returns at the
        /// first check, so the base does not run again.
        /// </summary>
        protected override void  Dispose(bool disposing)
        {
 	        if (_disposed)
            {
                return;
            }
            if (Extra != null)
            {
                Extra = null;
            }
            if (Inputs != null)
            {
                Inputs = null;
            }
            _disposed = true;
            base.Dispose(_disposed);
        }

        /// <summary>
        /// Separate from the private StudyData flag of the same name; each flag is set by its own
        /// Dispose.
        /// </summary>
        private Boolean _disposed;

        #endregion
    }
}
