namespace SelreVel.Studies
{
    using System;

    /// <summary>
    /// Default objects by type, for StudyCommands.CreateStudy. No default is registered anywhere,
    /// so the default of a type is a new instance from its parameterless constructor (a study
    /// with its default parameters and lines).
    /// </summary>
    internal class Defaults
    {
        public static readonly Defaults Instance = new Defaults();

        public object GetDefault(Type type)
        {
            return Activator.CreateInstance(type);
        }
    }
}
