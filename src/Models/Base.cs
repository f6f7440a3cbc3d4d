using commerce.Infrastructure.Mvvm;

namespace commerce.Models
{
    /// <summary>
    /// Base of the order models: change notification by property name.
    /// </summary>
    public abstract class Base : BindableBase
    {
        protected void NotifyOfPropertyChange(string propertyName) => OnPropertyChanged(propertyName);

        protected void AFTER_UPDATE(string propertyName) => OnPropertyChanged(propertyName);
    }
}
