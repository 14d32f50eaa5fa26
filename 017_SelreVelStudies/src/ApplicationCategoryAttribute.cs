/*
 * Supplies category labels for the property-grid CategoryAttribute and looks up the displayed text
 * in the project's resource table. Six static properties each create one shared instance on first
 * read and return that same instance afterwards. The string passed to the constructor is the key
 * that the resource lookup receives.
 */
namespace SelreVel.Studies
{
    using System;
    using System.ComponentModel;

    [AttributeUsage(AttributeTargets.All, Inherited=false, AllowMultiple=true)]
    public class ApplicationCategoryAttribute : CategoryAttribute
    {
        /// <summary>
        /// Backing fields for the static properties below; each stays null until its property is
        /// first read.
        /// </summary>
        private static ApplicationCategoryAttribute activity;
        private static ApplicationCategoryAttribute marketVelocity;
        private static ApplicationCategoryAttribute overboughtOversold;
        private static ApplicationCategoryAttribute trendFollowers;
        private static ApplicationCategoryAttribute trendIndicators;
        private static ApplicationCategoryAttribute volatility;

        /// <summary>
        /// Uses the base class's default category name, which is then also passed through
        /// GetLocalizedString.
        /// </summary>
        public ApplicationCategoryAttribute()
        {
        }

        public ApplicationCategoryAttribute(string category) : base(category)
        {
        }

        /// <summary>
        /// The base class calls this with the category key when Category is first read; if the
        /// resource table has no entry, GetString returns null and the base falls back to the key
        /// itself.
        /// </summary>
        protected override string GetLocalizedString(string value)
        {
            return SelreVel.Studies.Properties.Resources.ResourceManager.GetString(value);
        }

        public static ApplicationCategoryAttribute Activity
        {
            get
            {
                // Created on first access only, so every later read returns the same attribute
                // object.
                if (activity == null)
                {
                    activity = new ApplicationCategoryAttribute("Activity");
                }
                return activity;
            }
        }

        public static ApplicationCategoryAttribute MarketVelocity
        {
            get
            {
                if (marketVelocity == null)
                {
                    marketVelocity = new ApplicationCategoryAttribute("MarketVelocity");
                }
                return marketVelocity;
            }
        }

        public static ApplicationCategoryAttribute OverboughtOversold
        {
            get
            {
                if (overboughtOversold == null)
                {
                    overboughtOversold = new ApplicationCategoryAttribute("OverboughtOversold");
                }
                return overboughtOversold;
            }
        }

        public static ApplicationCategoryAttribute TrendFollowers
        {
            get
            {
                if (trendFollowers == null)
                {
                    trendFollowers = new ApplicationCategoryAttribute("TrendFollowers");
                }
                return trendFollowers;
            }
        }

        public static ApplicationCategoryAttribute TrendIndicators
        {
            get
            {
                if (trendIndicators == null)
                {
                    trendIndicators = new ApplicationCategoryAttribute("TrendIndicators");
                }
                return trendIndicators;
            }
        }

        public static ApplicationCategoryAttribute Volatility
        {
            get
            {
                if (volatility == null)
                {
                    // The resource key here is VolatilityIndicators, not the property name
                    // Volatility.
                    volatility = new ApplicationCategoryAttribute("VolatilityIndicators");
                }
                return volatility;
            }
        }
    }
}
