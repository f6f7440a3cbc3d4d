namespace commerce.Infrastructure.Mvvm
{
	/// <summary>
	/// A stored property whose value is of type T.
	/// </summary>
	public interface IProperty<T> : IProperty
	{
	}
}
