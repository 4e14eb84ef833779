/*
 * Lets callers hide any kind of tooltip at once.
 */
namespace Rendania
{
	public interface ITooltip
	{
		void ForceHide();
	}
}
