// Stand-in for Cinemachine 2.x (the engine's camera rig package): virtual cameras with a follow offset (plain or
// orbiting), and the brain on the real camera that takes the pose of the live virtual camera with the highest priority.
// No blending, damping or noise: the camera cuts to the live pose every frame.
using UnityEngine;

namespace Cinemachine
{
    public abstract class CinemachineVirtualCameraBase : MonoBehaviour
    {
        public int Priority;
        public Transform Follow;
        public Transform LookAt;
    }

    public class CinemachineVirtualCamera : CinemachineVirtualCameraBase
    {
        void LateUpdate()
        {
            var body = GetComponentInChildren<CinemachineTransposer>(true);
            if (Follow != null && body != null && body.enabled)
                transform.position = Follow.position + body.GetOffset();
            if (LookAt != null && LookAt.position != transform.position)
                transform.rotation = Quaternion.LookRotation(LookAt.position - transform.position);
        }
    }

    public abstract class CinemachineComponentBase : MonoBehaviour
    {
    }

    /// <summary>Keeps the camera at a fixed offset from its Follow target.</summary>
    public class CinemachineTransposer : CinemachineComponentBase
    {
        public Vector3 m_FollowOffset = new Vector3(0f, 0f, -10f);

        internal virtual Vector3 GetOffset() => m_FollowOffset;
    }

    /// <summary>A transposer whose offset turns about the target's up axis by m_XAxis.Value degrees.</summary>
    public class CinemachineOrbitalTransposer : CinemachineTransposer
    {
        public AxisState m_XAxis;

        internal override Vector3 GetOffset() => Quaternion.Euler(0f, m_XAxis.Value, 0f) * m_FollowOffset;
    }

    public struct AxisState
    {
        public float Value;
    }

    public class CinemachineBrain : MonoBehaviour
    {
        void LateUpdate()
        {
            CinemachineVirtualCameraBase live = null;
            foreach (var cam in FindObjectsOfType<CinemachineVirtualCameraBase>())
                if (cam.isActiveAndEnabled && (live == null || cam.Priority > live.Priority))
                    live = cam;
            if (live == null)
                return;
            transform.position = live.transform.position;
            transform.rotation = live.transform.rotation;
        }
    }
}
