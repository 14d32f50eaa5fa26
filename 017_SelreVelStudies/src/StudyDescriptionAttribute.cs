/*
 * A description attribute that holds a resource key. On first read it returns the localized text
 * from the study resources, or the key itself when the resources have no entry for it.
 */
using SelreVel.Studies.Properties;
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace SelreVel.Studies
{
    [AttributeUsage(AttributeTargets.All)]
    public class StudyDescriptionAttribute : DescriptionAttribute
    {
        public StudyDescriptionAttribute()
            : base()
        {
        }

        public StudyDescriptionAttribute(string description)
            : base(description)
        {
        }


        public override string Description
        {
            get
            {
                // The flag is set before the lookup, so the resources are checked at most once per
                // attribute instance, and a miss leaves the raw key in place for every later read.
                if (!localized)
                {
                    localized = true;
                    string value = Resources.ResourceManager.GetString(DescriptionValue);
                    if (value != null)
                    {
                        DescriptionValue = value;
                    }
                }
                return DescriptionValue;
            }
        }

        private bool localized;
    }
}
