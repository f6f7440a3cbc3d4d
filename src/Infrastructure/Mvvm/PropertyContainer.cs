/*
 * Stores the value holders of a bindable entity by property name under a lock, creating each
 * holder at most once. It invalidates them all together. P turns an expression such as () => Name
 * into the string "Name".
 */
using System;
using System.Collections.Generic;

namespace commerce.Infrastructure.Mvvm
{
	/// <summary>
	/// Property objects of one entity, by property name.
	/// </summary>
	internal sealed class PropertyContainer
	{
		private readonly Dictionary<string, IProperty> properties = new Dictionary<string, IProperty>();

		public IProperty GetValueOrDefault(string propertyName)
		{
			lock (properties)
			{
				return properties.TryGetValue(propertyName, out var p) ? p : null;
			}
		}

		public TProperty GetOrAdd<TProperty>(Func<TProperty> createProperty, string propertyName) where TProperty : IProperty
		{
			lock (properties)
			{
				if (!properties.TryGetValue(propertyName, out var p))
				{
					p = createProperty();
					properties.Add(propertyName, p);
				}
				// The cast fails if the name was first used with a different holder type.
				return (TProperty)p;
			}
		}

		public void Invalidate(bool isNotify)
		{
			List<KeyValuePair<string, IProperty>> all;
			lock (properties)
			{
				// Invalidating a copy outside the lock lets notification handlers add holders
				// without breaking the loop.
				all = new List<KeyValuePair<string, IProperty>>(properties);
			}
			foreach (var p in all)
			{
				p.Value.Invalidate(isNotify, p.Key);
			}
		}
	}

	/// <summary>
	/// Property names taken from lambda expressions such as () => Name.
	/// </summary>
	internal static class P
	{
		public static string ExtractPropertyName<T>(System.Linq.Expressions.Expression<Func<T>> propertyExpression)
		{
			if (propertyExpression == null)
			{
				throw new ArgumentNullException(nameof(propertyExpression));
			}
			// A body wrapped in a conversion is not a MemberExpression and is rejected. One
			// example is an int property read through Expression<Func<object>>.
			if (!(propertyExpression.Body is System.Linq.Expressions.MemberExpression member))
			{
				throw new ArgumentException("Not a member access expression", nameof(propertyExpression));
			}
			return member.Member.Name;
		}
	}
}
