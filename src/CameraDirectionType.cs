/// <summary>
/// Where the follow camera looks; each value is the camera's yaw in degrees.
/// </summary>
public enum CameraDirectionType
{
    front = 0,
    right = 90,
    back = 180,
    left = 270
}
