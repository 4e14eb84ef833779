/*
 * Shows one pose of a body part at a time, chosen from the serialized poses by pose type. On the
 * first ShowPose call the poses are grouped into one randomizer per type. Each randomizer hands
 * out its poses in shuffled order and reshuffles once all have been shown, so no pose repeats
 * within a round. A type with no poses falls back to the Neutral group, and Gone hides the current
 * pose.
 */
using System.Collections.Generic;
using System.Linq;
using Rendania.Model.Narration;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.Narration.UI {
public class BodyPart : WorldMB {

    [SerializeField]
    private BodyPose[] poses;
    
    private BodyPose current;
    private Dictionary<PoseType, PosesRandomizer> randomizers;


    public void ShowPose(PoseType type) {
        // The grouping is built lazily, so the poses array must be filled before the first
        // ShowPose.
        if (randomizers == null) {
            SetUpRandomizers();
        }

        SetPose(GetPoseFor(type));
    }

    private void SetPose(BodyPose bodyPose) {
        // The previous pose is switched off first, so at most one pose of this part is active.
        if (current != null) {
            current.Deactivate();
        }
        current = bodyPose;
        // A null pose (from Gone, or from an empty group) leaves nothing shown.
        current?.Activate();
    }

    private BodyPose GetPoseFor(PoseType type) {
        if (type == PoseType.Gone) {
            return null;
        }

        if (!randomizers.ContainsKey(type)) {
            // Types without their own poses use Neutral, so at least one Neutral pose must exist
            // for them.
            return randomizers[PoseType.Neutral].GetNext();
        }

        return randomizers[type].GetNext();
    }

    private void SetUpRandomizers() {
        randomizers = new Dictionary<PoseType, PosesRandomizer>();
        foreach (var pose in poses) {
            if (!randomizers.ContainsKey(pose.type)) {
                randomizers.Add(pose.type, new PosesRandomizer());
            }
            randomizers[pose.type].AddPose(pose);
        }
    }

    public class PosesRandomizer {
        private readonly List<BodyPose> poses = new List<BodyPose>();
        private int[] indexes;
        private int shown;

        public void AddPose(BodyPose pose) => poses.Add(pose);
        
        public BodyPose GetNext() {
            if (poses.Count == 0) {
                return null;
            }
            if (WasNeverShuffled()) {
                PrepareIndexes();
            }
            if (ShownEverything()) {
                ShuffleIndexes();
            }

            return poses[indexes[shown++]];
        }

        /// <summary>
        /// Also true when poses were added after the last shuffle, because the index array no
        /// longer matches the pose count and has to be rebuilt.
        /// </summary>
        private bool WasNeverShuffled() => indexes == null
                                           || indexes.Length != poses.Count;

        private bool ShownEverything() => shown >= poses.Count;

        private void PrepareIndexes() {
            indexes = Enumerable.Range(0, poses.Count).ToArray();
            ArrayShuffler.Shuffle(indexes);
            shown = 0;
        }

        private void ShuffleIndexes() {
            shown = 0;
            if (poses.Count < 2) {
                return;
            }

            // If the new round would start with the pose that ended the last round, it is swapped
            // to the end so no pose shows twice in a row. Example: the old order [2,0,1] ends with
            // 1; a new shuffle [1,2,0] becomes [0,2,1].
            var last = indexes.Last();
            ArrayShuffler.Shuffle(indexes);

            if (indexes.First() == last) {
                indexes[0] = indexes[indexes.Length - 1];
                indexes[indexes.Length - 1] = last;
            }
        }
    }

    
    // === Editor    
    
    private void EditorSetUp() {
        EnsureArray(poses, out poses);
    }
}
}
