/*
 * Creates value holders for the properties of a bindable entity. Lazy holders compute their value
 * on first read, and asynchronous holders are filled when a task finishes. Both kinds report
 * changes through the callback given to the constructor. Subclasses supply the storage through
 * GetProperty, GetOrAddProperty and InvalidateEntity, so a holder is created once per name and
 * reused on later reads. Invalidate, with the name filled in by CallerMemberName, drops a holder's
 * value so that the next read recomputes or reloads it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace commerce.Infrastructure.Mvvm
{
	/// <summary>
	/// Holds the change callback and builds the lazy and asynchronous property objects; subclasses
	/// decide where the objects are stored.
	/// </summary>
	public abstract class AsyncHelperBase
	{
		private readonly Action<string> onPropertyChanged;

		protected AsyncHelperBase(Action<string> onPropertyChanged)
		{
			this.onPropertyChanged = onPropertyChanged;
		}

		protected abstract bool IsNotifyOnInvalidate { get; }

		protected abstract IProperty GetProperty(string propertyName);

		protected abstract TProperty GetOrAddProperty<TProperty>(Func<TProperty> createProperty, string propertyName)
			where TProperty : IProperty;

		protected abstract void InvalidateEntity();

		protected abstract void NotifyValueChanged<T>(T value, string propertyName);

		/// <summary>
		/// The holders receive this overload as their Action&lt;string&gt;. The generic overload
		/// takes two arguments, so it cannot convert to that delegate.
		/// </summary>
		protected void NotifyValueChanged(string propertyName) => onPropertyChanged?.Invoke(propertyName);

		protected ILazyProperty<T> GetOrAddLazyProperty<T>(Func<T> getValue, IEqualityComparer<T> comparer, string propertyName)
			=> GetOrAddProperty<ILazyProperty<T>>(() => new LazyProperty<T>(getValue, comparer, NotifyValueChanged), propertyName);

		protected IAsyncProperty<T> GetOrAddAsyncProperty<T>(Func<CancellationToken, Task<T>> getValueAsync, string propertyName)
			=> GetOrAddProperty<IAsyncProperty<T>>(() => new AsyncProperty<T>(getValueAsync, NotifyValueChanged), propertyName);

		/// <summary>
		/// A null or empty name invalidates every property of the entity.
		/// </summary>
		protected bool InvalidateProperty(string propertyName)
		{
			if (string.IsNullOrEmpty(propertyName))
			{
				InvalidateEntity();
				return true;
			}
			// The holder is cleared without its own notification, and the change is raised once
			// below even when no holder exists for the name. The result tells whether a holder
			// existed.
			var property = GetProperty(propertyName);
			property?.Invalidate(false, propertyName);
			NotifyValueChanged(propertyName);
			return property != null;
		}

		public bool Invalidate([CallerMemberName] string propertyName = null) => InvalidateProperty(propertyName);

		/// <summary>
		/// Computed on first read and kept until invalidated.
		/// </summary>
		private sealed class LazyProperty<T> : ILazyProperty<T>
		{
			private readonly Func<T> getValue;
			private readonly IEqualityComparer<T> comparer;
			private readonly Action<string> notify;
			private bool hasValue;
			private T value;

			public LazyProperty(Func<T> getValue, IEqualityComparer<T> comparer, Action<string> notify)
			{
				this.getValue = getValue;
				this.comparer = comparer ?? EqualityComparer<T>.Default;
				this.notify = notify;
			}

			/// <summary>
			/// If getValue throws, hasValue stays false and the next read calls it again.
			/// </summary>
			public T GetValue([CallerMemberName] string propertyName = null)
			{
				if (!hasValue)
				{
					value = getValue();
					hasValue = true;
				}
				return value;
			}

			public void SetValue(T newValue, [CallerMemberName] string propertyName = null)
			{
				// Example: with 5 stored, SetValue(5) stays silent and SetValue(6) notifies. The
				// first SetValue on an empty holder always notifies.
				var changed = !hasValue || !comparer.Equals(value, newValue);
				value = newValue;
				hasValue = true;
				if (changed)
				{
					notify(propertyName);
				}
			}

			public void Invalidate(bool isNotify, string propertyName)
			{
				hasValue = false;
				value = default(T);
				if (isNotify)
				{
					notify(propertyName);
				}
			}
		}

		/// <summary>
		/// Starts loading on first read and gives the default value until the task has finished;
		/// the finished value is kept and announced under the property's name.
		/// </summary>
		private sealed class AsyncProperty<T> : IAsyncProperty<T>
		{
			private readonly Func<CancellationToken, Task<T>> getValueAsync;
			private readonly Action<string> notify;
			private Task<T> task;
			private T value;
			private int version;

			public AsyncProperty(Func<CancellationToken, Task<T>> getValueAsync, Action<string> notify)
			{
				this.getValueAsync = getValueAsync;
				this.notify = notify;
			}

			public T GetValue(CancellationToken token = default(CancellationToken), ITaskListener listener = null,
				[CallerMemberName] string propertyName = null)
			{
				// Once a task has started, finished or not, the stored value is returned as it is,
				// which is default(T) while loading.
				if (task != null)
				{
					return value;
				}
				listener?.NotifyTaskStarting();
				var started = version;
				task = getValueAsync(token);
				// A task that is already complete is handled inline with no property name, so no
				// change is raised. The caller gets the loaded value from this same read.
				if (task.IsCompleted)
				{
					Complete(task, listener, null, started);
					return value;
				}
				// When the caller has a synchronization context, the continuation runs on it, so a
				// read on the UI thread gets its value and change notice there.
				var scheduler = SynchronizationContext.Current != null ? TaskScheduler.FromCurrentSynchronizationContext() : TaskScheduler.Default;
				task.ContinueWith(t => Complete(t, listener, propertyName, started), CancellationToken.None, TaskContinuationOptions.None, scheduler);
				return value;
			}

			private void Complete(Task<T> t, ITaskListener listener, string propertyName, int started)
			{
				// A result that arrives after an invalidation belongs to the old state and is dropped.
				if (started != version)
				{
					return;
				}
				// A faulted or canceled task leaves the default value. The listener then gets
				// false for a fault and null for a cancellation.
				if (t.Status == TaskStatus.RanToCompletion)
				{
					value = t.Result;
				}
				listener?.NotifyTaskCompleted(t.IsCanceled ? (bool?)null : t.Status == TaskStatus.RanToCompletion);
				if (propertyName != null)
				{
					notify(propertyName);
				}
			}

			public void Invalidate(bool isNotify, string propertyName)
			{
				// Bumping the version makes Complete discard a task started before this call.
				// Clearing the task makes the next read start a fresh load.
				version++;
				task = null;
				value = default(T);
				if (isNotify)
				{
					notify(propertyName);
				}
			}
		}
	}
}
