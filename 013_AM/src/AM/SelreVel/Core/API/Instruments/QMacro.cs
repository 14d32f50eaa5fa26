/*
 * Represents a macro symbol with a process-wide unique ID, a found state that starts PENDING, and
 * an instrument list that starts empty; equality and hashing use the ID only.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;


namespace AM.SelreVel.Core.API.Instruments
{
    public class QMacro
    {
        private const String Gainers_str = "@GAINERS";
        private const String Losers_str = "@LOSERS";
        private const String Active_str = "@ACTIVE";

        public enum QMacroState
        {
            PENDING,
            FOUND,
            NOT_FOUND
        }


        /// <summary>
        /// Interlocked.Increment returns the incremented value, so the first QMacro gets ID 2, and
        /// concurrent constructors never share an ID.
        /// </summary>
        private static int NextQMacroId = 1;
        private Boolean isXStat;
        private int id;
        private String symbol;
        private QMacroState foundState;
        private List<IInstrument> instrumentArray;


        internal QMacro(String symbol)
        {
            this.id = Interlocked.Increment(ref NextQMacroId);
            this.symbol = symbol;
            this.instrumentArray = new List<IInstrument>();
            this.foundState = QMacroState.PENDING;
            this.isXStat = IsXStatSymbol(symbol);
        }


        public static Boolean IsXStatSymbol(String symbol)
        {
            // Case-insensitive substring test, so "@gainers.x" and "ABC@ACTIVE" both match; a null
            // symbol throws.
            return (symbol.ToUpper().IndexOf(Gainers_str) >= 0 || symbol.ToUpper().IndexOf(Losers_str) >= 0
                || symbol.ToUpper().IndexOf(Active_str) >= 0);
        }


        public Boolean IsXStat
        {
            get { return isXStat; }
        }

        public int Id
        {
            get { return id; }
        }

        public String Symbol
        {
            get { return symbol; }
        }

        public QMacroState State
        {
            get { return foundState; }
        }

        public override String ToString()
        {
            return "QMacro "  + id + ", sym:" + symbol + ", state:" + foundState;
        }

        public String ToFullString()
        {
            StringBuilder response = new StringBuilder(this.ToString());
            return response.ToString();
        }

        public override bool Equals(Object obj)
        {
            QMacro qMacro = obj as QMacro;

            if (qMacro == null)
                return false;

            // Two macros with the same symbol are still unequal unless they share an ID.
            return this.id == qMacro.id;
        }

        public override int GetHashCode()
        {
            return Id;
        }
    }
}
