/*
 * Generic value paired with an integer weight.
 */
namespace Rendania.Model
{
	public interface IWeightable<T>
	{
		public int Weight { get; }
		public T Value { get; }
	}
}
