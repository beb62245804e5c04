using UnityEngine;

/// <summary>
/// Keeps the camera at offset from the selected player, turned by cameraDirection, looking at it.
/// </summary>
public class cameraFollow : MonoBehaviour
{
    public CameraDirectionType cameraDirection = CameraDirectionType.front;
    public Vector3 offset = new Vector3(0, 8, -6);

    void Awake()
    {
        InGameManager.GetInstance().camera_follow = this;
    }

    void Update()
    {
        Player p = InGameManager.GetInstance().currentPlayer();
        if (p == null)
        {
            return;
        }
        Vector3 target = p.transform.position;
        transform.position = target + Quaternion.Euler(0, (float)cameraDirection, 0) * offset;
        transform.LookAt(target);
    }
}
