namespace commerce.Infrastructure.Mvvm
{
    /// <summary>
    /// Represents a base class for an object that supports notifications about property value changes and provides access 
    /// to asynchronous properties.
    /// </summary>
    /// <typeparam name="TPropertyHelper">The type implementing the <see cref="IAsyncPropertyHelper" /> interface.</typeparam>
    public abstract class AsyncBindableBase<TPropertyHelper> : BindableBase
    {
        /// <summary>
        /// Gets the property helper.
        /// </summary>
        /// <value>The property helper.</value>
        protected abstract TPropertyHelper Property { get; }
    }

    /// <summary>
    /// Represents a base class for an object that supports notifications about property value changes and provides access 
    /// to asynchronous properties.
    /// </summary>
    public abstract class AsyncBindableBase : AsyncBindableBase<IAsyncPropertyHelper>
    {
        /// <summary>
        /// The helper reports changes through OnPropertyChanged, so asynchronous properties raise
        /// this object's PropertyChanged event.
        /// </summary>
        private readonly AsyncPropertyHelper property;

        /// <summary>
        /// Initialises a new instance of the <see cref="AsyncBindableBase" /> class.
        /// </summary>
        protected AsyncBindableBase()
        {
            // Set after the base constructor has run; code in the base constructor would see
            // Property as null.
            this.property = new AsyncPropertyHelper(this.OnPropertyChanged);
        }

        /// <summary>
        /// Gets the property helper used to initialise and invalidate asynchronous properties.
        /// </summary>
        /// <value>The property helper.</value>
        protected override IAsyncPropertyHelper Property => this.property;
    }
}
