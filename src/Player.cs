using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A playable character: weapons and rounds, smoke cover, noise toward guards, and the triggers
/// for platform switches and guard bodies. Lives beside inputPlayer, CharacterController and
/// charactareAnimController.
/// </summary>
public class Player : MonoBehaviour
{
    /// <summary>
    /// None, Strangle and Empty are the one bare-hands weapon as named by the guard, the input and
    /// the animator.
    /// </summary>
    public enum WeaponType
    {
        None,
        Knife,
        Rifle,
        SleepGun,
        SmokeGrenad,
        Strangle = None,
        Empty = None
    }

    public bool isDead;
    public Vector3 startPosition;
    public WeaponType currentWeapon = WeaponType.None;
    public inputPlayer input;
    public PlatformSwitchCtr platformSwitchCtr;
    public guardBodyPickup GuardBodyPickup;
    public List<grenad> ListGrenades = new List<grenad>();
    public Transform hipLeftPostion;
    public Transform hipRightPostion;
    public Transform headPostion;
    public Transform shootRayCastPostion;
    public GameObject grenadPrefab;

    private static readonly WeaponType[] weaponOrder =
        { WeaponType.None, WeaponType.Knife, WeaponType.Rifle, WeaponType.SleepGun, WeaponType.SmokeGrenad };
    // Rounds per held weapon; a weapon with no rounds is not held.
    private Dictionary<WeaponType, int> rounds = new Dictionary<WeaponType, int>();

    void Awake()
    {
        input = GetComponent<inputPlayer>();
        startWeapons();
        if (!input.displayMainMenu)
        {
            InGameManager.GetInstance().addPalyer(this);
        }
    }

    /// <summary>
    /// Bare hands only; they are never spent.
    /// </summary>
    void startWeapons()
    {
        rounds.Clear();
        rounds[WeaponType.None] = 1;
        currentWeapon = WeaponType.None;
    }

    public Transform GetHeadPostion()
    {
        return headPostion;
    }

    public Transform GetShootRayCastPostion()
    {
        return shootRayCastPostion;
    }

    public bool isHiddenInSmoke()
    {
        return ListGrenades.Count > 0;
    }

    public void removeSmokeGrenad(grenad gd)
    {
        ListGrenades.RemoveAll(g => g == gd);
    }

    public void addWeapon(WeaponType weapon, int count)
    {
        rounds.TryGetValue(weapon, out int held);
        rounds[weapon] = held + count;
    }

    int roundsOf(WeaponType weapon)
    {
        rounds.TryGetValue(weapon, out int held);
        return held;
    }

    /// <summary>
    /// Moves to the next held weapon with rounds left, in weaponOrder; bare hands are always there.
    /// </summary>
    public void SelectNextWeapon()
    {
        int index = System.Array.IndexOf(weaponOrder, currentWeapon);
        for (int i = 1; i <= weaponOrder.Length; i++)
        {
            WeaponType next = weaponOrder[(index + i) % weaponOrder.Length];
            if (roundsOf(next) > 0)
            {
                currentWeapon = next;
                return;
            }
        }
    }

    public int CurrentWeaponBulletCount()
    {
        return roundsOf(currentWeapon);
    }

    /// <summary>
    /// Hands and knife are never spent.
    /// </summary>
    public void DecreaseCurrentBulletCount()
    {
        if (currentWeapon == WeaponType.None || currentWeapon == WeaponType.Knife)
        {
            return;
        }
        if (roundsOf(currentWeapon) > 0)
        {
            rounds[currentWeapon]--;
        }
    }

    public void throwGrenadObject()
    {
        GameObject smoke = Instantiate(grenadPrefab);
        smoke.transform.position = transform.position + transform.forward * InGameManager.GetInstance().gameControler.grenadeSafePosition;
        smoke.SetActive(true);
    }

    /// <summary>
    /// The spent grenade leaves the held weapons; the input switches weapon once the throw ends.
    /// </summary>
    public void DisableGrenad()
    {
        rounds.Remove(WeaponType.SmokeGrenad);
    }

