using UnityEngine;

public static class calc
{
    /// <summary>
    /// Turns stick input (x right, z up) into a world direction seen from the follow camera.
    /// </summary>
    public static Vector3 fixInputForCameraAngle(Vector3 v)
    {
        cameraFollow follow = InGameManager.GetInstance().camera_follow;
        if (follow == null)
        {
            return v;
        }
        return Quaternion.Euler(0, (float)follow.cameraDirection, 0) * v;
    }
}
