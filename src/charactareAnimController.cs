/*
 * Chooses one animation name per frame for a character from its movement input, crouch state,
 * weapon, action state and death, then sets animator bools to match. Priority goes to the intro
 * override, then to death, then to weapon-specific choices; carry, body pickup, body drop and
 * climbing then each override in that order. The animator is touched only when the name changes.
 * Either one stance bool stays on and that stance's action bools are cleared, or every bool is
 * cleared, before the new name's own bool is set.
 */
using System;
using UnityEngine;

public class charactareAnimController : MonoBehaviour
{
    /// <summary>
    /// Movement magnitude at which walking becomes running; walking starts at 0.1.
    /// </summary>
    private const float animationSwithToRunSpeed = 2f;
    public float runAminationMinSpeed = 1.8f;
    public float animElevatoreSpeedLimter = 5f;   
    public Vector3 speed = new Vector3(0, 0);
    /// <summary>
    /// Name applied at the last change; an empty string forces the next name to be applied.
    /// </summary>
    public String lastAnimation = "";
    public float slowWalkRotation = 10.0f;
    public String forcedAnimation = "Sneak";
    public Animator animator;
    public Transform AnimatorRoot;
    private CharacterController charController;
    public Avatar runningAvatar;
    public Avatar sneakAvatar;
    private float timerJamp;
    private inputPlayer input;

    public Player player;
    public bool isPlayer;

    public bool forceAnimationForIntro = false;
    /// <summary>
    /// Crouch value seen on the previous frame, used to detect a toggle.
    /// </summary>
    private bool prevCrouchValue;

    // Start is called before the first frame update
    void Start()
    {
        // The input component is found among the children and must exist before the first Update.
        input = GetComponentInChildren<inputPlayer>();
        timerJamp = Time.fixedTime;
    }

    // Update is called once per frame
    void Update()
    {
        doAnimation();
    }

