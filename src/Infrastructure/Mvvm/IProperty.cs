/*
 * Invalidate takes a bool isNotify flag and the property name.
 */
namespace commerce.Infrastructure.Mvvm
{
	public interface IProperty
	{
		void Invalidate(bool isNotify, string propertyName);
	}
}
