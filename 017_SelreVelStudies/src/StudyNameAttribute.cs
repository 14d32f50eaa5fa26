/*
 * A display-name attribute that treats its value as a resource key and swaps in the localized name
 * from the study resources the first time DisplayName is read.
 */
using SelreVel.Studies.Properties;
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace SelreVel.Studies
{
    [AttributeUsage(AttributeTargets.All)]
    public class StudyNameAttribute : DisplayNameAttribute
    {
        private bool localized;
        #region override

        public StudyNameAttribute()
            : base()
        { }
        public StudyNameAttribute(string displayName)
            : base(displayName)
        { }

        public override string DisplayName
        {
            get
            {
                // The lookup runs only once per instance. When the key has no resource entry,
                // GetString returns null and the key text itself is shown from then on.
                if (!localized)
                {
                    localized = true;
                    string value = Resources.ResourceManager.GetString(DisplayNameValue);
                    if (value != null)
                    {
                        DisplayNameValue = value;
                    }
                }
                return DisplayNameValue;

            }
        }


        #endregion


    }

}
