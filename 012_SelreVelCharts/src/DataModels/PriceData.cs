/*
 * Plain holder pairing a symbol with a price and a color string. Nothing here checks or converts
 * the color text.
 */
using System;

namespace SelreVel.Charts.DataModels
{
    public class PriceData
    {
        #region Properties

        public string Symbol
        {
            get;
            set;
        }

        public string Color
        {
            get;
            set;
        }

        public Double Price
        {
            get;
            set;
        }

        #endregion
    }
}
