/*
 * Drives one player character from keyboard, gamepad axes, an on-screen joystick and on-screen
 * buttons. Each frame, Update turns button states into one-frame click flags. It then handles
 * death, crouching, gun-point orders to a nearby guard, and attacks on guards, and moves the body
 * through a CharacterController. The state field picks what Update does after an attack: Normal,
 * Carry, Push and Crouch move the character, while RifleFire, DropingBody and PickingUpBody wait
 * out timers measured against Time.fixedTime. Only the player InGameManager reports as current
 * reads input, and other players only fall. Trigger callbacks record nearby platforms, laser
 * closers and grenades, and gameRetry puts everything back to a fresh state.
 */
using System;
using System.Collections.Generic;
using SimpleInputNamespace;
using UnityEngine;

public class inputPlayer : MonoBehaviour
{
    /// <summary>
    /// When true, Update stops right after crouch and skin handling, so gun point, buttons, attacks
    /// and movement are all skipped.
    /// </summary>
    public bool displayMainMenu;
    /// <summary>
    /// Selects the branch at the end of Update. It is set by attacks, by body pickup and drop, and
    /// back to Normal when their timers run out.
    /// </summary>
    public PlayerState state;

    private CharacterController ct;
    private Player pl;
    public Transform stranglePosition;
    public Transform footLeft;
    
    private float lastAnimationStartTime;
    private Animator animator;
    public float rayCastUpDistance = 1f;
    public string groudName;
    public Transform groundPosition;
    public Transform rayCastUp;
    public float groundDistance = 0.005f;
    public Vector3 walkSpeedVector;
    
    
    public float walkSpeed = 1.2f;
    public float sneakSpeed = 0.8f;
    public float RunSpeed = 3.6f;
    
    public float currentSpeed;
    public float jumpSpeed = 5f;
    public float gravity = -20f;
    /// <summary>
    /// Velocity in units per second, applied by ct.Move each moving frame. While airborne its y
    /// keeps growing from gravity across frames, and x and z keep their last grounded values.
    /// </summary>
    public Vector3 mouveDirection = new Vector3(0,0,0);

    public float jumpMoveBooster = 2f;
    public bool jump;
    private float lastTimeJump;
    public float jumpForgiveTime = 0.07f;
    public float distancehit = 0.2f;
    public float heighthit = 0.2f;
    public float attackResetTime = 1f;

    public Joystick leftJoy;
    
    public ButtonInputUI AButton;
    public ButtonInputUI BButton;
    public ButtonInputUI XButton;
    public ButtonInputUI YButton;
    /// <summary>
    /// True from the frame the on-screen B button goes down until the frame it comes up.
    /// doUiButtons uses it to fire BButtonClicked on release rather than on press.
    /// </summary>
    public bool BButtonPressed;
    
    private bool die;
    
    public AudioSource rifleOneShot;
    public AudioSource gunOneShot;
    public AudioSource knifOneShot;
    public AudioSource kickOneShot;
    public AudioSource runningAudio;
    
    /// <summary>
    /// Each of these Released flags is true while its button is up. A click fires only when the
    /// button is seen down while the flag is still true, so holding a button gives one click.
    /// </summary>
    public bool XButtonReleased = true;
    public bool YButtonReleased = true;
    public bool BButtonReleased = true;
    public bool AButtonReleased = true;
    public AudioSource StopAudio;
    public AudioSource GoAudio;
    public AudioSource OpenComeOn;
    public AudioSource MakeItQuick;
    /// <summary>
    /// Remembers that the guard at gun point has just refused to open a door. A second refusal in a
    /// row then plays MakeItQuick instead of OpenComeOn.
    /// </summary>
    public bool firstGuardSayNo;

    /// <summary>
    /// Base lockout after an attack. isFireGracePeriodDone makes it 2.5 times longer for the knife
    /// and 6 seconds longer for strangling.
    /// </summary>
    public float attackGracePeriod = 0.7f;
    public GameObject sparkPrefab;
    public Transform sparkHolder;
    /// <summary>
    /// Time.fixedTime of the last attack that entered RifleFire. The grace, grenade and
    /// weapon-switch timers all measure from it.
    /// </summary>
    private float lastTimeAttack;
    private bool attackbuttonPressed;
    
    private float dieTime;
    
    /// <summary>
    /// Ranges in world units measured from the head: shooting, knife (strangle uses 0.2 less), gun
    /// point, and the radii used when calling guards.
    /// </summary>
    public float maxShootDistance = 8f;
    public float maxHandHitDistance = 1.5f;
    public float maxGunPointDistance = 2f;
    public float maxAngleCorrectionFiring = 12.5f;
    public float callGuardRunRange = 2f;
    public float callGuardShootRange = 7f;

    public bool grounded ;
    public int jumpingCount;
    public bool canDoubleJump ;
    public bool currentlyJumping ;
    /// <summary>
    /// Starts ten seconds in the past, so doMouve sees more than 0.2 s since grounding and zeroes
    /// horizontal motion until the first grounded frame.
    /// </summary>
    private double lastTimeGrounded = -10;
    public Transform pickupSlot;
    public Transform threwPosition;
    public GameObject FastthrewModel;
    public GameObject SlowThrewModel;
    /// <summary>
    /// Holds the press timestamp while B is held. On release doUiButtons overwrites it with the
    /// press duration in seconds.
    /// </summary>
    public float BButtonPressTime;
    public float BButtonReleaseTime;
    public float hungPlatformAdjustHeight =2;
    public float BButtonSlowMaxTime = 0.75f;
    /// <summary>
    /// The standing capsule height and center from Start, restored when standing up from a crouch.
    /// </summary>
    private float characterControlerHieght;
    private Vector3 characterControlerCenter;
    public bool trigger;
    public bool XButtonClicked;
    public bool YButtonClicked;
    public bool AButtonClicked;
    public bool BButtonClicked;
    public bool BButtonLongClick;
    public bool BButtonShortClick;
    public bool btnStopClicked;
    public bool btnLeftClicked;
    public bool btnRightClicked;
    private bool grenadThrown;
    public float effectiveSpeed;
    public bool Crouche;
    public bool StandUp;
    public bool isCrouched;
    public Transform PlayerSkin;
    public bool isClimbing;
    private float lastTimeClimb;
    public float animationTimeClimb = 0.7f;
    public bool selectedPlayer ;
    public bool agressive;
    private Vector3 pickupBodyStartPosition = Vector3.zero;
    private float currentLerpTimePickupBody;
    /// <summary>
    /// Rewritten every frame by checkForGunPoint: it is a guard only while one is close, in front
    /// and in line of sight, and null otherwise.
    /// </summary>
    public EvilGard gunPointGuard;
    public bool StopButtonClicked;
    public ButtonInputUI StopButton;
    public bool StopButtonReleased = true;
    public bool TurnLeftButtonClicked;
    public ButtonInputUI TurnLeftButton;
    public bool TurnLeftButtonReleased = true;
    public bool TurnRightButtonClicked;
    public ButtonInputUI TurnRightButton;
    public bool TurnRightButtonReleased = true;
    private Vector3 startClimbPos = Vector3.zero;
    private Vector3 endClimbPos = Vector3.zero;
    /// <summary>
    /// Set when entering a platform trigger and cleared on leaving any platform trigger.
    /// </summary>
    private PlatformMoveCtr platformMoveCtr;
    public LaserCloser laserCloser;
    public bool btnCloseLaser;
    /// <summary>
    /// Added to the y position when standing up; the default value lowers the player by 0.22.
    /// </summary>
    public float standUpOffsetAdjustement = -0.22f;
    /// <summary>
    /// Copied from bodyToRotate every frame the player is alive. After death it keeps the last live
    /// height, which matchDeathToGround sinks below.
    /// </summary>
    public float initialHeight;
    /// <summary>
    /// How far below initialHeight the body sinks after death.
    /// </summary>
    private float downAfterDeath = 1.15f;
    
