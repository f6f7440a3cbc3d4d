/*
 * Adds a GetGetMethod call to PropertyInfo that returns its GetMethod getter.
 */
using System.Reflection;

namespace A
{
	static class PropertyInfoExtensions
	{
		public static MethodInfo GetGetMethod(this PropertyInfo propertyInfo)
		{
			return propertyInfo.GetMethod;
		}
	}
}
