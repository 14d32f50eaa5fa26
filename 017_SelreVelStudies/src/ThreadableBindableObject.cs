namespace SelreVel.ComponentModel
{
    using SelreVel.Windows.Data;

    /// <summary>
    /// Base of the expert-analysis rows: a bindable object whose setters raise PropertyChanged by
    /// property name.
    /// </summary>
    public class ThreadableBindableObject : BindableObject
    {
        protected void OnPropertyChanged(string propertyName)
        {
            RaisePropertyChanged(propertyName);
        }
    }
}
