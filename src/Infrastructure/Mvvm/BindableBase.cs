using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using A;

namespace commerce.Infrastructure.Mvvm
{
    /// <summary>
    /// Base class for an object that supports notifications about property value changes.
    /// </summary>
    public abstract class BindableBase : INotifyPropertyChanged
    {
        /// <inheritdoc />
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Invokes the event directly; reachable only from inside this assembly.
        /// </summary>
        internal void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        
        /// <summary>
        /// Sets the provided reference to a new value. The reference will only set if the new value is not equal to the
        /// <see cref="EqualityComparer{T}.Default" />. If the value differs an appropriate event will be raised to
        /// notify subscribers.
        /// </summary>
        /// <typeparam name="T">The type of the property that changed.</typeparam>
        /// <param name="storage">Reference of the property that changed.</param>
        /// <param name="value">The new value for <paramref name="storage" />.</param>
        /// <param name="propertyName">The name of the property that changed. This parameter should be generally omitted,
        ///     as it will be filled by the compiler.</param>
        /// <returns>
        /// <c>true</c> if <paramref name="storage"/> was changed as a result of the call; otherwise <c>false</c>.
        /// </returns>
        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            return SetProperty(ref storage, value, null, propertyName);
        }

        /// <summary>
        /// Sets the provided reference to a new value. The reference will only set if the new value is not equal to the
        /// <see cref="EqualityComparer{T}.Default" />. If the value differs an appropriate event will be raised to
        /// notify subscribers.
        /// </summary>
        /// <typeparam name="T">The type of the property that changed.</typeparam>
        /// <param name="storage">Reference of the property that changed. This parameter cannot be <c>null</c>.</param>
        /// <param name="value">The new value for <paramref name="storage" />.</param>
        /// <param name="comparer">
        /// The optional equality comparer for the purpose of detecting and notifying about properly changes.
        /// If not provided <see cref="EqualityComparer{T}.Default"/> will be used.
        /// </param>
        /// <param name="propertyName">The name of the property that changed. This parameter should be generally omitted,
        ///     as it will be filled by the compiler.</param>
        /// <returns>
        /// <c>true</c> if <paramref name="storage"/> was changed as a result of the call; otherwise <c>false</c>.
        /// </returns>
        protected bool SetProperty<T>(ref T storage, T value, IEqualityComparer<T> comparer,
            [CallerMemberName] string propertyName = null)
        {
            // A null comparer falls back to EqualityComparer<T>.Default.
            comparer = comparer ?? EqualityComparer<T>.Default;
            // Equal values leave storage untouched and raise no event.
            if (comparer.Equals(storage, value))
            {
                return false;
            }

            // Storage is written before the event, so handlers reading the property see the new
            // value.
            storage = value;
            this.OnPropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Notifies listeners that a property with the specified lambda expression <paramref name="propertyExpression"/> has changed.
        /// </summary>
        /// <typeparam name="T">The type of the property to be invalidated.</typeparam>
        /// <param name="propertyExpression">The lambda expression identifying the property to be invalidated.</param>
        protected void OnPropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            var propertyName = P.ExtractPropertyName(propertyExpression);
            this.OnPropertyChanged(propertyName);
        }

        /// <summary>Raises this object's PropertyChanged event.</summary>
        /// <param name="propertyName">Name of the property used to notify listeners. This parameter
        ///     should be generally omitted, as it will be filled by the compiler.</param>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // The copy makes the null check and the call use the same delegate list, even if a
            // handler unsubscribes in between.
            var changed = this.PropertyChanged;
            // A null or empty name signals that all properties changed.
            changed?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
