/*
 * Defines an NPC asset with its display texts, opening topics, fallback dialogues and one sound
 * per pose. StartConversation first looks for an opening topic whose requirements all pass and
 * enters the one with the highest priority. If no topic qualifies, it starts a random entry from
 * commonOpeningDialogues. GetDefaultSoundFor lets pose-driven code pick the matching voice sound.
 */
using System.Linq;
using Rendania.Model.Sound;
using UnityEngine;

namespace Rendania.Model.Narration
{
    [CreateAssetMenu(menuName = "Rendania/Narration/NPC")]
    public class NPCModel : SO
    {
        public LocaText displayName;
        public LocaText title;
        
        public TopicModel[] openingTopics;
        public DialogueModel[] commonOpeningDialogues;

        public SoundRef defaultSound;
        public SoundRef sadSound;
        public SoundRef happySound;
        public SoundRef shockedSound;
        public SoundRef proudSound;
        public SoundRef angrySound;
        public SoundRef thoughtfulSound;

        public void StartConversation()
        {
            TopicModel topic = FindBestOpeningTopic();

            // A qualifying topic takes precedence, so the common dialogues run only when every
            // opening topic is blocked.
            if (topic != null)
            {
                StartTopic(topic);
                return;
            }

            StartDialogue(FindBestDialogue());
        }

        public TopicModel FindBestOpeningTopic()
        {
            // Shuffle runs before the stable descending sort, so among topics with equal priority
            // the shuffled order decides which one is first.
            TopicModel[] availableTopics = openingTopics
                .Where(t => t.CanTransitionTo())
                .ToArray()
                .Shuffle();

            // Returning null here is the signal StartConversation uses to fall back to a dialogue.
            if (availableTopics.Length == 0)
            {
                return null;
            }

            return availableTopics
                .OrderByDescending(t => t.GetPrio())
                .First();
        }

        DialogueModel FindBestDialogue() => commonOpeningDialogues.RandomElement();
        void StartDialogue(DialogueModel dialogue) => dialogue.OnTransition();
        void StartTopic(TopicModel topic) => topic.OnTransition();

        /// <summary>
        /// Gone maps to null so that no sound plays, and any pose not listed, including a neutral
        /// one, falls back to defaultSound.
        /// </summary>
        public SoundRef GetDefaultSoundFor(PoseType pose) =>
            pose switch
            {
                PoseType.Sad => sadSound,
                PoseType.Happy => happySound,
                PoseType.Shocked => shockedSound,
                PoseType.Proud => proudSound,
                PoseType.Angry => angrySound,
                PoseType.Thoughtful => thoughtfulSound,
                PoseType.Gone => null,
                _ => defaultSound
            };
    }
}
