namespace SelreVel.ApplicationModel
{
    using System;

    /// <summary>
    /// Defines a component whose user interface is backed by a <see cref="Model" />.
    /// </summary>
    public interface IAspenControl
    {
        /// <summary>
        /// Gets or sets the instance of <see cref="Model" /> with which this component is associated.
        /// </summary>
        Object Model { get; set; }

        /// <summary>
        /// Gets the type of <see cref="Model" /> that this component is associated with.
        /// </summary>
        Type ModelType { get; }
    }
}
