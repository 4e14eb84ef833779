/*
 * Declares an empty internal class that has no members or behavior.
 */
namespace Rendania.Glades.Editor
{
    internal class GetResource
    {
    }
}
