/*
 * Plain data holders for engine timing counters and the camera's position, rotation and zoom, with
 * no behavior of their own.
 */
using Rendania.Buildings;
using UnityEngine;

namespace Rendania.Model.State {
  public class EngineState {
    public long startTime;
    public float time;
    public float unscaledTime;
    public float timeScale;
    public int lastId;
  }

  public class CameraState {
    public Vector3 position;
    public Quaternion rotation;
    public float zoom;
  }
}
