using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using A;
using aka;

namespace commerce.Infrastructure.Mvvm
{
    /// <summary>
    /// Supplies the Get and Invalidate entry points on top of AsyncHelperBase; subclasses provide
    /// storage of property objects by name.
    /// </summary>
    public abstract class AsyncPropertyHelperBase : AsyncHelperBase, IAsyncPropertyHelper
    {
        protected AsyncPropertyHelperBase(Action<string> onPropertyChanged) : base(onPropertyChanged)
        {
        }

        /// <summary>
        /// Gets or asynchronously initialises the specified synchronous property.
        /// </summary>
        /// <typeparam name="T">The type of the property to be retrieved.</typeparam>
        /// <param name="getValue">The delegate responsible for retrieving the property value.</param>
        /// <param name="comparer">
        /// The optional equality comparer for the purpose of detecting and notifying about properly changes.
        /// If not provided <see cref="EqualityComparer{T}.Default"/> will be used.
        /// </param>
        /// <param name="propertyName">
        /// The optional property name. This parameter should be generally omitted, as it will be filled by the compiler.
        /// </param>
        /// <returns>The current value of the property or the default value if not yet initialised.</returns>
        public T Get<T>(Func<T> getValue, IEqualityComparer<T> comparer = null,
            [CallerMemberName] string propertyName = null)
        {
            // The compiler-filled propertyName is the key, so each calling property gets its own
            // stored state.
            return GetOrAddLazyProperty(getValue, comparer, propertyName).GetValue(propertyName);
        }

        /// <summary>
        /// Gets or asynchronously initialises the specified synchronous property.
        /// </summary>
        /// <typeparam name="T">The type of the property to be retrieved.</typeparam>
        /// <param name="getValueAsync">The delegate responsible for retrieving the property value.</param>
        /// <param name="listener">The optional task listener.</param>
        /// <param name="propertyName">
        /// The optional property name. This parameter should be generally omitted, as it will be filled by the compiler.
        /// </param>
        /// <returns>The current value of the property or the default value if not yet initialised and <see cref="Task.IsCompleted"/> is <c>false</c>.</returns>
        public T Get<T>(Func<Task<T>> getValueAsync, ITaskListener listener = null,
            [CallerMemberName] string propertyName = null)
        {
            // Checked here because the wrapping lambda below would otherwise fail only later, when
            // it is invoked.
            if (getValueAsync == null)
            {
                throw new ArgumentNullException(bje.abf());
            }
            // The wrapper ignores its token and CancellationToken.None is passed, so properties
            // read through this overload cannot be cancelled.
            return Get(_ => getValueAsync(), CancellationToken.None, listener, propertyName);
        }

        /// <summary>
        /// Gets or asynchronously initialises the specified property.
        /// </summary>
        /// <typeparam name="T">The type of the property to be retrieved.</typeparam>
        /// <param name="getValueAsync">The delegate responsible for retrieving the property value.</param>
        /// <param name="token">The cancellation token. If not provided or uninitialised <see cref="CancellationToken.None"/> will be used.</param>
        /// <param name="listener">The optional task listener.</param>
        /// <param name="propertyName">
        /// The optional property name. This parameter should be generally omitted, as it will be filled by the compiler.
        /// </param>
        /// <returns>The current value of the property or the default value if not yet initialised and <see cref="Task.IsCompleted"/> is <c>false</c>.</returns>
        public T Get<T>(Func<CancellationToken, Task<T>> getValueAsync, CancellationToken token = default(CancellationToken), ITaskListener listener = null, [CallerMemberName] string propertyName = null)
        {
            // A token left at default(CancellationToken) is the same as CancellationToken.None.
            return GetOrAddAsyncProperty(getValueAsync, propertyName).GetValue(token, listener, propertyName);
        }

        /// <summary>
        /// Invalidates the property with the specified <paramref name="propertyExpression"/>
        /// and notifies its consumers about the change.
        /// If <see cref="IAsyncPropertyHelper.Invalidate{T}(Expression{Func{T}})"/> method is called,
        /// the notification is immediate and unconditional, bypassing the logic controlled by <b>isNotifyOnInvalidate</b> flag.
        /// This allows property owners to update asynchronous properties manually at controlled intervals.
        /// </summary>
        /// <typeparam name="T">The type of the property to be invalidated.</typeparam>
        /// <param name="propertyExpression">The lambda expression identifying the property to be invalidated.</param>
        /// <returns>
        /// <c>true</c> if property value changed or property state changed from unintialised to initialised;
        /// otherwise <c>false</c>.
        /// </returns>
        public bool Invalidate<T>(Expression<Func<T>> propertyExpression)
        {
            var propertyName = P.ExtractPropertyName(propertyExpression);
            return Invalidate<T>(propertyName);
        }

        /// <summary>
        /// Invalidates the property with the specified <paramref name="propertyName" />
        /// and notifies its consumers about the change.
        /// If <see cref="IAsyncPropertyHelper.Invalidate{T}(string)" /> method is called,
        /// the notification is immediate and unconditional, bypassing the logic controlled by <b>isNotifyOnInvalidate</b> flag.
        /// This allows property owners to update asynchronous properties manually at controlled intervals.
        /// </summary>
        /// <typeparam name="T">The type of the property to be invalidated.</typeparam>
        /// <param name="propertyName">The name of the property to be invalidated.</param>
        /// <returns><c>true</c> if property value changed or property state changed from unintialised to initialised;
        /// otherwise <c>false</c>.</returns>
        public virtual bool Invalidate<T>([CallerMemberName] string propertyName = null)
        {
            // Only the name picks the property; T does not affect which property is invalidated.
            return InvalidateProperty(propertyName);
        }

        /// <summary>
        /// Fixed at true for this helper; there is no switch to turn notification on invalidation
        /// off.
        /// </summary>
        protected override bool IsNotifyOnInvalidate { get { return true; } }
    }
}
