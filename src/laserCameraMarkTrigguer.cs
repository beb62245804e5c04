/*
 * A Player entering this trigger raises the game alert unless that player is hidden in smoke.
 */
using UnityEngine;

public class laserCameraMarkTrigguer : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        Player pl = other.transform.GetComponent<Player>();
        if (pl != null)
        {
            if (!pl.isHiddenInSmoke())
            {
                InGameManager.GetInstance().gameControler.setAlert();
            }            
        }
    }
}