    public Transform bodyToRotate;
    public bool pickupUp;
    public bool droped;
    public float pickupDropAnimationTime = 3.2f;
    /// <summary>
    /// Time.fixedTime when the current pickup or drop began. Both pickUpDropBody and
    /// isFireGracePeriodDone measure pickupDropAnimationTime from it.
    /// </summary>
    private float pickupDropBodyStartTime;
    
    public EvilGard currentlyPickupBody;
    public Transform pickupBodyLocation;
    public bool retried;
    
    

    /// <summary>
    /// Update only has branches for Normal, Carry, Push, Crouch, RifleFire, DropingBody and
    /// PickingUpBody. With any other value the character does not move.
    /// </summary>
    public enum PlayerState
    {
        Normal,
        RifleFire,
        climbingTop,
        climbingBottom,
        climbingVines,
        Hunging,
        FallFromHunging,
        Carry,
        kick,
        ThrowFast,
        ThrowSlow,
        Push,
        Crouch,
        PickingUpBody,
        DropingBody,
    }

    // Start is called before the first frame update
    void Start()
    {
        // The capsule height and center cached here are what standing up restores. Update depends
        // on ct, pl and animator, which are fetched here.
        lastTimeJump = Time.fixedTime;
        lastTimeAttack = Time.fixedTime;
        ct = GetComponent<CharacterController>();
        pl = GetComponent<Player>();
        animator = GetComponentInChildren<Animator>();
        BButtonPressTime = BButtonReleaseTime = Time.fixedTime;
        characterControlerHieght = ct.height;
        characterControlerCenter = ct.center;
    }

