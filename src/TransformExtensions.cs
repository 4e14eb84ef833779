using UnityEngine;

public static class TransformExtensions 
{
    /// <summary>
    /// Uses world-space position and rotation, not local ones.
    /// </summary>
    public static Pose GetPose(this Transform transform)
    {
        return new Pose(transform.position, transform.rotation);
    }

    public static void SetScale(this Transform transform, float scale)
    {
        transform.localScale = new Vector3(scale, scale, scale);
    }

    /// <summary>
    /// Resets only local values; the world pose still follows the parent.
    /// </summary>
    public static void ResetTransform(this Transform transform)
    {
        transform.localPosition = Vector3.zero;
        transform.localScale = Vector3.one;
        transform.localRotation = Quaternion.identity;
    }

    /// <summary>
    /// Moves the transform to the end of its siblings, where it draws on top, or to the start.
    /// </summary>
    public static void MoveSibling(this Transform transform, bool toLast)
    {
        if (toLast)
            transform.SetAsLastSibling();
        else
            transform.SetAsFirstSibling();
    }
}
