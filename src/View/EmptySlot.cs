/*
 * Runs SetAsLast and then turns the object on with SetActive(true).
 */
namespace Rendania.View
{
public class EmptySlot : MB, IMB
{
    public void ActivateAsLast()
    {
        SetAsLast();
        SetActive(true);
    }
}
}