    // Update is called once per frame
    void Update()
    {
        // Selection is worked out again every frame, so switching the current player in
        // InGameManager moves input control on the next Update.
        bool gameStarted = InGameManager.GetInstance().gameStarted();
        Player curentPl = InGameManager.GetInstance().currentPlayer();
        selectedPlayer = curentPl == pl;
        
        // A dead player only pauses the running loop and sinks the body. matchDeathToGround also
        // disables ct, which the live path re-enables below.
        if (pl.isDead)
        {
            if (runningAudio.isPlaying)
            {
                runningAudio.Pause();
            }

            matchDeathToGround();
            return ;
        }

        // Before the game starts, velocity is cleared so no built-up fall speed carries into the
        // first live frame.
        if (!gameStarted)
        {
            if(runningAudio != null && runningAudio.isPlaying)
                runningAudio.Pause();

            mouveDirection = Vector3.zero;
            return;
        }

        // Turns the controller back on after death or retry left it disabled; every ct.Move below
        // needs it enabled.
        if (ct.enabled == false)
        {
            ct.enabled = true;
        }

       

        if (bodyToRotate != null)
        {
            initialHeight = bodyToRotate.transform.position.y;
        }

        // While climbing, all input and movement are skipped and the body is lerped toward
        // endClimbPos. The flag is cleared once animationTimeClimb has passed, and that frame
        // still lerps once more.
        if (isClimbing)
        {
            if (Time.fixedTime - lastTimeClimb > animationTimeClimb)
            {
                isClimbing = false;
            }
            doClimbTransition();
            return;
        }

        // Crouche and StandUp are one-shot requests raised later in Update. They take effect at
        // this point on the next frame.
        if (Crouche)
        {
            Crouche = false;
            ct.height = 0.76f;
            // Crouching shrinks the capsule to 0.76 high and lowers its center to a third.
            ct.center = new Vector3(characterControlerCenter.x,characterControlerCenter.y/3,characterControlerCenter.z);
            isCrouched = true;
        }
        
        // The StandUp request is used up even when canStandUp says no. The player then stays
        // crouched and must press again.
        if (StandUp && isCrouched)
        {
            StandUp = false;
            if (canStandUp())
            { 
                transform.position += new Vector3(0, standUpOffsetAdjustement, 0);
                ct.height = characterControlerHieght;
                ct.center = characterControlerCenter;
                isCrouched = false;
            }
        }

        // The skin is lowered half a unit while crouched to follow the shorter capsule.
        if(isCrouched)
            PlayerSkin.localPosition = new Vector3(0, -0.5f, 0);
        else
            PlayerSkin.localPosition = new Vector3(0, 0, 0);
        
        if (displayMainMenu)
        {
            return;
        }
        
        // Must run before doUiButtons, which polls the Stop and Turn buttons only while
        // gunPointGuard is set.
        checkForGunPoint();

        doUiButtons();

        // True on the Space key-down frame, on any frame the Jump button is held, or on the one
        // frame the X on-screen button is clicked.
        jump = Input.GetKeyDown(KeyCode.Space) || Input.GetButton("Jump") || XButtonClicked;

        // Set by triggerDie and cleared by gameRetry. Button polling above still runs, but nothing
        // after this point does.
        if (die)
        {
            return;
        }

        if(StopButtonClicked)
            UnityEngine.Debug.Log("StopButtonClicked"+StopButtonClicked.ToString() );
        

        // The laser request is consumed only for the selected player, and the gate is switched
        // only if a LaserCloser trigger is currently recorded.
        if (btnCloseLaser && selectedPlayer)
        {
            btnCloseLaser = false;
            if (laserCloser != null)
            {
                laserCloser.LaserGateOpener.SwitchOnLasers();
            }
        }

        if (Input.GetButtonDown("Next") && selectedPlayer)
        {
            pl.SelectNextWeapon();
        }

        if (Input.GetButtonDown("CallGuards") && selectedPlayer)
        {
            pl.callGuard();
        }

        // The keyboard Crouch button joins the on-screen B click. The toggle is ignored while
        // picking up, carrying or dropping a body, so the capsule does not change size during
        // those.
        BButtonClicked = BButtonClicked || Input.GetButtonDown("Crouch");
        if (BButtonClicked && selectedPlayer && state != PlayerState.Carry && state != PlayerState.DropingBody && state != PlayerState.PickingUpBody )
        {
            if (isCrouched)
            {
                StandUp = true;
            }
            else
            {
                Crouche = true;
            }
        }

        // btnStopClicked, btnLeftClicked and btnRightClicked are public flags. Each is consumed
        // here after its order is given. With no guard at gun point they stay set until one
        // appears.
        if (gunPointGuard != null && selectedPlayer)
        {
            if (btnStopClicked)
            {
                btnStopClicked = false;
                // All other guards are drawn toward the player before the held guard receives its
                // order.
                pl.attractGuardsExceptOne(gunPointGuard);

                

                // The voice line depends on what the guard says it will do. Walk, Stop and
                // OpenDoor also reset the refusal memory.
                GuardCommandTaskType gct = gunPointGuard.GunPointOrder(pl);
                if (gct == GuardCommandTaskType.Walk)
                {
                    GoAudio.Play();
                    firstGuardSayNo = false;
                }
                else if (gct == GuardCommandTaskType.Stop)
                {
                    StopAudio.Play();
                    firstGuardSayNo = false;
                }
                else if (gct == GuardCommandTaskType.OpenDoor)
                {
                    OpenComeOn.Play();
                    firstGuardSayNo = false;
                }

                else if (gct == GuardCommandTaskType.OpenDoorNo)
                {
                    // The first refusal in a row repeats OpenComeOn and later ones play
                    // MakeItQuick. The flag stays true until another order gets a different
                    // answer.
                    if (firstGuardSayNo == false)
                    {
                        OpenComeOn.Play();
                        
                    }
                    else
                    {
                        MakeItQuick.Play();
                    }
                    firstGuardSayNo = true;
                }

                
            }

            if (btnLeftClicked ) 
            {
                btnLeftClicked = false;
                gunPointGuard.GunPointOrderTurnLeft(pl);
                GoAudio.Play();
                pl.attractGuardsExceptOne(gunPointGuard);
            }

            if (btnRightClicked)
            {
                gunPointGuard.GunPointOrderTurnRight(pl);
                btnRightClicked = false;
                GoAudio.Play();
                pl.attractGuardsExceptOne(gunPointGuard);
            }
        }

        // Players that are not selected skip attacks and states. They only get a grounding check
        // and a move with zero input, so they still fall.
        if (!selectedPlayer)
        {
            grounded = IsGroundedV2();
            doMouve(false);
            return;
        }
        

        // Input.GetButtonDown throws when the Shoot button is not defined in the input settings.
        // The exception is logged, and the on-screen A click still counts.
        try
        {
            AButtonClicked = AButtonClicked || Input.GetButtonDown("Shoot");
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }

        if (AButtonClicked)
            UnityEngine.Debug.Log("== 1");
        
        if (AButtonClicked && selectedPlayer)
        {
            UnityEngine.Debug.Log("== 2 ");
            // In Normal state the grace check always passes. In other states it waits for the
            // weapon's lockout to run out.
            if (isFireGracePeriodDone())
            {
                UnityEngine.Debug.Log("== 3 ");
                List<EvilGard> evilGards = InGameManager.GetInstance().allEvilGard();

                Transform aimStart = pl.GetHeadPostion();
                EvilGard goodEnemy = null;
                // Takes the first living guard in list order that passes the range, height, back
                // and angle tests. That guard becomes the target, and it does not have to be the
                // nearest.
                foreach (EvilGard evil in evilGards)
                {
                    if (evil.guardState ==  EvilGard.GuardState.Dead)
                    {
                        continue;
                    }
                    
                    //check the distance
                    
                    float distanceToShoot = maxShootDistance;
                    // Range for the knife is 1.5 and for strangling 1.3 (1.5 minus 0.2). Every
                    // other weapon uses 8.
                    if (pl.currentWeapon == Player.WeaponType.Knife)
                    {
                        distanceToShoot = maxHandHitDistance;
                    }
                    
                    if (pl.currentWeapon == Player.WeaponType.Strangle)
                    {
                        distanceToShoot = maxHandHitDistance - 0.2f;
                    }

                    var distanceVector = evil.eyePosition.position - aimStart.position;

                    
                    
                    
                    if (distanceVector.magnitude > distanceToShoot)
                    {
                        UnityEngine.Debug.Log("== 3 "+ distanceVector.magnitude.ToString()+ " vs "+ distanceToShoot.ToString() );
                        continue;
                    }

                    Debug.Log("evil.backPosition"+evil.backPosition);
                    
                    // Guards whose feet are more than 1.75 above or below the player's feet are
                    // skipped, such as those on another floor.
                    if(Mathf.Abs(evil.transform.position.y-  transform.position.y) > 1.75)
                    {
                        continue;
                    }
                    
                    // Melee needs the guard's back to be the nearer side. The back point must be
                    // closer than 1.5 times the eye distance, so with eyes 1.0 away the back must
                    // be under 1.5 away.
                    if (pl.currentWeapon == Player.WeaponType.Knife || pl.currentWeapon == Player.WeaponType.Strangle)
                    {
                        var distanceToBack = evil.backPosition.transform.position - aimStart.position;

                        if (distanceToBack.magnitude >= distanceVector.magnitude * 3 / 2)
                        {
                            Debug.Log("cant knif him or strugle him");
                            continue;
                        }
                    }


                    
                    
                    
                    // Guards nearer than 2 units get 5 extra degrees, so with the default
                    // tolerance the cone widens from 12.5 to 17.5 degrees.
                    float closeGuardExtraAngle = 0;
                    if (distanceVector.magnitude < 2)
                    {
                        closeGuardExtraAngle = 5;
                    }

                    // The angle is compared on the horizontal plane only, so height differences
                    // between head and eyes do not count against the target.
                    distanceVector.y = 0;

                    Vector3 myForwardWithoutAngle = transform.forward;
                    myForwardWithoutAngle.y = 0f;

                    var angle = Math.Abs(Vector3.Angle(distanceVector, myForwardWithoutAngle));
                    if (angle < (maxAngleCorrectionFiring + closeGuardExtraAngle))
                    {
                        // the first target within the allowed angle is taken
                        float playerAnglY = Mathf.Atan2(distanceVector.x, distanceVector.z) * Mathf.Rad2Deg;

                        // The player snaps to face the chosen target before the shot, unless the
                        // target is straight above or below.
                        if (Mathf.Abs(distanceVector.x) > 0 || Mathf.Abs(distanceVector.z) > 0)
                        {
                            transform.rotation = Quaternion.Euler(0, playerAnglY, 0);
                        }


                        goodEnemy = evil;
                        break;
                    }
                    else
                    {
                        Debug.Log("angle"+angle.ToString());
                    }
                }

                


                // Ammo is spent whenever the weapon can be used, even when no target was found.
                // Melee is refused while crouched.
                if (canUseCurrentWeapon(pl))
                {
                    pl.DecreaseCurrentBulletCount();
                    bool gotHit = false;

                    UnityEngine.Debug.Log("check if we found a target");
                    
                    
                    if (goodEnemy != null)
                    {
                        UnityEngine.Debug.Log("chooting at"+goodEnemy.transform.name);
                        RaycastHit shootHit;
                        Transform shootStart = pl.GetShootRayCastPostion();
                        
                        Debug.DrawRay(shootStart.position, (goodEnemy.playerAimAtThis.position- shootStart.position).normalized * (maxShootDistance+1f), Color.red,5f);
                        
                        // The ray goes from the shoot point toward the target's aim point, with
                        // range maxShootDistance plus 1. The first thing hit decides the outcome,
                        // so a wall in between means no hit.
                        if (Physics.Raycast(shootStart.position, (goodEnemy.playerAimAtThis.position- shootStart.position).normalized,
                                out shootHit, maxShootDistance + 1f))
                        {

                            UnityEngine.Debug.Log("hit guard"+shootHit.transform.name);

                            // A hit on the child named guardBodyPickupTrigguer counts as hitting
                            // its parent guard.
                            EvilGard hitGuard = shootHit.transform.GetComponent<EvilGard>();
                            if (hitGuard == null && shootHit.transform.name == "guardBodyPickupTrigguer")
                            {
                                hitGuard = shootHit.transform.GetComponentInParent<EvilGard>();
                            }
                            
                            if(hitGuard  != null)
                            {
                                
                                UnityEngine.Debug.Log("100% hit guard"+hitGuard.transform.name);
                                hitGuard.takeAshot(pl.currentWeapon);
                                gotHit = true;
                                // A successful strangle pulls the targeted guard to
                                // stranglePosition and turns it to match the player. Guards within
                                // 2.5 units (callGuardRunRange plus 0.5) are then attracted.
                                if (pl.currentWeapon == Player.WeaponType.Strangle)
                                {
                                    goodEnemy.PositionSetting(stranglePosition.position);
                                    goodEnemy.transform.eulerAngles = transform.eulerAngles;
                                    pl.attractGuard(callGuardRunRange + 0.5f);
                                    
                                }
                            }
                            
                            else
                            {
                               UnityEngine.Debug.Log("guard obj is null");
                            }
                        }
                        
                        else
                        {
                            UnityEngine.Debug.Log("something wrong with it");
                        }
                    }
                    
                    // Melee effects play only on a hit, while rifle and sleep gun effects play on
                    // every shot, including misses.
                    if ( gotHit ||
                        pl.currentWeapon == Player.WeaponType.Rifle || pl.currentWeapon == Player.WeaponType.SleepGun)
                    {
                        doBulletVFX();
                    }

                    // Rifle fire draws every guard except the target. When no target was found,
                    // goodEnemy is null here.
                    if (pl.currentWeapon == Player.WeaponType.Rifle)
                    {
                        pl.attractGuardsExceptOne(goodEnemy);
                    }

                    // A melee miss leaves the state and timer alone so the player can try again at
                    // once. Every other weapon enters the RifleFire lockout even on a miss.
                    if (pl.currentWeapon == Player.WeaponType.Strangle || pl.currentWeapon == Player.WeaponType.Knife)
                    {
                        if (gotHit)
                        {
                            lastTimeAttack = Time.fixedTime;
                            state = PlayerState.RifleFire;
                        }
                    }

                    else
                    {
                        lastTimeAttack = Time.fixedTime;
                        state = PlayerState.RifleFire;
                    }
                }
            }
        }

        // The grounding probe runs just before doMouve, which uses it to pick between rebuilding
        // the velocity and adding gravity.
        grounded = IsGroundedV2();


        // These four states all move normally. In the other states doMouve is not called, so the
        // body neither moves nor falls until they end.
        if (state == PlayerState.Normal)
        {
            doMouve(selectedPlayer);
            return;
        }

        if (state == PlayerState.Carry)
        {
            doMouve(selectedPlayer);
            return;
        }

       
        if (state == PlayerState.Push)
        {
            doMouve(selectedPlayer);
            return;
        }

        if (state == PlayerState.Crouch)
        {
            doMouve(selectedPlayer);
            return;
        }
        
        if (state == PlayerState.RifleFire)
        {
            // The smoke grenade is thrown once, a third of the grace period into RifleFire, and
            // grenadThrown guards against throwing again. It is disabled when no grenades remain.
            if (isGrenadReadyToThrow() && pl.currentWeapon == Player.WeaponType.SmokeGrenad)
            {
                if (grenadThrown == false)
                {
                    pl.throwGrenadObject();
                    grenadThrown = true;
                }

                if (pl.CurrentWeaponBulletCount() == 0)
                {
                    pl.DisableGrenad();
                }
                
            }
            
            // At the end of the lockout the player returns to Normal and the rifle sound is cut.
            // An empty grenade slot makes the player switch to the next weapon.
            if (isFireGracePeriodDone())
            {
                state = PlayerState.Normal;
                rifleOneShot.Stop();
                if (pl.currentWeapon == Player.WeaponType.SmokeGrenad && pl.CurrentWeaponBulletCount()==0)
                {
                    pl.SelectNextWeapon();
                    UnityEngine.Debug.Log("no more grenads"+pl.currentWeapon);
                }

                grenadThrown = false;
                return;
            }
        }

        else if (state == PlayerState.DropingBody)
        {
            // In this state isFireGracePeriodDone compares against pickupDropAnimationTime (3.2 s
            // by default) from pickupDropBodyStartTime. The body is released once that passes.
            if (isFireGracePeriodDone())
            {
                state = PlayerState.Normal;
                currentlyPickupBody.resetPickupDropCarry();
                return;
            }
        }

        
        
        else if (state == PlayerState.PickingUpBody)
        {
            
            // For the first second the body is held just in front of the player. After that it is
            // lerped toward one unit above the player, with perc growing by deltaTime/2. At 2 s
            // elapsed perc is 0.5, and Vector3.Lerp clamps perc once it passes 1, around 3 s.
            if (Time.fixedTime - pickupDropBodyStartTime > 1)
            {
                
                currentLerpTimePickupBody += Time.deltaTime;
                float perc = currentLerpTimePickupBody / 2f;
                var newGuardPos =  Vector3.Lerp(pickupBodyStartPosition , transform.position + Vector3.up ,
                    perc);

                currentlyPickupBody.PositionSettingTransform(newGuardPos);
            }
            else
            {
                currentlyPickupBody.PositionSettingTransform(transform.position + transform.forward * 0.1f);
            }
            // When the 3.2 s animation time is over, carrying begins and the body snaps to
            // pickupBodyLocation. doMouve keeps it there from then on.
            if (isFireGracePeriodDone())
            {
                state = PlayerState.Carry;
                currentlyPickupBody.carryStarted();
                currentlyPickupBody.PositionSettingTransform(pickupBodyLocation.position);
                currentlyPickupBody.RotationSettingTransform(pickupBodyLocation.eulerAngles);
                
                return;
            }
        }
    }

