/*
 * Trigger name constants; nameof makes each value equal its identifier, e.g. Open is "Open".
 */
namespace Rendania.View
{
    public static class Triggers
    {
        public class Passage
        {
            public const string Open = nameof(Open);
            public const string Close = nameof(Close);
        }
    }
}