    void doAnimation()
    {

        Vector3 characterMouvement = input.mouveDirection;
        // Vertical input is dropped, so only horizontal movement counts toward the walk and run
        // thresholds.
        characterMouvement.y = 0;
        String nextAnimation = "idle";
        if (forceAnimationForIntro)
        {
            // The intro override ignores death and all input.
            nextAnimation = forcedAnimation;
        }
        else if (player.isDead)
        {
            nextAnimation = "Dead";
        }
        else
        {
            //default
            if (input.isCrouched)
            {
                // Crouched fallback. The weapon branches below overwrite it, except the
                // empty-handed and grenade branch when no move or fire applies.
                nextAnimation = "Sneak";
            }
            // Empty hands and the smoke grenade share one set. RifleFire acts as the fire state
            // for every weapon, giving Throw for the grenade and FireKick empty-handed. Later
            // checks overwrite earlier ones, so a crouched character moving at magnitude 2.5 goes
            // Walk, SneakWalk, then Run.
            if (player.currentWeapon == Player.WeaponType.Empty || player.currentWeapon == Player.WeaponType.SmokeGrenad)
            {
                ///normal================================================
                if (characterMouvement.magnitude >= 0.1f)
                {
                    nextAnimation = "Walk";
                    if (input.isCrouched)
                    {
                        nextAnimation = "SneakWalk";
                    }
                }
                if (characterMouvement.magnitude >= animationSwithToRunSpeed)
                {
                    nextAnimation = "Run";
                }
                if (input.state == inputPlayer.PlayerState.RifleFire)
                {
                    if (player.currentWeapon == Player.WeaponType.SmokeGrenad)
                    {
                        nextAnimation = "Throw";
                    }
                    else
                    {
                        nextAnimation = "FireKick";
                    }                       
                }
            }
            else if (player.currentWeapon == Player.WeaponType.Knife)
            {
                nextAnimation = "IdleStandKnife";
                // While crouched, the knife has no run or fire name.
                if (!input.isCrouched)
                {
                    if (characterMouvement.magnitude >= 0.1f) {
                        nextAnimation = "WalkKnife";
                    }
                    if (characterMouvement.magnitude >= animationSwithToRunSpeed)
                    {
                        nextAnimation = "RunKnife";
                    }
                    if (input.state == inputPlayer.PlayerState.RifleFire)
                    {
                        nextAnimation = "FireKnife";
                    }
                }
                else
                {
                    nextAnimation = "Sneak";
                    if (characterMouvement.magnitude >= 0.1f)
                    {
                        nextAnimation = "SneakWalk";
                    }
                }
            }
            else if(player.currentWeapon == Player.WeaponType.Rifle)
            {
                // The crouched rifle has no run name, and fire still wins over walking.
                if (!input.isCrouched)
                {
                    //standing
                    nextAnimation = "IdleStandRifle";
                    if (characterMouvement.magnitude >= 0.1f)
                    {
                        nextAnimation = "WalkRifle";
                    }
                    if (characterMouvement.magnitude >= animationSwithToRunSpeed)
                    {
                        nextAnimation = "RunRifle";
                    }                    
                    if (input.state == inputPlayer.PlayerState.RifleFire)
                    {
                        nextAnimation = "FireRifle";
                    }
                }
                else
                {
                    //sneaking
                    nextAnimation = "SneakIdleRifle";
                    if (characterMouvement.magnitude >= 0.1f)
                    {
                        nextAnimation = "SneakWalkRifle";
                    }                    
                    if (input.state == inputPlayer.PlayerState.RifleFire)
                    {
                        nextAnimation = "SneakFireRifle";
                    }
                }
                
            }
            else if (player.currentWeapon == Player.WeaponType.SleepGun)
            {
                // Crouched pistol idle uses the shared Sneak name rather than a pistol one.
                if (!input.isCrouched)
                {
                    //standing
                    nextAnimation = "IdleStandPistol";
                    if (characterMouvement.magnitude >= 0.1f)
                    {
                        nextAnimation = "WalkPistol";
                    }
                    if (characterMouvement.magnitude >= animationSwithToRunSpeed)
                    {
                        nextAnimation = "RunPistol";
                    }
                    if (input.state == inputPlayer.PlayerState.RifleFire)
                    {
                        nextAnimation = "FirePistol";
                    }
                }
                else
                {
                    //sneaking
                    nextAnimation = "Sneak";
                    if (characterMouvement.magnitude >= 0.1f)
                    {
                        nextAnimation = "SneakWalkPistol";
                    }
                    if (input.state == inputPlayer.PlayerState.RifleFire)
                    {
                        nextAnimation = "SneakFirePistol";
                    }
                }

            }


            //carry
            if (input.state == inputPlayer.PlayerState.Carry)
            {
                // Carry replaces the weapon choice; pickup, drop and climb are checked afterwards
                // and replace it in turn.
                nextAnimation = "CarryIdle";
                if (characterMouvement.magnitude >= 0.1f)
                {
                    nextAnimation = "CarryWalk";
                }
            } 

            //picking up body
            if (input.state == inputPlayer.PlayerState.PickingUpBody)
            {
                nextAnimation = "CarryPickupBody";
            }

            //droping body
            if (input.state == inputPlayer.PlayerState.DropingBody)
            {
                nextAnimation = "CarryDropBody";
            }

            //climb
            if (input.isClimbing)
            {
                nextAnimation = "Climb";
            }

        }
        
        // A crouch toggle clears every bool, so stance changes always start from a clean animator
        // state, and the current animation is set again.
        if (prevCrouchValue != input.isCrouched) {
            prevCrouchValue = input.isCrouched;
            goToIdle();
            lastAnimation = "";
        }
        //if animation has not change, stop here
        if (lastAnimation == nextAnimation) { return; }

        // When the old and new names share a stance word, only that stance's action bools are
        // cleared and its stance bool stays on; otherwise every bool is cleared. For WalkRifle to
        // RunRifle, IdleStandRifle is set, WalkRifle, RunRifle and FireRifle are cleared, and
        // RunRifle is set again below.
        if (lastAnimation.Contains("Sneak") && nextAnimation.Contains("Sneak")){
            //stay sneaking
            animator.SetBool("Sneak", true);
            goSneakIdle();
        }
        else if (lastAnimation.Contains("Rifle") && nextAnimation.Contains("Rifle"))
        {
            //stay rifle standing
            animator.SetBool("IdleStandRifle",true);
            goStandIdle();
        }
        else if (lastAnimation.Contains("Knife") && nextAnimation.Contains("Knife"))
        {
            //stay knife stanind
            animator.SetBool("IdleStandKnife", true);
            goStandKnif ();
        }
        else if (lastAnimation.Contains("Pistol") && nextAnimation.Contains("Pistol"))
        {
            //stay pistol standing
            animator.SetBool("IdleStandPistol", true);
            goStandPistol();
        }
        else if (lastAnimation.Contains("Carry") && nextAnimation.Contains("Carry"))
        {
            //stay carrying
            animator.SetBool("CarryIdle", true);
            goStandCarry();
        }
        else
        {
            //something else
            goToIdle();
        }

        
        

        //walk/sneak standing rifle
        //      go to idle
        //sneak/sneaklook or stanind rifle/ standing Look rifle

        if (nextAnimation.Contains("Sneak")){
            // The new name's stance bool is set and the other four are cleared. Sneak is tested
            // first, so SneakWalkRifle turns on Sneak, not IdleStandRifle. Names with no stance
            // word, such as Walk, Run or Dead, leave these bools as the branch above left them.
            animator.SetBool("Sneak", true);
            animator.SetBool("IdleStandRifle", false);
            animator.SetBool("IdleStandKnife", false);
            animator.SetBool("IdleStandPistol", false);
            animator.SetBool("CarryIdle", false);
        }
        else if (nextAnimation.Contains("Rifle")){
            animator.SetBool("IdleStandRifle", true);
            animator.SetBool("Sneak", false);
            animator.SetBool("IdleStandKnife", false);
            animator.SetBool("IdleStandPistol", false);
            animator.SetBool("CarryIdle", false);
        }
        else if (nextAnimation.Contains("Knife")){
            animator.SetBool("IdleStandKnife", true);
            animator.SetBool("Sneak", false);
            animator.SetBool("IdleStandRifle", false);
            animator.SetBool("IdleStandPistol", false);
            animator.SetBool("CarryIdle", false);
        }
        else if (nextAnimation.Contains("Pistol")){
            animator.SetBool("IdleStandPistol", true);
            animator.SetBool("Sneak", false);
            animator.SetBool("IdleStandRifle", false);
            animator.SetBool("IdleStandKnife", false);
            animator.SetBool("CarryIdle", false);
        }
        else if (nextAnimation.Contains("Carry")){
            animator.SetBool("CarryIdle", true);
            animator.SetBool("IdleStandPistol", false);
            animator.SetBool("Sneak", false);
            animator.SetBool("IdleStandRifle", false);
            animator.SetBool("IdleStandKnife", false);
        }


        lastAnimation = nextAnimation;
        // Reaching idle always clears every bool above, since idle shares no stance word, and no
        // bool named idle is set.
        if(lastAnimation != "idle")
        {
            animator.SetBool(nextAnimation, true);
        }

    }

