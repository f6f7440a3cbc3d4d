/*
 * Caches validation errors per property name, with the empty name standing for the whole entity.
 * The constructor subscribes to the entity's own PropertyChanged. Each change clears the cache for
 * that property and for the entity. It raises ErrorsChanged when anything was cached or pending,
 * unless notification is turned off. Errors gives subclasses a synchronous Get and an asynchronous
 * AsyncGet, which fill the cache from an error source they supply.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

namespace commerce.Infrastructure.Mvvm
{
    /// <summary>
    /// Bindable base with <see cref="INotifyDataErrorInfo"/>: the errors of each property come from
    /// GetErrors and are kept until the property changes.
    /// </summary>
    public abstract class ValidatableBindableBase<TPropertyHelper, TError> : AsyncBindableBase<TPropertyHelper>, INotifyDataErrorInfo
    {
        private readonly bool isNotifyOnInvalidate;

        protected ValidatableBindableBase(bool isNotifyOnInvalidate = true)
        {
            this.isNotifyOnInvalidate = isNotifyOnInvalidate;
            Errors = new ValidationHelper(this);
            PropertyChanged += (s, e) => {
                // Invalidate runs even when notification is off, so stale errors are dropped
                // either way.
                if (Errors.Invalidate(e.PropertyName) && this.isNotifyOnInvalidate)
                {
                    ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(e.PropertyName));
                }
            };
        }

        protected IAsyncValidationHelper<TError> Errors { get; }

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        protected abstract IEnumerable<TError> GetErrors(string propertyName);

        /// <summary>
        /// A null name becomes the empty name, so a request for the entity's errors asks for the
        /// same entity-level errors that HasErrors reads.
        /// </summary>
        IEnumerable INotifyDataErrorInfo.GetErrors(string propertyName) => GetErrors(propertyName ?? string.Empty);

        public bool HasErrors => GetErrors(string.Empty)?.Any() == true;

        private sealed class ValidationHelper : IAsyncValidationHelper<TError>
        {
            private readonly ValidatableBindableBase<TPropertyHelper, TError> owner;
            private readonly Dictionary<string, IEnumerable<TError>> known = new Dictionary<string, IEnumerable<TError>>();
            private readonly HashSet<string> pending = new HashSet<string>();

            public ValidationHelper(ValidatableBindableBase<TPropertyHelper, TError> owner)
            {
                this.owner = owner;
            }

            public IEnumerable<TError> Get(Func<string, IEnumerable<TError>> getErrors, string propertyName)
            {
                lock (known)
                {
                    if (!known.TryGetValue(propertyName, out var errors))
                    {
                        // A null result is cached as an empty list, so getErrors runs only once
                        // per name until the next invalidation.
                        errors = getErrors(propertyName) ?? Enumerable.Empty<TError>();
                        known[propertyName] = errors;
                    }
                    return errors;
                }
            }

            /// <summary>
            /// Gives what is known now (nothing, on the first call) and announces the property in
            /// ErrorsChanged once the errors have been read.
            /// </summary>
            public IEnumerable<TError> AsyncGet(Func<string, Task<IEnumerable<TError>>> getErrorsAsync, string propertyName)
            {
                lock (known)
                {
                    if (known.TryGetValue(propertyName, out var errors))
                    {
                        return errors;
                    }
                    // A second request made while a load is pending returns an empty result
                    // instead of starting another load.
                    if (!pending.Add(propertyName))
                    {
                        return Enumerable.Empty<TError>();
                    }
                }
                getErrorsAsync(propertyName).ContinueWith(t => {
                    lock (known)
                    {
                        // If Invalidate removed the name while the load ran, the result belongs to
                        // an older state and is dropped without notice.
                        if (!pending.Remove(propertyName))
                        {
                            return;
                        }
                        // A faulted or canceled load counts as no errors.
                        known[propertyName] = t.Status == TaskStatus.RanToCompletion && t.Result != null ? t.Result : Enumerable.Empty<TError>();
                    }
                    // The event is raised after the lock is released, so handlers do not hold up
                    // other readers.
                    owner.ErrorsChanged?.Invoke(owner, new DataErrorsChangedEventArgs(propertyName));
                });
                return Enumerable.Empty<TError>();
            }

            public bool Invalidate(string propertyName)
            {
                lock (known)
                {
                    var name = propertyName ?? string.Empty;
                    // The non-short-circuit | makes every removal run. Example: with "Name" and ""
                    // cached, Invalidate("Name") removes both and returns true.
                    var had = known.Remove(name) | pending.Remove(name);
                    // The entity's own errors depend on every property.
                    return known.Remove(string.Empty) | had;
                }
            }
        }
    }
}