    /// <summary>
    /// Moves by sweeping the capsule, so collisions can stop it short of newPos. PositionSetting
    /// teleports instead.
    /// </summary>
    public void positionSetting(Vector3 newPos)
    {
        Vector3 delta = newPos - transform.position;
        ct.Move(delta);
        ct.Move(new Vector3(0, 0, 0));
    }

    public void doSwitchWeopen()
    {
        if (pl.isDead)
        {
            return;
        }
        
        // Weapon switching is refused within 0.7 s of the last attack, so the weapon cannot change
        // during a short lockout.
        if (pl != null && Time.fixedTime - lastTimeAttack > 0.7)
        {
            pl.SelectNextWeapon();
        }
    }

    private bool canUseCurrentWeapon(Player pl)
    {
        // Zero or negative ammo refuses any weapon. Knife and strangle are also refused while
        // crouched.
        if (pl.CurrentWeaponBulletCount() <= 0)
        {
            return false;
        }

        if (pl.currentWeapon == Player.WeaponType.Knife || pl.currentWeapon == Player.WeaponType.Strangle)
        {
            if (isCrouched)
            {
                return false;
            }
        }

        return true;
    }

    private bool canStandUp()
    {
        // Checks the map cell 1.3 units above the feet. If mapMakerWFC finds any cell there,
        // something is overhead and standing is blocked.
        var pos = transform.position + new Vector3(0, 1.3f, 0);
        var cell = InGameManager.GetInstance().mapMakerWFC.findCell(pos, true, false);
        if (cell != null)
        {
            return false;
        }

        return true;
    }