    /// <summary>
    /// Every living guard within range, but except, hears the player where it stands.
    /// </summary>
    public void attractGuard(float range, EvilGard except = null)
    {
        foreach (EvilGard guard in InGameManager.GetInstance().allEvilGard())
        {
            if (guard != except && guard.guardState != EvilGard.GuardState.Dead
                && (guard.transform.position - transform.position).magnitude <= range)
            {
                guard.playerCalled(transform.position);
            }
        }
    }

    /// <summary>
    /// Like attractGuard within the shooting range, skipping except, which may be null.
    /// </summary>
    public void attractGuardsExceptOne(EvilGard except)
    {
        attractGuard(input.callGuardShootRange, except);
    }

    public void callGuard()
    {
        if (isDead)
        {
            return;
        }
        attractGuard(input.callGuardShootRange);
    }

    public void recieveBullet()
    {
        isDead = true;
    }

    /// <summary>
    /// A block straight ahead at foot level with two free cells above it; map cells are unit cubes
    /// centred on whole coordinates.
    /// </summary>
    public bool canClimb()
    {
        MapMakerWFC map = InGameManager.GetInstance().mapMakerWFC;
        if (map == null || input.isClimbing || carryingBody())
        {
            return false;
        }
        CharacterController ct = GetComponent<CharacterController>();
        Vector3 feet = transform.position + ct.center - new Vector3(0, ct.height / 2, 0);
        Vector3 forward = transform.forward;
        forward.y = 0;
        // 0.75 ahead reaches the next cell while the player stands against its face.
        Vector3 step = feet + forward.normalized * 0.75f + new Vector3(0, 0.5f, 0);
        return map.findCell(step) != null
            && map.findCell(step + Vector3.up) == null
            && map.findCell(step + Vector3.up * 2) == null;
    }

    bool carryingBody()
    {
        return input.state == inputPlayer.PlayerState.Carry || input.state == inputPlayer.PlayerState.PickingUpBody
            || input.state == inputPlayer.PlayerState.DropingBody;
    }

    /// <summary>
    /// While a body is picked up, carried or dropped, or while standing at a dead guard's body.
    /// </summary>
    public bool DisplayPickupButton()
    {
        if (carryingBody())
        {
            return true;
        }
        // A body dropped at the goal has vanished and is no longer offered.
        return GuardBodyPickup != null && GuardBodyPickup.guard.guardState == EvilGard.GuardState.Dead
            && GuardBodyPickup.guard.bodyToVanish.activeInHierarchy;
    }

    /// <summary>
    /// A carried body dropped into the goal vanishes and is counted; without one nothing happens.
    /// </summary>
    public void addBodyToGoal()
    {
        if (input.state != inputPlayer.PlayerState.Carry || input.currentlyPickupBody == null)
        {
            return;
        }
        input.vanishBody();
        InGameManager.GetInstance().addBodyToGoal();
    }

    void OnTriggerEnter(Collider other)
    {
        PlatformSwitchCtr sw = other.GetComponentInParent<PlatformSwitchCtr>();
        if (sw != null)
        {
            platformSwitchCtr = sw;
        }
        guardBodyPickup body = other.GetComponent<guardBodyPickup>();
        if (body != null)
        {
            GuardBodyPickup = body;
        }
    }

    void OnTriggerExit(Collider other)
    {
        PlatformSwitchCtr sw = other.GetComponentInParent<PlatformSwitchCtr>();
        if (sw != null && sw == platformSwitchCtr)
        {
            platformSwitchCtr = null;
        }
        guardBodyPickup body = other.GetComponent<guardBodyPickup>();
        if (body != null && body == GuardBodyPickup)
        {
            GuardBodyPickup = null;
        }
    }

    public void gameRetry()
    {
        isDead = false;
        startWeapons();
        ListGrenades.Clear();
        platformSwitchCtr = null;
        GuardBodyPickup = null;
        input.gameRetry();
    }
}