    /// <summary>
    /// Clears the standing rifle actions; IdleStandRifle stays as the caller set it.
    /// </summary>
    void goStandIdle()
    {
        animator.SetBool("WalkRifle", false);
        animator.SetBool("RunRifle", false);
        animator.SetBool("FireRifle", false);   
    }

    void goStandKnif()
    {
        animator.SetBool("WalkKnife", false);
        animator.SetBool("RunKnife", false);
        animator.SetBool("FireKnife", false);
    }

    void goStandPistol()
    {
        animator.SetBool("WalkPistol", false);
        animator.SetBool("RunPistol", false);
        animator.SetBool("FirePistol", false);
    }

    /// <summary>
    /// Clears pickup, walk and drop, so only CarryIdle and the new carry name remain on.
    /// </summary>
    void goStandCarry()
    {
        animator.SetBool("CarryPickupBody", false);
        animator.SetBool("CarryWalk", false);
        animator.SetBool("CarryDropBody", false);
    }

    /// <summary>
    /// Clears the crouched action bools; Sneak itself is left to the caller.
    /// </summary>
    void goSneakIdle()
    {
        animator.SetBool("SneakWalk", false);
        animator.SetBool("SneakIdleRifle", false);
        animator.SetBool("SneakWalkPistol", false);
        animator.SetBool("SneakFirePistol", false);
        animator.SetBool("SneakFireRifle", false);
        animator.SetBool("SneakWalkRifle", false);
    }

    /// <summary>
    /// Only bool parameters are reset; triggers, floats and ints keep their values.
    /// </summary>
    void goToIdle()
    {
        for (var i = 0; i < animator.parameterCount; i++)
        {
            AnimatorControllerParameter parameter = animator.GetParameter(i);
            if (parameter.type == AnimatorControllerParameterType.Bool)
            {
                animator.SetBool(parameter.name, false);
            }
        }
    }

    private bool IsGrounded()
    {
        return input.grounded;
    }
}