    public bool isFireGracePeriodDone()
    {
        // Normal state has no lockout.
        if (state == PlayerState.Normal)
        {
            return true;
        }

        // With the default 0.7: knife waits 1.75 s, strangle 6.7 s, other weapons 0.7 s.
        var timeToCompare = attackGracePeriod;

        if (pl.currentWeapon == Player.WeaponType.Knife)
        {
            timeToCompare = attackGracePeriod * 2.5f;
        }

        if (pl.currentWeapon == Player.WeaponType.Strangle)
        {
            timeToCompare = attackGracePeriod + 6f;
        }

        // Body pickup and drop ignore the weapon and use their own start time and animation
        // length.
        if (state == PlayerState.DropingBody || state == PlayerState.PickingUpBody)
        {
            return Time.fixedTime - pickupDropBodyStartTime > pickupDropAnimationTime;
        }
        
        return Time.fixedTime - lastTimeAttack > timeToCompare;
    }

    public bool isGrenadReadyToThrow()
    {
        // With the default 0.7 the grenade leaves the hand after about 0.233 s.
        return Time.fixedTime - lastTimeAttack > attackGracePeriod / 3;
    }

    public bool isFireGracePeriodDoneAnimation()
    {
        // With the default 0.7 this passes after 0.35 s.
        return Time.fixedTime - lastTimeAttack > attackGracePeriod / 2;
    }

    private void doBulletVFX()
    {
        // The rifle spark is parented under sparkHolder with its local transform reset, then
        // destroyed after 0.75 s.
        if (pl.currentWeapon == Player.WeaponType.Rifle)
        {
            var spark = Instantiate(sparkPrefab);
            spark.transform.SetParent(sparkHolder);
            spark.transform.localPosition = Vector3.zero;
            spark.transform.localScale = Vector3.one;
            spark.transform.localEulerAngles = Vector3.zero;
            spark.SetActive(true);

            // Each weapon sound is stopped before playing, so a fast repeat restarts it rather
            // than layering it. Strangling uses the kick sound, and weapons not listed here make
            // no effect.
            if (rifleOneShot.isPlaying)
            {
                rifleOneShot.Stop();
            }

            rifleOneShot.Play();

            Destroy(spark, 0.75f);
        }

        if (pl.currentWeapon == Player.WeaponType.SleepGun)
        {
            if (gunOneShot.isPlaying)
            {
                gunOneShot.Stop();
            }

            gunOneShot.Play();
        }

        if (pl.currentWeapon == Player.WeaponType.Strangle)
        {
            if (kickOneShot.isPlaying)
            {
                kickOneShot.Stop();
            }

            kickOneShot.Play();
        }

        if (pl.currentWeapon == Player.WeaponType.Knife)
        {
            if (knifOneShot.isPlaying)
            {
                knifOneShot.Stop();
            }

            knifOneShot.Play();
        }
    }

