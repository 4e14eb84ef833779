/*
 * Empty component that makes an object an ISlot for the layouts to collect.
 */
namespace Rendania.View
{
public class SimpleLayoutsElement : MB, ISlot, IMB
{
  
}
}
