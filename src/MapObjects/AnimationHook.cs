/*
 * Component that tags its own transform as a villager position for one AnimHookType.
 */
namespace Rendania.MapObjects
{
public class AnimationHook : MB
{
    public AnimHookType type;
}
}
