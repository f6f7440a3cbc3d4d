/*
 * Get and set both default propertyName to the caller's member name.
 */
using System.Runtime.CompilerServices;
namespace commerce.Infrastructure.Mvvm
{
	public interface ILazyProperty<T> : IProperty<T>
	{
		T GetValue([CallerMemberName] string propertyName = null);

		void SetValue(T value, [CallerMemberName] string propertyName = null);
	}
}
