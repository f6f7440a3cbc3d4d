using System;
using System.Collections.Generic;
using A;

namespace commerce.Infrastructure.Mvvm
{
    /// <summary>
    /// Represents an object that provides access to properties that support both asynchronous and synchronous value retrieval,
    /// as well as providing loading state for asynchronous properties.
    /// </summary>
    public class AsyncPropertyHelper : AsyncPropertyHelperBase
    {
        /// <summary>
        /// One container per helper, keyed by property name.
        /// </summary>
        private readonly PropertyContainer properties;

        /// <summary>
        /// Initialises a new instance of the <see cref="AsyncPropertyHelper" /> class.
        /// </summary>
        /// <param name="onPropertyChanged">The delegate that will be invoked when a property value has changed.</param>
        public AsyncPropertyHelper(Action<string> onPropertyChanged) : base(onPropertyChanged)
        {
            this.properties = new PropertyContainer();
        }

        /// <summary>
        /// Gets a synchronous or asynchronous property with the specified <paramref name="propertyName" />.
        /// </summary>
        /// <param name="propertyName">The name of property to be retrieved.</param>
        /// <returns>The property object for the name <paramref name="propertyName"/>; or <c>null</c> if the property
        /// by the specified <paramref name="propertyName"/> does not exist.</returns>
        protected override IProperty GetProperty(string propertyName)
        {
            // Gives null for a name that has never been requested.
            return this.properties.GetValueOrDefault(propertyName);
        }

        /// <summary>
        /// Gets an instance of property object stored under the specified <paramref name="propertyName" /> or creates a new one if
        /// it doesn't exist already.
        /// </summary>
        /// <typeparam name="TProperty">The type of the property to be returned.</typeparam>
        /// <param name="createProperty">The delegate that will create and initialise the requested property object.</param>
        /// <param name="propertyName">The name of the property to retrieve.</param>
        /// <returns>The existing or the newly created instance of the requested property.</returns>
        protected override TProperty GetOrAddProperty<TProperty>(Func<TProperty> createProperty, string propertyName)
        {
            return this.properties.GetOrAdd(createProperty, propertyName);
        }

        /// <summary>
        /// Invalidates the properties and notifies about the changes.
        /// </summary>
        protected override void InvalidateEntity()
        {
            // Properties are invalidated before notifying, so bindings that reread values do so
            // after the invalidation.
            this.properties.Invalidate(false);
            // An empty property name tells INotifyPropertyChanged subscribers that all properties
            // changed, so every binding rereads.
            this.NotifyValueChanged(string.Empty);
        }

        /// <summary>
        /// Invokes the value changed delegate on the specified property.
        /// </summary>
        /// <typeparam name="T">The type of the value being changed.</typeparam>
        /// <param name="value">The value that's being changed.</param>
        /// <param name="propertyName">Name of the property that <paramref name="value">new value</paramref> belongs to.</param>
        protected override void NotifyValueChanged<T>(T value, string propertyName)
        {
            // The value is not passed on; subscribers get only the name and must read the property
            // again.
            this.NotifyValueChanged(propertyName);
        }
    }
}
