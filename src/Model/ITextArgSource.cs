/*
 * Supplies description, amount, raw amount and indexed dynamic text for text arguments.
 */
namespace Rendania.Model
{
	public interface ITextArgSource
	{
		public string GetDescription();
		public string GetAmountText();
		public string GetRawAmountText();
		public string GetDynamicText(int index);
	}
}
