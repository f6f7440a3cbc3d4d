using System;
using System.Collections.Generic;
using aka;

namespace commerce.Infrastructure.Mvvm
{
    /// <summary>
    /// <see cref="ITaskListener"/> that delegates notifications to a collection of listeners.
    /// </summary>
    public sealed class AggregateTaskListener : ITaskListener
    {
        /// <summary>
        /// Empty instance of the <see cref="AggregateTaskListener"/>.
        /// </summary>
        public static readonly AggregateTaskListener Empty = new AggregateTaskListener(Array.Empty<ITaskListener>());

        /// <summary>
        /// Kept as passed rather than copied, so a lazy sequence is enumerated again on every
        /// notification and later changes to a list are seen.
        /// </summary>
        private readonly IEnumerable<ITaskListener> listeners;

        /// <summary>
        /// Initialises a new instance of the <see cref="AggregateTaskListener"/> class.
        /// </summary>
        /// <param name="listeners">The collection of <see cref="ITaskListener"/>s that will be notified.</param>
        public AggregateTaskListener(IEnumerable<ITaskListener> listeners)
        {
            if (listeners == null)
            {
                throw new ArgumentNullException(bje.abF());
            }

            this.listeners = listeners;
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="AggregateTaskListener"/> class.
        /// </summary>
        /// <param name="listeners">The <see cref="ITaskListener"/>s that will be notified.</param>
        public AggregateTaskListener(params ITaskListener[] listeners)
        {
            // Calling with no arguments gives an empty array, not null; only an explicit null
            // array throws.
            if (listeners == null)
            {
                throw new ArgumentNullException(bje.abF());
            }

            this.listeners = listeners;
        }

        void ITaskListener.NotifyTaskStarting()
        {
            // Listeners run in enumeration order; an exception from one stops the rest from being
            // notified.
            foreach (var listener in listeners)
            {
                listener.NotifyTaskStarting();
            }
        }

        void ITaskListener.NotifyTaskCompleted(bool? success)
        {
            foreach (var listener in listeners)
            {
                listener.NotifyTaskCompleted(success);
            }
        }
    }
}
