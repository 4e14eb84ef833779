/*
 * Pluggable strategy giving a topic its priority; callers prefer the highest value.
 */
namespace Rendania.Model.Narration
{
    public abstract class TopicPrio : SO
    {
        public abstract int GetPrio(TopicModel topic);
    }
}