    /// <summary>
    /// Picks the first living guard within maxGunPointDistance, within 50 degrees of the horizontal
    /// facing, and visible by ray. That guard stays in gunPointGuard, and otherwise the field ends
    /// up null.
    /// </summary>
    private void checkForGunPoint()
    {
        //find right enemy
        List<EvilGard> evilGards = InGameManager.GetInstance().allEvilGard();
        Transform aimStart = pl.GetHeadPostion();
        foreach (EvilGard evil in evilGards)
        {
            if (evil.guardState == EvilGard.GuardState.Dead)
            {
                continue;
            }

            var distanceVector = evil.eyePosition.position - aimStart.position;

            if (distanceVector.magnitude > maxGunPointDistance)
            {
                continue;
            }

            distanceVector.y = 0;

            Vector3 myForwardWithoutAngle = transform.forward;
            myForwardWithoutAngle.y = 0f;

            var angle = Math.Abs(Vector3.Angle(distanceVector, myForwardWithoutAngle));
            if (angle > 50f)
            {
                continue;
            }

            // Assigned before the ray because the ray aims at this guard's playerAimAtThis point.
            // It is reset if the view is blocked, and the next guard is tried.
            gunPointGuard = evil;

            //cast a ray to check that no wall is in between
            RaycastHit shootHit;
            Transform shootStart = pl.GetShootRayCastPostion();
            if (Physics.Raycast(shootStart.position, (gunPointGuard.playerAimAtThis.position- shootStart.position).normalized, out shootHit,
                    maxGunPointDistance + 0.5f))
            {
                // Only an EvilGard directly on the hit object counts here. Hitting the guard's
                // body pickup trigger counts as blocked.
                if (shootHit.transform.GetComponent<EvilGard>() != null)
                {
                    return;
                }
            }

            gunPointGuard = null;
        }

        gunPointGuard = null;
    }

    private void doUiButtons()
    {
        // Only the current player polls the on-screen buttons, so other players' click flags keep
        // their old values.
        if (InGameManager.GetInstance().currentPlayer() != pl)
        {
            return;
        }

        // Each button follows the same edge pattern: clicked is true only on the first frame seen
        // down, and released is set again once it is seen up. Held for three frames, clicked reads
        // true, false, false.
        if (gunPointGuard != null)
        {
            if (StopButton.button.value && StopButtonReleased)
            {
                StopButtonClicked = true;
                StopButtonReleased = false;
            }

            else
            {
                StopButtonClicked = false;
            }


            if (false == StopButton.button.value)
            {
                StopButtonReleased = true;
                StopButtonClicked = false;
            }


            if (TurnLeftButton.button.value && TurnLeftButtonReleased)
            {
                TurnLeftButtonClicked = true;
                TurnLeftButtonReleased = false;
            }

            else
            {
                TurnLeftButtonClicked = false;
            }


            if (false == TurnLeftButton.button.value)
            {
                TurnLeftButtonReleased = true;
                TurnLeftButtonClicked = false;
            }



            if (TurnRightButton.button.value && TurnRightButtonReleased)
            {
                TurnRightButtonClicked = true;
                TurnRightButtonReleased = false;
            }

            else
            {
                TurnRightButtonClicked = false;
            }


            if (false == TurnRightButton.button.value)
            {
                TurnRightButtonReleased = true;
                TurnRightButtonClicked = false;
            }
        }
        
       
        else
        {
            // Without a guard at gun point, the flags are reset to released. A button already held
            // when a guard comes into range then clicks on that frame.
            StopButtonReleased = true;
            StopButtonClicked = false;
            
            TurnLeftButtonReleased = true;
            TurnLeftButtonClicked = false;
            
            TurnRightButtonReleased = true;
            TurnRightButtonClicked = false;
        }
        
        
        
        if (YButton.button.value && YButtonReleased)
        {
            YButtonClicked = true;
            YButtonReleased = false;
        }

        else
        {
            YButtonClicked = false;
        }
        
        if (false == YButton.button.value)
        {
            YButtonReleased = true;
            YButtonClicked = false;
        }
        
        if (XButton.button.value && XButtonReleased)
        {
            XButtonClicked = true;
            XButtonReleased = false;
        }

        else
        {
            XButtonClicked = false;
        }
        
        if (false == XButton.button.value)
        {
            XButtonReleased = true;
            XButtonClicked = false;
        }

        // B clicks on release, not on press, and only for that one frame. BButtonPressTime is
        // turned from a timestamp into the held duration, so 0.4 s of holding leaves 0.4.
        BButtonClicked = false;
        if (BButton.button.value  && BButtonPressed == false)
        {
            BButtonPressTime = Time.fixedTime;
            BButtonPressed = true;
        }

        if (false == BButton.button.value && BButtonPressed)
        {
            BButtonPressTime = Time.fixedTime - BButtonPressTime;
            BButtonPressed = false;
                BButtonClicked = true;
        }

        if (AButton.button.value && AButtonReleased)
        {
            AButtonClicked = true;
            AButtonReleased = false;
        }

        else
        {
            AButtonClicked = false;
        }

        if (false == AButton.button.value)
        {
            AButtonReleased = true;
            AButtonClicked = false;
        }

        
    }

    private void doclimbingBottom()
    {
    }

