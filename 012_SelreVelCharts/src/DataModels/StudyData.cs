/*
 * Base model for a study: its plotted lines and the counts of sub overlays and sub indicators. It
 * uses the Dispose and Dispose(bool) pair, which subclasses extend by overriding the virtual
 * method.
 */
using System;
using System.Collections.Generic;

namespace SelreVel.Charts.DataModels
{
    public class StudyData: IDisposable
    {
        #region Constructors

        public StudyData()
        {
            Lines = new List<StudyLineData>();

            CountSubOverlay = 0;
            CountSubIndicator = 0;
        }

        #endregion

        #region Properties

        public IList<StudyLineData> Lines
        {
            get;
            set;
        }

        public int CountSubOverlay
        {
            get;
            set;
        }

        public int CountSubIndicator
        {
            get;
            set;
        }
        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Private to this class, so a subclass keeps its own flag and each level guards only its
        /// own cleanup.
        /// </summary>
        private Boolean _disposed;

        /// <summary>
        /// Returns at once if already disposed; otherwise drops Lines without disposing the line
        /// objects. The flag takes the value of disposing, so only a true call marks the object
        /// disposed. After a false call, another full call still runs.
        /// </summary>
        protected virtual void Dispose(Boolean disposing)
        {
            if (_disposed)
            {
                return;
            }

            if (this.Lines != null)
            {
                this.Lines = null;
            }

            _disposed = disposing;
        }

        #endregion
    }
}
