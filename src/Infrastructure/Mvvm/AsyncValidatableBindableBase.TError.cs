/*
 * Specialises the asynchronous validatable base to use an AsyncPropertyHelper whose change
 * notifications go to this object's OnPropertyChanged.
 */
namespace commerce.Infrastructure.Mvvm
{
    /// <inheritdoc />
    public abstract class AsyncValidatableBindableBase<TError>
        : AsyncValidatableBindableBase<IAsyncPropertyHelper, TError>
    {
        private readonly AsyncPropertyHelper property;

        /// <inheritdoc />
        protected AsyncValidatableBindableBase(bool isNotifyOnInvalidate = true) : base(isNotifyOnInvalidate)
        {
            // Set here, so Property is ready before any derived constructor body runs.
            this.property = new AsyncPropertyHelper(OnPropertyChanged);
        }

        /// <inheritdoc />
        protected override IAsyncPropertyHelper Property => this.property;
    }
}
