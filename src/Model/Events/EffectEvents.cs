/*
 * Two payload structs pair an effect name with an amount, an int in one and a float in the other.
 */
namespace Rendania.Model.Events
{
	public struct EffectEvent
	{
		public string name;

		public int amount;

		public EffectEvent(string name, int amount)
		{
			this.name = name;
			this.amount = amount;
		}
	}
	public struct EffectFloatEvent
	{
		public string name;

		public float amount;

		public EffectFloatEvent(string name, float amount)
		{
			this.name = name;
			this.amount = amount;
		}
	}
}