    private void doKick()
    {
        // Ends the kick once layer 0's current animation is 85% through and at least 0.25 s has
        // passed since lastAnimationStartTime.
        if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.85f && Time.fixedTime - lastAnimationStartTime > 0.25f)
        {
            state = PlayerState.Normal;
            return;
        }
    }

    private void doMouve(bool takeInput = true)
    {
        if (takeInput)
        {
            // Keyboard axes and the on-screen joystick are added together. The sum is then passed
            // through calc.fixInputForCameraAngle before the speed is chosen.
            walkSpeedVector.x = Input.GetAxisRaw("Horizontal") + leftJoy.Value.x;
            walkSpeedVector.z = Input.GetAxisRaw("Vertical") + leftJoy.Value.y;
        }
        else
        {
            walkSpeedVector.x = 0;
            walkSpeedVector.z = 0;
        }

        walkSpeedVector = calc.fixInputForCameraAngle(walkSpeedVector);

        //determine the speed
        effectiveSpeed = 0;
        bool runButtonPressed = Input.GetKey(KeyCode.LeftShift) || InGameManager.GetInstance().gameControler.canRun;
        // Full stick deflection (magnitude above 0.85) runs while the run key is held or canRun is
        // on, and walks otherwise. Between 0.1 and 0.85 walks, and below 0.1 stands still.
        if (walkSpeedVector.magnitude > 0.85f)
        {
            effectiveSpeed = walkSpeed;
            if (runButtonPressed)
            {
                effectiveSpeed = RunSpeed;
            }
        }
        else if (walkSpeedVector.magnitude > 0.1f)
        {
            effectiveSpeed = walkSpeed;
        }

        // Crouching replaces any non-zero speed with sneakSpeed, even when run input is given.
        if (effectiveSpeed > 0)
        {
            if (isCrouched)
            {
                effectiveSpeed = sneakSpeed;
            }
        }
        
        // On the ground the horizontal velocity is rebuilt from input every frame. In the air it
        // keeps the last grounded value while gravity (-20 per second squared by default) builds
        // up in y.
        if (grounded)
        {
            //if grounded build a move towards that way using velocity and the time
            mouveDirection = walkSpeedVector.normalized * effectiveSpeed;
            
            lastTimeGrounded = Time.fixedTimeAsDouble;
            jumpingCount = 0;
            if (mouveDirection.y < 0) // if we store y and its negative, we dont need it wihen grounded, if its positive ( we did jump) then we need to preserver it
            {
                mouveDirection.y = 0;
            }
        }
        else
        {
            mouveDirection.y += gravity * Time.deltaTime;
        }

        // A jump counts as over only once the player is grounded with no vertical speed left.
        if (currentlyJumping && grounded && mouveDirection.y == 0)
        {
            currentlyJumping = false;
        }

        // After 0.2 s off the ground, horizontal motion is dropped so the player falls straight
        // down.
        double timeSinceGrounded = Time.fixedTimeAsDouble - lastTimeGrounded;
        if (timeSinceGrounded > 0.2f)
        {
            mouveDirection.x = 0;
            mouveDirection.z = 0;
        }
        

        // Falling speed is held between -7 and -20. From -7, gravity of -20 takes about 0.65 s to
        // pass -20, and then the speed drops back to -7.
        if (mouveDirection.y < -20)
        {
            mouveDirection.y = -7f;
        }
        
        ct.Move(mouveDirection * Time.deltaTime);

        // The player turns to face the velocity only when there is horizontal motion, so standing
        // still keeps the last facing.
        float playerAnglY = Mathf.Atan2(mouveDirection.x, mouveDirection.z) * Mathf.Rad2Deg;

        if (Mathf.Abs(mouveDirection.x) > 0 || Mathf.Abs(mouveDirection.z) > 0)
        {
            transform.rotation = Quaternion.Euler(0, playerAnglY, 0);
        }

        Vector3 movMinusY = mouveDirection;
        movMinusY.y = 0;

        if (takeInput)
        {
            // The threshold is walkSpeed plus 0.3, which is 1.5 by default. Walking (1.2) and
            // sneaking (0.8) stay quiet, while running (3.6) plays the loop and attracts guards
            // within callGuardRunRange every frame.
            if (movMinusY.magnitude > walkSpeed + 0.3f)
            {
                if (runningAudio.isPlaying == false)
                {
                    runningAudio.Play();
                }

                pl.attractGuard(callGuardRunRange);
            }
            else
            {
                if (runningAudio.isPlaying)
                {
                    runningAudio.Pause();
                }
            }
        }

        // A carried body is moved to pickupBodyLocation after every move, so it follows the
        // player's position and turn.
        if (state == PlayerState.Carry && currentlyPickupBody != null)
        {
            currentlyPickupBody.PositionSettingTransform(pickupBodyLocation.position);
            currentlyPickupBody.RotationSettingTransform(pickupBodyLocation.eulerAngles);
        }
    }

    private bool checkForHangPlatform()
    {
        return false;
    }


    private void checkForAttack()
    {
    }

    void OnTriggerStay(Collider other)
    {
    }

    private void triggerDie()
    {
        // Stops Update after button polling until gameRetry clears the flag.
        die = true;
        dieTime = Time.fixedTime;
    }

    private bool IsGrounded()
    {
        RaycastHit groundHit;

        // Grounded when a short ray of groundDistance straight down from groundPosition hits
        // anything.
        var result = Physics.Raycast(groundPosition.position, Vector3.down, out groundHit, groundDistance);
        Debug.DrawRay(groundPosition.position, Vector3.down * groundDistance, Color.black,0.1f);

        return result;
    }

    private bool IsGroundedV2()
    {
        Vector3 currPos =transform.position;
        // Probes by actually moving the capsule down by deltaTime units and checking for a
        // collision below. transform.position is then put back so the probe does not shift the
        // player.
        CollisionFlags collisionFlags = ct.Move(Vector3.down * Time.deltaTime);
        
        bool isGrounded = false;
        
        if((collisionFlags & CollisionFlags.Below) != 0)
        {
            isGrounded = true;
        }
        
        transform.position = currPos;

        return isGrounded;
    }

    


    void OnTriggerEnter(Collider other)
    {
        if (pl.isDead)
        {
            return;
        }
        
        //others
        PlatformMoveCtr otherPlatformMoveCtr = other.gameObject.GetComponent<PlatformMoveCtr>();

        // Only the most recently entered platform and laser closer are kept. A later enter
        // replaces the earlier one.
        if (otherPlatformMoveCtr != null)
        {
            platformMoveCtr = otherPlatformMoveCtr;
        }

        LaserCloser otherLaserCloser = other.gameObject.GetComponent<LaserCloser>();
        if (otherLaserCloser != null)
        {
            UnityEngine.Debug.Log("found script" + other.gameObject.name);
            laserCloser = otherLaserCloser;
        }

        grenad gren = other.gameObject.GetComponent<grenad>();
        // Grenades are added to the player's list while their trigger is overlapped and removed on
        // exit.
        if (gren != null)
        {
            
            pl.ListGrenades.Add(gren);
            Debug.Log("we now have smoke"+ pl.ListGrenades.Count.ToString());
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (pl.isDead)
        {
            return;
        }
        
        PlatformMoveCtr otherPlatformMoveCtr = other.gameObject.GetComponent<PlatformMoveCtr>();
        // Leaving any platform trigger clears the reference, even if it is not the stored one.
        if (otherPlatformMoveCtr != null)
        {
            platformMoveCtr = null;
        }

        LaserCloser otherLaserCloser = other.gameObject.GetComponent<LaserCloser>();
        if (otherLaserCloser != null)
        {
            UnityEngine.Debug.Log("found script" + other.gameObject.name);
            laserCloser = null;
        }
        
        grenad gren = other.gameObject.GetComponent<grenad>();
        if (gren != null)
        {
            
            pl.ListGrenades.Remove(gren);
            Debug.Log("we now have smoke"+ pl.ListGrenades.Count.ToString());
        }
    }

    private bool do_moveObjects()
    {
        return true;
    }


    public void startClimb()
    {
        // Starts the climb timer used by Update and sets the target one unit up and a quarter unit
        // forward.
        isClimbing = true;
        lastTimeClimb = Time.fixedTime;
        endClimbPos = transform.position + new Vector3(0, 1, 0) ;
        endClimbPos += transform.forward / 4; 
        UnityEngine.Debug.Log("startClimb");
    }

    private void doClimbTransition()
    {
        float finalTime = animationTimeClimb;
        // finalTime cancels out, so perc is just the seconds since the climb began. Each frame
        // moves that fraction of the remaining gap; at 0.35 s it moves 35% of it.
        float perc =  (Time.fixedTime - lastTimeClimb) * finalTime / finalTime ;
        transform.position = Vector3.Lerp(transform.position, endClimbPos, perc);
        // Snaps to the target within 0.01 so the lerp does not keep creeping toward it.
        if (Vector3.Distance(transform.position, endClimbPos) < 0.01f)
        {
            transform.position = endClimbPos;
        }
    }
    
    private void matchDeathToGround()
    {
        // The controller is disabled so it does not act on the body while it sinks. Update turns
        // it back on once the player is alive again.
        ct.enabled = false;
        // The body sinks at one unit per second until it is downAfterDeath (1.15) below the last
        // live height.
        if (bodyToRotate != null && bodyToRotate.transform.position.y > initialHeight - downAfterDeath)
        {
            bodyToRotate.transform.Translate(Vector3.down * Time.deltaTime);
        }
        
    }

    public void gameRetry()
    {
        // Returns input, timers, state and references to a fresh state so the next Update begins
        // like a new game.
        walkSpeedVector = new Vector3(0,0,0);
        mouveDirection = new Vector3(0,0,0);
        XButtonReleased = true;
        YButtonReleased = true;
        BButtonReleased = true;
        BButtonPressed = false;
        AButtonReleased = true;
        die = false;
        lastTimeAttack = 0;
        lastTimeGrounded = -10;
        
        lastTimeJump = Time.fixedTime;
        lastTimeAttack = Time.fixedTime;
        trigger = false;
        XButtonClicked =false;
        YButtonClicked = false;
        AButtonClicked=false;
        BButtonClicked=false;
        BButtonLongClick=false;
        BButtonShortClick = false;
        btnStopClicked = false;
        btnLeftClicked = false;
        btnRightClicked =false;
        grenadThrown =false;
        effectiveSpeed = 0;
        Crouche = false;
        StandUp = false;
        isCrouched = false;
        isClimbing = false;
        lastTimeClimb =0;
        selectedPlayer = false;
        agressive = false;
        gunPointGuard =null;
        StopButtonClicked = false;
        StopButtonReleased = true;
        TurnLeftButtonClicked = false;
        TurnLeftButtonReleased= true;
        TurnRightButtonClicked= false;
        TurnRightButtonReleased = true;
        platformMoveCtr = null;
        laserCloser = null;
        btnCloseLaser = false;
        state = PlayerState.Normal;
        currentlyPickupBody = null;
        startClimbPos = Vector3.zero;
        endClimbPos = Vector3.zero;

        // Moves the rotating body to the world origin.
        if (bodyToRotate)
        {
            bodyToRotate.transform.position = Vector3.zero;
        }
        
        // Teleports to the player's start position, so the controller cannot be blocked on the
        // way.
        PositionSetting(pl.startPosition);
        retried = false;
        pickupUp = false;
        droped = false;
    }

    public void PositionSetting( Vector3 newPos)
    {
        // The controller is disabled around the direct position change so it cannot act on the
        // capsule while the body jumps to newPos.
        ct.enabled = false;
        transform.position = newPos;
        ct.enabled = true;
        Vector3 delta = newPos - transform.position;
        ct.Move(delta);
        ct.Move(new Vector3(0, 0, 0));
    }

    public void vanishBody()
    {
        // Ends carrying at once and resets the carried guard before making it vanish.
        // currentlyPickupBody must be set.
        state = PlayerState.Normal;
        pickupUp = false;
        droped = true;
        currentlyPickupBody.resetPickupDropCarry();
        
        currentlyPickupBody.vanishBody();
    }
    
    public void pickUpDropBody()
    {
        // A new pickup or drop is ignored until the previous one's pickupDropAnimationTime has
        // passed.
        if (pickupUp || droped)
        {
            if (Time.fixedTime - pickupDropBodyStartTime < pickupDropAnimationTime)
            {
                return;
            }
        }

        // Calling while carrying starts the drop. Otherwise it starts lifting the guard from
        // pl.GuardBodyPickup, which must be set, and records where the body began.
        if (pickupUp)
        {
            pickupUp = false;
            droped = true;
            state = PlayerState.DropingBody;
            
            currentlyPickupBody.dropedStarted();
        }
        
        else
        {
            currentLerpTimePickupBody = 0;
            //start the liftup driop down animation
            pickupBodyStartPosition = pl.GuardBodyPickup.transform.position;
            pickupUp = true;
            droped = false;
            state = PlayerState.PickingUpBody;
            
            currentlyPickupBody = pl.GuardBodyPickup.guard;
            currentlyPickupBody.pickupStarted();
            
        }
        
        // Both pickup and drop time their animation from this moment, through
        // isFireGracePeriodDone and Update's lerp.
        pickupDropBodyStartTime = Time.fixedTime;

        // When lifting, the player turns to face the body so the lift animation lines up.
        if (currentlyPickupBody && state == PlayerState.PickingUpBody)
        {
            this.transform.LookAt(pl.GuardBodyPickup.transform.position);
        }
    }
}
