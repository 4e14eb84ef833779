/*
 * A pose object tagged with its pose type, which BodyPart activates or deactivates.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.Narration.UI {
public class BodyPose : WorldMB {
    public Model.Narration.PoseType type;
}
}
