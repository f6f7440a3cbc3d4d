using System.ComponentModel;

namespace commerce.Infrastructure.Mvvm
{
    /// <summary>
    /// Base class for the view model supporting validation and <see cref="INotifyDataErrorInfo"/>
    /// </summary>
    public abstract class ValidatableBindableBase<TError> : ValidatableBindableBase<IAsyncPropertyHelper, TError>
    {
        private readonly AsyncPropertyHelper property;

        protected ValidatableBindableBase(bool isNotifyOnInvalidate = true) : base(isNotifyOnInvalidate)
        {
            // Created after the base constructor runs, so Property is null during base
            // construction.
            this.property = new AsyncPropertyHelper(this.OnPropertyChanged);
        }

        protected override IAsyncPropertyHelper Property => this.property;
    }
}
