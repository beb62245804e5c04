using UnityEngine;

/// <summary>
/// A weapon lying in the level; the first living player to walk into its trigger takes it with
/// its rounds.
/// </summary>
public class WeaponPickup : MonoBehaviour
{
    public PickupType type;
    public int rounds = 3;

    void Start()
    {
        InGameManager.GetInstance().addPickup(this);
    }

    void OnTriggerEnter(Collider other)
    {
        Player p = other.gameObject.GetComponent<Player>();
        if (p == null || p.isDead)
        {
            return;
        }
        p.addWeapon(weaponType(), rounds);
        InGameManager.GetInstance().gameControler.playPickupSound = true;
        gameObject.SetActive(false);
    }

    Player.WeaponType weaponType()
    {
        switch (type)
        {
            case PickupType.grenade:
                return Player.WeaponType.SmokeGrenad;
            case PickupType.knife:
                return Player.WeaponType.Knife;
            case PickupType.riffle:
                return Player.WeaponType.Rifle;
            default:
                return Player.WeaponType.SleepGun;
        }
    }

    public void gameRetry()
    {
        gameObject.SetActive(true);
    }
}
