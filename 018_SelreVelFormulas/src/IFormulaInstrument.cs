using System.Collections.Generic;
using SelreVel.Core.API.Instruments;
using SelreVel.Core.API.TSC;

namespace SelreVel.Formulas
{
    /// <summary>
    /// Interface for a custom instrument which is based on a formula
    /// </summary>
    public interface IFormulaInstrument : IInstrument
    {
        /// <summary>
        /// The code
        /// </summary>
        string Code { get; set; }

        /// <summary>
        /// The instruments
        /// </summary>
        IList<IInstrument> Instruments { get; }

        /// <summary>
        /// The instrument update.
        /// </summary>
        InstUpdate InstUpdate { get; }

        /// <summary>
        /// Compiles this instance.
        /// </summary>
        void Compile();

        /// <summary>
        /// Evaluates this instance.
        /// </summary>
        void Evaluate();

        /// <summary>
        /// Updates this instance with the specified parameters.
        /// </summary>
        /// <param name='e'>
        /// A <see cref="DataEventArgs"/>.
        /// </param>
        void Update(DataEventArgs e);
    }
}
