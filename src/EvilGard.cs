/*
 * Runs one enemy guard as a per-frame state machine. In normal play Update applies gravity, runs
 * the sight check, drains queued commands, refreshes the speech bubble and voice audio, then calls
 * the handler for the current GuardState and finally picks animator flags. A sighting counts only
 * after the 10-frame filter and moves the guard into Combat. Losing sight sends it along
 * asynchronously computed paths, first toward the player's last position and then back to where it
 * last patrolled. Gun-point orders and calls from nearby guards become CommandedTask entries in a
 * queue that doCommandedTasks pops one at a time, respecting each task's delay. Hits put the guard
 * into a timed Sleep or into Dead, and gameRetry restores the start state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pathfinding;
using UnityEngine;
using Random = System.Random;

/// <summary>
/// The pathCalculating and pathCalculated flags, together with the shared subPathsToPlayer list,
/// coordinate the pathfinding callback with the movement handlers that consume its waypoints.
/// </summary>
public class EvilGard: MonoBehaviour
{
    /// <summary>
    /// When true, Start copies the colour variant's materials onto the original mesh, and a dead
    /// body is tilted through DeathBodyToRotate while it sinks.
    /// </summary>
    public bool defaultSoldiers = true;
    /// <summary>
    /// Picks the colour child by name in AddSoldierColorMaterialV2. A White guard may switch off
    /// any laser gate; any other colour only switches off a gate whose laserColor matches.
    /// </summary>
    public LaserSoldiersColor soldiersColor = LaserSoldiersColor.White;
    /// <summary>
    /// When not empty, Start builds the patrol route from the spawn position followed by the map's
    /// points for this id. Otherwise paths stays null and doPatrol returns without moving.
    /// </summary>
    public string mapPathId = "";
    
    /// <summary>
    /// Guards used only as main-menu display skip registration with the game manager.
    /// </summary>
    void Awake()
    {
        if (!displayMainMenu)
        {
            InGameManager.GetInstance().addGard(this);
        }
    }

    void Start()
    {
        // Spawn position and angles are kept so gameRetry can put the guard back where it started.
        startPosition = transform.position;
        startAngles = transform.eulerAngles;
        subPathsToPlayer = new List<Vector3>();
        guardState = GuardState.Patrol;
        ct = GetComponent<CharacterController>();
        incDec = 1;
        // The seed is the current millisecond, 0 to 999; only the value 0 can meet the check
        // below, and it is replaced by 20001.
        var seed = System.DateTime.Now.Millisecond;

        if (seed <= 0)
        {
            seed = 20001;
        } 

        
        // The generator is used only by GunPointOrder, to choose whether the guard agrees to open
        // a laser gate.
        m_random = new Random(seed);
        if(defaultSoldiers)
            AddSoldierColorMaterialV2();
        animator = GetComponent<Animator>();
        animator.enabled = true;
        // Until the guard has patrolled, PathingBackToPatrol leads back to its spawn point.
        lastPatrolPosition = transform.position;
        
        Debug.Log("guard init finish");
        if (!string.IsNullOrEmpty(mapPathId))
        {
            // paths[0] is the spawn position, so the route is never empty. doPatrol needs at least
            // two points, so a map id that yields no points leaves the guard standing still.
            paths = new List<Vector3>();
            canPatrol = true;
            paths.Add(transform.position);
            paths.AddRange(InGameManager.GetInstance().getGuardPathsFromMap(mapPathId));
            Debug.Log("adding path for guard " + mapPathId + " " + paths.Count);
        }
    }

    /// <summary>
    /// A FIFO queue of pending orders. doCommandedTasks takes the front entry whenever no task is
    /// current. The queue is cleared when the guard sees a player, on command timeout, and on
    /// retry.
    /// </summary>
    private List<CommandedTask> commandedTaskList = new List<CommandedTask>();

    /// <summary>
    /// Seconds the guard pauses at each patrol point, measured against Time.fixedTimeAsDouble.
    /// </summary>
    public float waitTime = 2f;
    /// <summary>
    /// Maximum eye-to-head distance, and the length of every sight raycast.
    /// </summary>
    public float seeDistance = 8;
    /// <summary>
    /// Full view cone in degrees. checkForEnemy narrows the half-angle by one degree per unit of
    /// distance. With 75, a player 2 units away is visible up to 35.5 degrees off forward, and at 8
    /// units only up to 29.5.
    /// </summary>
    public float seeAngle = 75;
    /// <summary>
    /// Arrival threshold for patrol points and path waypoints. It also decides whether the guard
    /// has moved away from the last known player position.
    /// </summary>
    public float minDistanceToReachDestination = .3f;
    /// <summary>
    /// walkSpeed drives patrol and gun-point walking, and RunSpeed drives path following. A speed
    /// of walkSpeed + 0.2 or more selects the running animation when alerted.
    /// </summary>
    public float walkSpeed = 2.2f;
    public float RunSpeed = 2.7f;
    /// <summary>
    /// Added to the downward speed once per airborne frame. The fall speed is capped at 20 in
    /// doGravity.
    /// </summary>
    public float gravity = 9f;
    public float debugFloat = 0f;
    /// <summary>
    /// Vertical velocity accumulator for doGravity. It is reset to zero whenever the ground probe
    /// succeeds.
    /// </summary>
    public Vector3 mouveDirection = Vector3.zero;
    /// <summary>
    /// Waypoints currently being followed. Chasing, sound investigation and returning to patrol all
    /// share this list; reached points are removed from the front, and processPathDone replaces the
    /// whole list.
    /// </summary>
    public List<Vector3> subPathsToPlayer = new List<Vector3>();
    /// <summary>
    /// When false, followSubPositions does nothing, so every path-following state leaves the guard
    /// in place.
    /// </summary>
    public bool canChasse = true;

    /// <summary>
    /// Applied at the top of the next Update whenever setNextpostion is set.
    /// </summary>
    private Vector3 nextPosition = Vector3.zero;
    public float currentHeight;

    /// <summary>
    /// A menu copy only animates and shows its weapon state; it never runs AI.
    /// </summary>
    public bool displayMainMenu = false;
    
    /// <summary>
    /// Sleep length in seconds for appleHit and BoxHit, copied through effectiveHitTimer into
    /// sleepTime.
    /// </summary>
    public float appHitTimer = 10f;
    
    /// <summary>
    /// Minimum number of seconds between two shots in doCombat.
    /// </summary>
    public float gracePeriod = 1.5f;

    /// <summary>
    /// An empty value hides the bubble. Update fills in "hmm" for an alerted guard only when
    /// nothing else has set text this frame.
    /// </summary>
    public string bubbleCurrentText = "";

    /// <summary>
    /// Seconds after the last gun-point command before the guard gives up being held, returns to
    /// Patrol and goes to check the spot where the command began.
    /// </summary>
    public float commandedTaskTimeOut = 5;

    /// <summary>
    /// Depth the body sinks below its last living height after a rifle death.
    /// </summary>
    public float downAfterDeath = 1f;

    /// <summary>
    /// While this is non-null, Update skips the normal state handlers entirely.
    /// </summary>
    public CommandedTask currentCommandedTask;

    

    public bool jorbs = false;

    public bool printDebug = false;

    /// <summary>
    /// Time of death for rifle and knife kills, and -1 before that. Knife deaths wait 1.5 s after
    /// it before the body sinks.
    /// </summary>
    public float deadTime = -1f;

    /// <summary>
    /// Type of the task most recently taken from the queue. GunPointOrder uses it to choose the
    /// next response, and doCommandedTasks uses it to decide whether the command timeout applies.
    /// </summary>
    public GuardCommandTaskType LastGuardCommandTaskType = GuardCommandTaskType.Nothing; 

    /// <summary>
    /// Drives the handler switch in Update; Sleep and Dead are handled before that switch is
    /// reached.
    /// </summary>
    public GuardState guardState = GuardState.Patrol;

    private GuardState oldState;

    public float distanceToDestination = 0f;

    public float debugDistance = 0f;

    public float debugAngle = 0f;

    public float debugCompute = 0f;

    /// <summary>
    /// Index into paths of the patrol point the guard is heading to.
    /// </summary>
    public int currentIndex = 0;

    public string debugPlayerTag = "";

    public Transform pathingGroup;

    /// <summary>
    /// Origin of every sight distance test and raycast.
    /// </summary>
    public Transform eyePosition;

    public Transform backPosition;

    public Transform wakeUpPostion;

    public Transform playerAimAtThis;

    List<Vector3> paths;

    public bool canPatrol = false;

    /// <summary>
    /// Step direction along the route, +1 or -1. Start and gameRetry set it to 1.
    /// </summary>
    public int incDec = 0;

    /// <summary>
    /// True wraps from the last point back to index 0. False makes the guard walk the route back
    /// and forth.
    /// </summary>
    public bool loopPatrol = false;

    public float groundDistance = 0.3f;

    public CharacterController ct;

    public Animator animator;

    public string lastAnimation = "idle";

    private float reactionTime = 1.0f;

    /// <summary>
    /// Double-precision start of the current patrol pause.
    /// </summary>
    private double waitTimeStart;

    private bool patrolWaiting = false;

    private bool captured = false;

    /// <summary>
    /// Name of a voice clip requested by a command task. doAudio plays the clip once and clears the
    /// name.
    /// </summary>
    private string audioPlay = "";

    /// <summary>
    /// Base delay for queued speech tasks; many tasks use it whole or halved.
    /// </summary>
    public float commandTaskSoundDelay = 0.5f;

    public bool gettingPathToPlayer = false;

    public bool grounded = true;

    private Random m_random;

    /// <summary>
    /// Gate whose trigger the guard is currently standing in. It is set and cleared by
    /// OnTriggerEnter and OnTriggerExit.
    /// </summary>
    public LaserGateOpener laserGateOpener;

    /// <summary>
    /// Player being fought. It is set by a sighting and cleared after a shot, or once the player
    /// has been unseen for 3 s.
    /// </summary>
    public Player chassingPlayer;

    /// <summary>
    /// Set by a sighting, a shot without a weapon, or a HearPlayer task. In this class only
    /// gameRetry clears it.
    /// </summary>
    public bool isAlerted = false;

    /// <summary>
    /// Minimum seconds between chase path requests while the player is out of sight.
    /// </summary>
    private float recalculateDelayTime = 1.5f;

    #region move_rotate_base_on_layout_editor

    public Vector3 startPosition;
    public Vector3 startAngles;

    /// <summary>
    /// Exactly one of these two weapon models is shown, chosen by isAlerted in doWeopenDisplay.
    /// </summary>
    public Transform AimWeapon;
    public Transform RestWeapon;

    /// <summary>
    /// Where the guard stood when the last gun-point order arrived. After the command timeout the
    /// guard is called back to investigate this spot.
    /// </summary>
    public Vector3 commandedTaskStartPosition = Vector3.zero;

    #endregion
    private bool canSayStop = false;
    public Transform originalGeoRoot;
    public Transform colorSoldier;
    public Transform currentObject;
    private bool setNextpostion = false;

    public Transform rootBone;

    public Transform originalGeometrySkinnedMesh;
    /// <summary>
    /// Turns the colour enum into a name and takes the first child of colorSoldier whose name
    /// contains it. For each active mesh under that child's first child, it finds the same-named
    /// child of originalGeoRoot and gives it the variant's materials.
    /// </summary>
    void AddSoldierColorMaterialV2()
    {
        var color = "";
        switch (soldiersColor)
        { 
            case LaserSoldiersColor.White:
                color = "White";
                break;
            case LaserSoldiersColor.Orange:
                color = "Orange";
                break;
            case LaserSoldiersColor.Green:
                color = "Green";
                break;
            case LaserSoldiersColor.Yellow:
                color = "Yellow";
                break;
            case LaserSoldiersColor.Blue:
                color = "Blue";
                break;
            case LaserSoldiersColor.Pink:
                color = "Pink";
                break;
        }
        
        
        for (int i = 0; i < colorSoldier.childCount; i++)
        {
            var child = colorSoldier.GetChild(i);
            
            if (child.name.Contains(color))
            {
                currentObject = child;
                var geo = child.transform.GetChild(0);
                for (int g = 0; g < geo.childCount; g++)
                {
                    var childG = geo.GetChild(g);
                    if (childG.gameObject.active)
                    {
                        for (int z = 0; z < originalGeoRoot.childCount; z++)
                        {
                            var childS = originalGeoRoot.GetChild(z);
                            if (child.gameObject.active && childS.name == childG.name)
                            {
                                SkinnedMeshRenderer rendererOrig =  childS.GetComponent<SkinnedMeshRenderer>();
                                SkinnedMeshRenderer renderer =  childG.GetComponent<SkinnedMeshRenderer>();
                                
                                // The inner break stops at the first name match, so each variant
                                // mesh recolours at most one original mesh.
                                rendererOrig.materials = renderer.materials;
                                break;
                            }
                        }
                    }
                }
                
                // Only the first matching colour child is used.
                return;
            }
        }
    }
   
    /// <summary>
    /// Enables the controller first, because Sleep and death turn it off. It then moves by the
    /// offset rather than setting the position, so collisions can stop the guard short of newPos.
    /// </summary>
    public void PositionSetting(Vector3 newPos)
    {
        ct.enabled = true;

        Vector3 toMoveBy = newPos - transform.position;
        ct.Move(toMoveBy);
        ct.Move(Vector3.zero);
    }
    
    /// <summary>
    /// Sets the transform directly, bypassing the controller and its collisions.
    /// </summary>
    public void PositionSettingTransform(Vector3 newPos)
    {
        transform.position = newPos;
    }
    
    public void RotationSettingTransform(Vector3 newPos)
    {
        transform.eulerAngles = newPos;
    }

    /// <summary>
    /// Builds the colour version as a clone instead of copying materials. It copies the colour
    /// child from the game controller's ColorSoldierRoot under this guard, deletes inactive meshes,
    /// rebinds active skinned meshes to rootBone through SkinnedMeshBoneFixer, and destroys the
    /// original geometry.
    /// </summary>
    void AddSoldierColorMaterial()
    {
        var root = InGameManager.GetInstance().gameControler.ColorSoldierRoot;
        var color = "";
        switch (soldiersColor)
        { 
            case LaserSoldiersColor.White:
                color = "White";
                break;
            case LaserSoldiersColor.Orange:
                color = "Orange";
                break;
            case LaserSoldiersColor.Green:
                color = "Green";
                break;
            case LaserSoldiersColor.Yellow:
                color = "Yellow";
                break;
            case LaserSoldiersColor.Blue:
                color = "Blue";
                break;
            case LaserSoldiersColor.Pink:
                color = "Pink";
                break;
        }
        
        
        for (int i = 0; i < root.childCount; i++)
        {
            var child = root.GetChild(i);
            if (child.name.Contains(color))
            {
                var copyChild = Instantiate(child.gameObject);
                copyChild.SetActive(true);
                copyChild.transform.SetParent(transform);
                copyChild.transform.localPosition = Vector3.zero;
                copyChild.transform.localEulerAngles = Vector3.zero;
                var geo = copyChild.transform.GetChild(0);
                // Inactive meshes are collected first and destroyed after the child loop, so
                // nothing is deleted while the loop is still reading children.
                List<GameObject> removeThis = new List<GameObject>();
                for (int g = 0; g < geo.childCount; g++)
                {
                    var childG = geo.GetChild(g);
                    if (!childG.gameObject.active)
                    {
                        removeThis.Add(childG.gameObject);
                    }
                    else
                    {
                        SkinnedMeshRenderer renderer =  childG.GetComponent<SkinnedMeshRenderer>();
                        Debug.Log("doing " + childG.name);
                        if (renderer != null)
                        {
                            currentObject = childG;
                            renderer.rootBone = rootBone;
                            SkinnedMeshBoneFixer.RemeshSkin(ref renderer);
                        }
                    }
                }

                while (removeThis.Count > 0)
                {
                    var removing = removeThis[0];
                    removeThis.RemoveAt(0);
                    Destroy(removing);
                }
                
                // The original mesh is removed only after a matching colour clone has been found
                // and set up.
                Destroy(originalGeometrySkinnedMesh.gameObject);
                return;
            }
        }
    }
    
    /// <summary>
    /// Puts the guard to sleep for appHitTimer seconds and remembers where it stood, so it can be
    /// restored on waking. lastHitWeapon is not changed, so the sleep animation and sounds follow
    /// whatever weapon last hit.
    /// </summary>
    public void appleHit()
    {
        isAppleHit = true;
        appleHitTime = Time.fixedTime;
        oldState = guardState;
        guardState = GuardState.Sleep;
        effectiveHitTimer = appHitTimer;
        sleepStartTime = Time.fixedTime;
        sleepTime = effectiveHitTimer;
        positionBeforeFall = transform.position;
    }
    /// <summary>
    /// Enters exactly the same timed sleep as appleHit.
    /// </summary>
    public void BoxHit(bool die)
    {
        isAppleHit = true;
        appleHitTime = Time.fixedTime;
        oldState = guardState;
        guardState = GuardState.Sleep;
        effectiveHitTimer = appHitTimer;
        sleepStartTime = Time.fixedTime;
        sleepTime = effectiveHitTimer;
        positionBeforeFall = transform.position;
    }

    private Chatbubble3D chatbubble3DComponant;
    public GameObject bubbleModel;
    public GameObject chatbubble3D;
    public Transform bubbleLocation;
    
    /// <summary>
    /// Creates the bubble on first use, parented under the game's bubble container with a reset
    /// local transform, and initialises it. Every later call shows or hides it by text and moves it
    /// to bubbleLocation. The exclamation mark follows the argument; normal play passes nothing,
    /// which gives true, while Sleep and Dead pass isAlerted.
    /// </summary>
    private void doBubble(bool haveExclmationMark = true)
    {
        if (chatbubble3D == null)
        {
            chatbubble3D = GameObject.Instantiate(bubbleModel);
            chatbubble3DComponant = chatbubble3D.GetComponent<Chatbubble3D>();
            chatbubble3D.SetActive(true);
            var container = InGameManager.GetInstance().getBubbleContainer();
            chatbubble3D.transform.parent = container;
            chatbubble3D.transform.localEulerAngles = Vector3.zero;
            chatbubble3D.transform.localPosition = Vector3.zero;
            chatbubble3D.transform.localScale = Vector3.one;
            chatbubble3DComponant.init();
        }

        if (string.IsNullOrEmpty(bubbleCurrentText))
        {
            chatbubble3D.SetActive(false);
        }
        else
        {
            chatbubble3D.SetActive(true);
            chatbubble3DComponant.setText(bubbleCurrentText);
            chatbubble3D.transform.position = bubbleLocation.position;
        }

        chatbubble3DComponant.enableMark(haveExclmationMark);
    }
    
    private bool isAppleHit = false;
    private float appleHitTime;
    public float effectiveHitTimer;
    /// <summary>
    /// justSaw and sawTime time the one second a guard must see the player before it fires;
    /// lastTimefire times the gap between shots.
    /// </summary>
    public bool justSaw = false;
    public bool canFire = false;
    public float sawTime;
    public float lastTimefire;
    /// <summary>
    /// Set when a Stop order is queued, so that a walk still in progress ends on the next
    /// GunPointOrderWalk call.
    /// </summary>
    private bool newStopOrder = false;
    private float sleepStartTime;
    private float sleepTime;
    private Player.WeaponType lastHitWeapon;
    /// <summary>
    /// Restored, raised by 0.1, when the guard wakes from Sleep.
    /// </summary>
    private Vector3 positionBeforeFall;
    public Transform DeathBodyToRotate;
    /// <summary>
    /// Restored onto DeathBodyToRotate when the guard wakes, undoing the tilted lying pose.
    /// </summary>
    public Vector3 DeathBodySavedRotation;

    void Update()
    {
        // goToStart is set by gameRetry. The next frame repeats the move to the start position and
        // skips everything else, so no AI runs on that frame.
        if (goToStart)
        {
            goToStart = false;
            PositionSetting(startPosition);
            return;
        }
        
        // A pending teleport is applied before any other logic reads the position.
        if (setNextpostion)
        {
            setNextpostion = false;
            transform.position = nextPosition;
        }
        
        if (displayMainMenu)
        {
            doAnimation();
            doWeopenDisplay();
            return;
        }

        // A dead guard only animates and hides its bubble. The body sinks only while it is neither
        // being picked up nor carried, so the carrying code controls its position.
        if (guardState == GuardState.Dead)
        {
            doAnimation();   
            if (carried || pickupUp)
            {
                bubbleCurrentText = "";
                doBubble(isAlerted);
                return;
            }
            matchDeathToGround();
            bubbleCurrentText = "";
            doBubble(isAlerted);
            return;
        }
        
        // Until the game starts, living guards are frozen; dead ones were already handled above.
        if (InGameManager.GetInstance().gameStarted() == false)
        {
            return;
        }
        
        // A sleep-gun hit leaves the controller on, with the guard standing idle. Any other hit
        // turns the controller off while the guard lies down.
        if (guardState == GuardState.Sleep)
        {
            if (lastHitWeapon == Player.WeaponType.SleepGun)
            {
                ct.enabled = true;
                doAnimation();
            }
            else
            {
                ct.enabled = false;
                doAnimation();
            }

            // Remaining seconds are clamped at zero and truncated for display. For example, with
            // sleepTime 60 and 12.7 s elapsed, 47.3 remains and the bubble reads "ZzZz 47".
            var timeToSleep = sleepTime - (Time.fixedTime - sleepStartTime);
            if (timeToSleep < 0)
            {
                timeToSleep = 0;
            }
            var newSleepTime = (int)timeToSleep;
            bubbleCurrentText = "ZzZz " + newSleepTime;

            // After a hand takedown the bubble stays empty for 6 s. Coughing plays for the first 3
            // s, death breathing from 3 to 4 s, and both are stopped once more than 5 s have
            // passed.
            if (lastHitWeapon == Player.WeaponType.None)
            {
                if (Time.fixedTime - sleepStartTime < 6)
                {
                    bubbleCurrentText = "";
                }
                
                if (Time.fixedTime- sleepStartTime < 3)
                {
                    if (!Coughing.isPlaying)
                    {
                        Coughing.Play();
                    }
                }
                else if (Time.fixedTime - sleepStartTime < 4)
                {
                    if (Coughing.isPlaying)
                    {
                        Coughing.Stop();
                    }

                    if (!BreathDeath.isPlaying)
                    {
                        BreathDeath.Play();
                    }
                }
                else if(Time.fixedTime - sleepStartTime > 5)
                {
                    if (Coughing.isPlaying)
                    {
                        Coughing.Stop();
                    }
                    
                    if (BreathDeath.isPlaying)
                    {
                        BreathDeath.Stop();
                    }
                }
            }

            doBubble(isAlerted);
            // On waking the guard always returns to Patrol, whatever state it was in before. Its
            // position and body rotation are restored so it does not stay sunk or tilted.
            if (Time.fixedTime - sleepStartTime > sleepTime)
            {
                
                Debug.Log("WakeUP");
                ct.enabled = true;
                guardState = GuardState.Patrol;
                transform.position = positionBeforeFall + new Vector3(0f,.1f,0f);
                DeathBodyToRotate.transform.localEulerAngles = DeathBodySavedRotation;
                if (!animator.enabled)
                {
                    animator.enabled = true;
                }

                if (!ct.enabled)
                {
                    ct.enabled = true;
                }

                bubbleCurrentText = "";
            }

            return;
        }

        // Recorded on every living frame before gravity. Once dead, this last value is the
        // reference height that matchDeathToGround sinks the body below.
        initialHeight = transform.position.y;
        doGravity();


        // Sight and command processing run before the bubble update, so text set by a command this
        // frame is shown at once.
        doEnemies();

        if (String.IsNullOrEmpty(bubbleCurrentText))
        {
            if (isAlerted)
            {
                bubbleCurrentText = "hmm";
            }
            else
            {
                bubbleCurrentText = "";
            }
        }

        // The exclamation mark is always shown while the guard is active.
        doBubble();
        
        doAudio();
        
        // if i have commanded task for player, lets skip all normal AI process.
        if (currentCommandedTask == null)
        {
            // A guard found in Patrol with waypoints still left over finishes them without
            // requesting a new path before it resumes its route.
            switch (guardState)
            {
                case GuardState.HoldedGunPointWalk:
                    GunPointOrderWalk();
                    break;
                case GuardState.HoldedGunPointStop:
                    GunPointOrderStop();
                    break;
                case GuardState.Combat:
                case GuardState.GracePeriod:
                    doCombat();
                    break;
                case GuardState.PathingBackToPatrol:
                    followPathToLastPatrolPostion();
                    break;
                case GuardState.PathingToPlayer:
                    followSubPositions();
                    break;
                case GuardState.PathingToPlayerBlind:
                    followPlayerSoundPosition();
                    break;
                case GuardState.InspectLocation:
                    inspectLocation();
                    break;
                case GuardState.Patrol:
                    if (canSeePlayer)
                    {
                        guardState = GuardState.PathingToPlayer;
                        return;
                    }
                    else
                    {
                        if (subPathsToPlayer.Count > 0)
                        {
                            followSubPositions(false);
                        }
                        else
                        {
                            doPatrol();
                        }
                    }

                    break;
            }
        }

        doAnimation();
    }

    /// <summary>
    /// When no task is current and the last command was a gun-point one older than
    /// commandedTaskTimeOut, the queue is dropped, the guard returns to Patrol and is called to the
    /// spot where the command began. The next task is then popped. A task that has not run yet is
    /// started and its effect applied; a task that has run stays current until its start time plus
    /// m_taskDelay has passed. That wait blocks both the next task and the normal AI; for example,
    /// a Delay of 0.25 holds the guard for 0.25 s.
    /// </summary>
    private void doCommandedTasks()
    {
        if (currentCommandedTask == null)
        {
            if (Time.fixedTime - commandedTime > commandedTaskTimeOut)
            {
                if (LastGuardCommandTaskType == GuardCommandTaskType.TurnLeft
                    || LastGuardCommandTaskType == GuardCommandTaskType.TurnRight
                    || LastGuardCommandTaskType == GuardCommandTaskType.OpenDoor
                    || LastGuardCommandTaskType == GuardCommandTaskType.OpenDoorNo
                    || LastGuardCommandTaskType == GuardCommandTaskType.Walk
                    || LastGuardCommandTaskType == GuardCommandTaskType.Stop
                )
                {
                    commandedTaskList.Clear();
                    guardState = GuardState.Patrol;
                    LastGuardCommandTaskType = GuardCommandTaskType.Nothing;
                    playerCalled(commandedTaskStartPosition);
                }
            }
            if (commandedTaskList.Count > 0)
            {
                // LastGuardCommandTaskType follows every popped task, including delays, text and
                // sounds.
                currentCommandedTask = commandedTaskList.First();
                LastGuardCommandTaskType = currentCommandedTask.m_type;
                commandedTaskList.RemoveAt(0);
            }   
        }

        if (currentCommandedTask != null)
        {
            if (currentCommandedTask.IsExecuted())
            {
                if (currentCommandedTask.m_taskExecuteStarted + currentCommandedTask.m_taskDelay <= Time.fixedTime)
                {
                    currentCommandedTask = null;    
                }
            }
            else
            {
                // This start time is the one the delay check above adds m_taskDelay to.
                currentCommandedTask.SetTaskExecuteStarted();
                switch (currentCommandedTask.m_type)
                {
                    case GuardCommandTaskType.Die:
                        currentCommandedTask.SetExecuted();
                        guardState = GuardState.Dead;
                        break;
                    case GuardCommandTaskType.Delay:
                        currentCommandedTask.SetExecuted();
                        break;
                    case GuardCommandTaskType.OkiSound:
                        audioPlay = "OkiAudio";
                        currentCommandedTask.SetExecuted();
                        break;
                    case GuardCommandTaskType.NoSound:
                        audioPlay = "NoAudio";
                        currentCommandedTask.SetExecuted();
                        break;
                    case GuardCommandTaskType.IGoSound:
                        audioPlay = "IGoAudio";
                        currentCommandedTask.SetExecuted();
                        break;
                    case GuardCommandTaskType.HoldOnSound:
                        audioPlay = "HoldOn";
                        currentCommandedTask.SetExecuted();
                        break;
                    case GuardCommandTaskType.CountDown:
                        // CountDown and OpenDoorNo are never marked executed here, so such a task
                        // stays current.
                        break;
                    case GuardCommandTaskType.OpenDoorNo:
                        break;
                    case GuardCommandTaskType.Text:
                        bubbleCurrentText = currentCommandedTask.m_text;
                        currentCommandedTask.SetExecuted();
                        break;
                    case GuardCommandTaskType.TurnLeft:
                        bubbleCurrentText = currentCommandedTask.m_text;
                        currentCommandedTask.SetExecuted();
                        // Each turn order rotates the guard 45 degrees about the up axis and
                        // restarts the command timeout from now.
                        transform.Rotate(Vector3.up,-45);
                        commandedTime = Time.fixedTime;
                        break;
                    case GuardCommandTaskType.TurnRight:
                        bubbleCurrentText = currentCommandedTask.m_text;
                        currentCommandedTask.SetExecuted();
                        transform.Rotate(Vector3.up,45);
                        commandedTime = Time.fixedTime;
                        break;
                    case GuardCommandTaskType.Stop:
                        // The guard becomes held in place; once this task clears, the state switch
                        // keeps calling GunPointOrderStop.
                        GunPointOrderStop();
                        currentCommandedTask.SetExecuted();
                        LastGuardCommandTaskType = GuardCommandTaskType.Stop;
                        commandedTime = Time.fixedTime;
                        break;
                    case GuardCommandTaskType.Walk:
                        // Walk is not marked executed here, so this case runs every frame until
                        // GunPointOrderWalk finishes it.
                        GunPointOrderWalk();
                        LastGuardCommandTaskType = GuardCommandTaskType.Walk;
                        commandedTime = Time.fixedTime;
                        break;
                    case GuardCommandTaskType.OpenDoor:
                        currentCommandedTask.SetExecuted();
                        commandedTime = Time.fixedTime;
                        // The lasers switch off only if the guard is still inside a gate trigger
                        // when the task runs.
                        if (laserGateOpener != null)
                        {
                            laserGateOpener.SwitchOffLasers();
                        }
                        break;
                    // Starts a blind search for the called position. Clearing both path flags lets
                    // findSoundPath issue a fresh request.
                    case GuardCommandTaskType.HearPlayer:
                        lastTimeHeardPlayer = Time.fixedTime;
                        guardState = GuardState.PathingToPlayerBlind;
                        pathCalculated = false;
                        pathCalculating = false;
                        currentCommandedTask.SetExecuted();
                        LastGuardCommandTaskType = GuardCommandTaskType.Nothing;
                        isAlerted = true;
                        break;

                    default:
                        break;
                }
            }
        }
    }

    /// <summary>
    /// A zero move keeps the controller updated while the guard stays where it is.
    /// </summary>
    private void GunPointOrderStop()
    {
        ct.Move(Vector3.zero);
        guardState = GuardState.HoldedGunPointStop;
    }
    
    /// <summary>
    /// Walks forward for up to 2.75 s after the Walk task started, skipping any step that would go
    /// over an edge. It stops early when a Stop order was queued. It then marks the task done and
    /// queues a Stop, so every walk ends with the guard held in place. Called from the state switch
    /// with no task current, it only stands still.
    /// </summary>
    private void GunPointOrderWalk()
    {
        if (currentCommandedTask != null)
        {
            if (Time.fixedTime - currentCommandedTask.m_taskExecuteStarted <= 2.75 && newStopOrder == false)
            {
                Vector3 toMoveBy = transform.forward * walkSpeed * Time.deltaTime;
                if (!isAboutToFall())
                {
                    ct.Move(toMoveBy);
                }
            }
            else
            {
                newStopOrder = false;
                currentCommandedTask.SetExecuted();
                ct.Move(Vector3.zero);
                
                CommandedTask stopTask = new CommandedTask(GuardCommandTaskType.Stop);
                commandedTaskList.Add(stopTask);
            }
        }
        else
        {
            ct.Move(Vector3.zero);
        }
    }

    /// <summary>
    /// A shot without a weapon sleeps the guard for 26 s and alerts it. The sleep gun sleeps it for
    /// 60 s without alerting. Rifle and knife kill it, add one to the kill count and record the
    /// death time. Any other weapon is only remembered in lastHitWeapon.
    /// </summary>
    public void takeAshot(Player.WeaponType weapon)
    {
        lastHitWeapon = weapon;
        switch (weapon)
        {
            case Player.WeaponType.None:
                guardState = GuardState.Sleep;
                isAlerted = true;
                sleepStartTime = Time.fixedTime;
                sleepTime = 26;
                positionBeforeFall = transform.position;
                break;
            
            case Player.WeaponType.SleepGun:
                guardState = GuardState.Sleep;
                sleepStartTime = Time.fixedTime;
                sleepTime = 60;
                positionBeforeFall = transform.position;
                break;
            
            case Player.WeaponType.Rifle:
                InGameManager.GetInstance().gameControler.guardsKilled++;
                guardState = GuardState.Dead;
                deathInitPosition = transform.position;
                deadTime = Time.fixedTime;
                break;
            
            case Player.WeaponType.Knife:
                InGameManager.GetInstance().gameControler.guardsKilled++;
                deadTime = Time.fixedTime;
                guardState = GuardState.Dead;
                deathInitPosition = transform.position;
                break;
            
            
            default:
                break;
        }
    }


    public GameObject bodyToVanish;

    /// <summary>
    /// The target height is flattened to the guard's own, so it turns only around the vertical
    /// axis.
    /// </summary>
    void lookAtPlayer()
    {
        if (chassingPlayer == null)
        {
            return;
        }

        var target = chassingPlayer.transform.position;
        
        target.y = this.transform.position.y;
        
        transform.LookAt(target);
    }
    /// <summary>
    /// Needs a visible chased player. The first visible frame only records sawTime. A shot is fired
    /// once the player has been seen for at least 1 s and at least gracePeriod has passed since the
    /// last shot. For example, with sawTime 10.0, lastTimefire 9.0 and gracePeriod 1.5, at time
    /// 11.0 both tests pass and the guard fires.
    /// </summary>
    private void doCombat()
    {
        if (chassingPlayer == null)
        {
            return;
        }

        if (!canSeePlayer)
        {
            return;
        }
        if (!justSaw)
        {
            justSaw = true;
            sawTime = Time.fixedTime;
            return;
        }
        else
        {
            currentTime = Time.fixedTime;
            sawLongEnough = (Time.fixedTime - sawTime) >= 1;
            
            firedLongEnought = (Time.fixedTime - lastTimefire) >= gracePeriod;
            diff = Time.fixedTime - lastTimefire;
            if (sawLongEnough && firedLongEnought)
            {
                canFire = true;
                restartFireAnimation = true;

                lastTimefire = Time.fixedTime;

                if (this.chassingPlayer != null)
                {
                    // One bullet per engagement: after firing, the guard drops its target and
                    // starts a fresh path back to patrol.
                    this.chassingPlayer.recieveBullet();
                    canSeePlayer = false;
                    guardState = GuardState.PathingBackToPatrol;
                    this.chassingPlayer = null;
                    pathCalculated = false;
                    pathCalculating = false;
                    
                }

                doBulletVFX();
                
            }
            else
            {
                // While only the shot gap is unmet, the state becomes GracePeriod, which Update
                // still sends back to doCombat.
                if (!firedLongEnought)
                {
                    guardState = GuardState.GracePeriod;
                }
            }
        }
    }

    /// <summary>
    /// Public copies of the last combat timing checks, kept visible for inspection.
    /// </summary>
    public bool sawLongEnough = false;
    public bool firedLongEnought = false;
    public float diff = 0;
    public float currentTime = 0;

    /// <summary>
    /// True while less than gracePeriod has passed since the last shot.
    /// </summary>
    private bool isFiring()
    {
        if (Time.fixedTime - lastTimefire >= gracePeriod)
        {
            return false;
        }

        return true;
    }

    public bool restartFireAnimation = false;
    
    private float initialHeight = 0;
    
    /// <summary>
    /// Turns off the controller and lowers the body each frame until it is downToFloorBy below
    /// initialHeight. A rifle death sinks downAfterDeath at half walkSpeed. Knife and hand deaths
    /// wait 1.5 s, then sink 0.7 at walkSpeed. A dropped body sinks only 0.1. For example, with
    /// walkSpeed 2.2 and downAfterDeath 1, a rifle death takes about 0.9 s to settle.
    /// </summary>
    private void matchDeathToGround()
    {
        debugFloat = 0f;
        ct.enabled = false;
        float downToFloorBy = downAfterDeath;
        float speedBy = (walkSpeed/2);
        if (lastHitWeapon == Player.WeaponType.Knife
            || lastHitWeapon == Player.WeaponType.None)
        {
            if (Time.fixedTime - deadTime < 1.5f)
            {
                return;
            }

            downToFloorBy = .7f;
            speedBy = walkSpeed;
        }

        if (droped)
        {
            downToFloorBy = .1f;
            speedBy = walkSpeed;
        }
        
        currentHeight = transform.position.y;
        debugFloat = initialHeight - downToFloorBy;
        if (currentHeight > initialHeight-downToFloorBy)
        {
            transform.Translate(Vector3.down * (speedBy) * Time.deltaTime);
            if (defaultSoldiers)
            {
                DeathBodyToRotate.transform.localEulerAngles = new Vector3(-101,0,0);
            }
        }
        else
        {
            if (lastHitWeapon == Player.WeaponType.Knife || lastHitWeapon == Player.WeaponType.None)
            {
                return;
            }
            var state = animator.GetCurrentAnimatorStateInfo(0);
            // After a rifle death has settled, the tilt is applied again once the current
            // animation is 85% done.
            if (state.normalizedTime >= .85f)
            {
                if (DeathBodyToRotate.transform.localEulerAngles.x != -101 && defaultSoldiers)
                {
                    DeathBodyToRotate.transform.localEulerAngles = new Vector3(-101,0,0);
                }
            }
        }
    }

    public Vector3 deathInitPosition;
    
    /// <summary>
    /// Chooses one animation name by precedence, later checks overriding earlier ones. The order is
    /// movement, alert variants, firing in Combat, Dead, Sleep, running, then pickup, drop and
    /// carry last. For example, an alerted guard moving at 2.7 with walkSpeed 2.2 passes the 2.4
    /// threshold and gets RunAlerted. The animator is touched only when the choice changes: every
    /// bool is cleared and the single matching one is set.
    /// </summary>
    private void doAnimation()
    {
        string animationToPlay = "idle";

        if (ct.velocity.magnitude >= .1f && 
            guardState != GuardState.Sleep
            && guardState != GuardState.Dead)
        {
            animationToPlay = "Walk";
        }

        if (isAlerted && animationToPlay == "Walk")
        {
            animationToPlay = "WalkAlert";
        }

        if (isAlerted && animationToPlay == "idle")
        {
            animationToPlay = "StandAlert";
        }

        if (canFire && guardState == GuardState.Combat)
        {
            animationToPlay = "StandFireRifle";
        }
        
        if (this.guardState == GuardState.Dead)
        {
            animationToPlay = "Dead";    
        }
        
        if (this.guardState == GuardState.Sleep)
        {
            if (lastHitWeapon == Player.WeaponType.None)
            {
                animationToPlay = "Dead";
            }
            else
            {
                animationToPlay = "idle"; 
            }
            
        }

        if (ct.velocity.magnitude >= .1f && 
            guardState == GuardState.PathingToPlayer
            && guardState != GuardState.Sleep
            && guardState != GuardState.Dead)
        {
            animationToPlay = "RunAlerted";
        }
        
        if (guardState != GuardState.Sleep
            && guardState != GuardState.Dead)
        {
            if (ct.velocity.magnitude >= walkSpeed + .2f)
            {
                if (isAlerted || guardState == GuardState.PathingBackToPatrol )
                {
                    animationToPlay = "RunAlerted";
                }
            }
        }

        if (pickupUp)
        {
            animationToPlay = "PickUpBody";
        }
        
        if (droped)
        {
            animationToPlay = "DropUpBody";
        }

        if (carried)
        {
            animationToPlay = "IdleCarry";
        }

        if (printDebug)
        {
            Debug.Log("animation " + animationToPlay);
        }
        
        // An unchanged animation is left alone, except that a new shot replays "standFire" from
        // the start, so each shot is animated even when StandFireRifle is already playing.
        if (lastAnimation == animationToPlay)
        {
            if (guardState != GuardState.Dead)
            {
                if (restartFireAnimation)
                {
                    animator.Play("standFire",-1,0);
                    restartFireAnimation = false;
                }
            }
            return;
        }

        // On a change the new bool's transition takes over, so any pending shot replay is dropped.
        restartFireAnimation = false;
        
        goToIdle();
        
        lastAnimation = animationToPlay;


        
        // Idle is the state with every bool cleared, so it needs no flag.
        if (lastAnimation == "idle")
        {
            return;
        }
        
        if (animationToPlay == "Walk")
        {
            animator.SetBool("Walk", true);
        }
        
        if (animationToPlay == "WalkAlert")
        {
            animator.SetBool("WalkAlert", true);
        }
        
        if (animationToPlay == "StandAlert")
        {
            animator.SetBool("StandAlert", true);
        }
        
        if (animationToPlay == "StandFireRifle")
        {
            animator.SetBool("StandFireRifle", true);
        }
        
        // The death animation follows the killing weapon: knife, bare hands, or a generic death
        // for everything else.
        if (animationToPlay == "Dead")
        {
            if (lastHitWeapon == Player.WeaponType.Knife)
            {
                animator.SetBool("DeadKnif", true);
            }
            else if (lastHitWeapon == Player.WeaponType.None)
            {
                animator.SetBool("DeadHands", true);
            }
            else
            {
                animator.SetBool("Dead", true);    
            }
            
        }
        
        if (animationToPlay == "RunAlerted")
        {
            animator.SetBool("RunAlerted", true);
        }
        
        if (animationToPlay == "PickUpBody")
        {
            animator.SetBool("PickUpBody", true);
        }
        
        if (animationToPlay == "DropUpBody")
        {
            animator.SetBool("DropUpBody", true);
        }
        
        if (animationToPlay == "IdleCarry")
        {
            animator.SetBool("IdleCarry", true);
        }
    }
    
    /// <summary>
    /// Clears every bool that doAnimation can set, leaving "Reset" untouched.
    /// </summary>
    private void goToIdle()
    {
        animator.SetBool("Walk", false);
        animator.SetBool("WalkAlert", false);
        animator.SetBool("StandAlert", false);
        animator.SetBool("StandFireRifle", false);
        animator.SetBool("Dead", false);
        animator.SetBool("DeadKnif", false);
        animator.SetBool("DeadHands", false);
        animator.SetBool("RunAlerted", false);
        animator.SetBool("DropUpBody", false);
        animator.SetBool("IdleCarry", false);
        animator.SetBool("PickUpBody", false);
    }

    public AudioSource rifleOneShot;

    public GameObject sparkPrefab;
    public Transform sparkHolder;
    /// <summary>
    /// Spawns a spark at sparkHolder with a reset local transform, and restarts the rifle sound so
    /// each shot plays it from the beginning.
    /// </summary>
    private void doBulletVFX()
    {
        GameObject spark = GameObject.Instantiate(sparkPrefab);
        spark.transform.SetParent(sparkHolder);
        spark.transform.localPosition = Vector3.zero;
        spark.transform.localScale = Vector3.one;
        spark.transform.localEulerAngles = Vector3.zero;
        spark.SetActive(true);
        
        if (rifleOneShot.isPlaying)
            rifleOneShot.Stop();
        rifleOneShot.Play();   
    }

    /// <summary>
    /// Uses a path once it has been delivered and switches to Patrol when its waypoints run out.
    /// Otherwise it issues a single request from the current position to lastPatrolPosition;
    /// processPathDone later sets pathCalculated.
    /// </summary>
    private void followPathToLastPatrolPostion()
    {
        if (pathCalculated)
        {
            followSubPositions(false);
            if (subPathsToPlayer.Count == 0)
            {
                guardState = GuardState.Patrol;
            }
        }else if (!pathCalculating)
        {
            if (!pathCalculated)
            {
                lastTimePathCalculated = Time.fixedTime;
                pathCalculating = true;
                pathCalculated = false;
                PathCalculator.GetInstance().GetPath(processPathDone,
                    transform.position, lastPatrolPosition);    
            }
        }
    }
    
    /// <summary>
    /// pathCalculating marks a request in flight. pathCalculated marks a delivered result, even a
    /// failed or empty one. A new request is issued only when both are false.
    /// </summary>
    public bool pathCalculating = false;
    public bool pathCalculated = false;

    public Path currentPathFinding;

    /// <summary>
    /// Destination of chase path requests.
    /// </summary>
    private Vector3 lastPlayerPosition = Vector3.zero;
    float lastTimePathCalculated = 0;
    public int canSeePlayetCount = 0;

    public bool isOnRamp = false;
    
    private float lastTimeHeardPlayer = 0;

    private Vector3 lastTimeHeardPlayerPosition = Vector3.zero;

    /// <summary>
    /// Marks a target position that has not been requested yet. findPath and findSoundPath do
    /// nothing while it is false and clear it after requesting.
    /// </summary>
    bool lastPlayerPostionChanged = false;

    private bool lookedLeft = false;
    private bool lookedRight = false;
    private float arrivedTimeInspect = 0;

    /// <summary>
    /// Updated on every doPatrol call, so returning to patrol leads to where the patrol was
    /// interrupted.
    /// </summary>
    private Vector3 lastPatrolPosition = Vector3.zero;
    /// <summary>
    /// For the first 1.5 s after a sound the guard only turns toward it. After that it requests one
    /// path to the sound and follows it. On arrival it clears the path flags and switches to
    /// InspectLocation with both look flags reset.
    /// </summary>
    private void followPlayerSoundPosition()
    {
        if (Time.fixedTime - lastTimeHeardPlayer < 1.5f)
        {
            // cool lets look at him. 
            var target = lastTimeHeardPlayerPosition; 
            target.y = this.transform.position.y;
            transform.LookAt(target);
        }
        else
        {
            // ok we hear the sound lets go to that position
            if (!pathCalculated)
            {
                findSoundPath();
            }
            else
            {
                followSubPositions(false);
                if (subPathsToPlayer.Count == 0)
                {
                    pathCalculated = false;
                    pathCalculating = false;
                    guardState = GuardState.InspectLocation;
                    arrivedTimeInspect = Time.fixedTime;
                    lookedLeft = false;
                    lookedRight = false;

                }
            }
        }
    }

    private float gunPointOrder = 0;

    private bool needAudio = false;

    private bool audioDone = false;

    private bool uiDone = false;

    /// <summary>
    /// Steers toward the first waypoint. Reaching it removes it; if that empties the list while
    /// recalculating and the guard is farther than the threshold from lastPlayerPosition, a new
    /// chase path is requested. The method then returns, so turning and moving resume next frame.
    /// </summary>
    private void followSubPositions(bool recalculate=true)
    {

        if (!canChasse)
        {
            return;   
        }

        if (printDebug)
        {
            Debug.Log(subPathsToPlayer.Count);    
        }
        
        if (subPathsToPlayer.Count >0)
        {
            if (printDebug)
            {
                Debug.Log("my position" + transform.position + " vs " + subPathsToPlayer[0]);    
            }

            distanceToDestination = (transform.position - subPathsToPlayer[0]).magnitude;
            // The smaller of the distance from the feet and from a point 0.33 above them is used.
            // For example, a waypoint 0.4 above the pivot is 0.4 away directly but only 0.07 from
            // the raised point, so with a 0.3 threshold it counts as reached.
            float distanceToDestinationAlternate = (transform.position + new Vector3(0,.33f,0) - subPathsToPlayer[0]).magnitude;

            if (distanceToDestination > distanceToDestinationAlternate)
            {
                distanceToDestination = distanceToDestinationAlternate;
            }

            if (distanceToDestination <= minDistanceToReachDestination)
            {
                if (subPathsToPlayer.Count >=0)
                {
                    subPathsToPlayer.RemoveAt(0);    
                }

                if ((transform.position - lastPlayerPosition).magnitude > minDistanceToReachDestination
                    && subPathsToPlayer.Count == 0
                    & recalculate)
                {
                    pathCalculating = false;
                    pathCalculated = false;
                    findPath(null);
                }
                
                return;
            }
            var target = subPathsToPlayer[0];
            target.y = this.transform.position.y;
            transform.LookAt(target);
            if (!isAboutToFall())
            {
                // Movement is skipped when the ground ahead is missing, but the guard still faces
                // the waypoint.
                ct.Move((transform.forward)*(RunSpeed)*Time.deltaTime);
            }

            if (laserGateOpener != null)
            {
                // A moving guard of the right colour briefly switches off the gate it stands in,
                // unless the game is in global alert.
                if (soldiersColor == LaserSoldiersColor.White || laserGateOpener.laserColor == soldiersColor)
                {
                    if (!InGameManager.GetInstance().gameControler.alert)
                    {
                        laserGateOpener.SwitchOffLasersTemporary();
                    }
                }
            }
        }
    }

    /// <summary>
    /// This only appends the vector path and drops its first point, which is the start
    /// node the guard already stands on.
    /// </summary>
    private void onPathFindCompleted(Path pathFinder)
    {
        // Results that are unfinished or carry an error are logged and ignored, leaving the list
        // as it was.
        if (!pathFinder.IsDone())
        {
            Debug.Log("pathFinder.IsDone() == false");
            return;
        }

        if (pathFinder.error)
        {
            Debug.Log("error found =>" +pathFinder.errorLog);
            return;
        }

        var subPathList = pathFinder.vectorPath.ToList();

        foreach (var subPath in subPathList)
        {
            subPathsToPlayer.Add(subPath);
        }

        if (subPathsToPlayer.Count > 0)
        {
            subPathsToPlayer.RemoveAt(0); // remove first one.    
        }
    }
    
    
    
    /// <summary>
    /// Checks each living player in turn. The head must be within seeDistance and inside the
    /// distance-narrowed cone. Then up to three rays are cast, at the head and, for a standing
    /// player, at each hip. A ray counts only when the first thing it hits is a Player not hidden
    /// in smoke. The first player seen becomes chassingPlayer. Raycast exceptions are logged and
    /// count as no sighting.
    /// </summary>
    private bool checkForEnemy()
    {
        foreach (var pl in InGameManager.GetInstance().allPlayer())
        {
            if (!pl.isDead)
            {
                Transform playerHead = pl.GetHeadPostion();

                // captured is overwritten for each player checked, and is set again only for a
                // sighting closer than 1.8 units.
                captured = false;
                var location = eyePosition.position;
                var target = playerHead.position;
                var vectorToTarget = target - location;
                debugDistance = vectorToTarget.magnitude;
                if (vectorToTarget.magnitude <= seeDistance)
                {
                    // Height is zeroed only after the range test, so vertical offset counts toward
                    // distance but not toward the angle.
                    vectorToTarget.y = 0;
                    var vectorFacingAt = transform.forward;
                    vectorFacingAt.y = 0;
                    var angleToPlayer = Math.Abs(Vector3.Angle(vectorToTarget, vectorFacingAt));
                    debugAngle = angleToPlayer;
                    debugCompute = 0f;
                    // The cone narrows by one degree per unit of distance. With seeAngle 75 and
                    // the player 5 units away, the limit is 32.5 degrees, so a player 40 degrees
                    // off forward gives "small angle" and is not seen.
                    if (angleToPlayer > ((seeAngle / 2) - vectorToTarget.magnitude))
                    {
                        debugPlayerTag = "small angle";
                    }
                    else
                    {
                        debugCompute = ((seeAngle / 2) - vectorToTarget.magnitude);
                        RaycastHit hit = new RaycastHit();
                        debugPlayerTag = "ray cast";
                        bool rayHitPlayer = false;
                        
                        try
                        {
                            rayHitPlayer = Physics.Raycast
                                (eyePosition.position, target - eyePosition.position, out hit, seeDistance,
                                    Physics.AllLayers);

                            if (rayHitPlayer)
                            {
                                var hitPlayer = hit.transform.gameObject.GetComponent<Player>();
                                if (hitPlayer == null)
                                {
                                    rayHitPlayer = false;
                                }
                                else
                                {
                                    if (hitPlayer != null && hitPlayer.isHiddenInSmoke())
                                    {
                                        rayHitPlayer = false;
                                    }    
                                }
                                debugPlayerTag = "first tag" + hit.transform.name;
                                
                            }

                            // A crouched player can be seen only by the head ray.
                            if (!rayHitPlayer && !pl.input.isCrouched)
                            {
                                rayHitPlayer = Physics.Raycast
                                    (eyePosition.position, pl.hipLeftPostion.position - eyePosition.position, out hit,
                                        seeDistance, Physics.AllLayers);

                                
                                if (rayHitPlayer)
                                {
                                    var hitPlayer = hit.transform.gameObject.GetComponent<Player>();
                                    if (hitPlayer == null)
                                    {
                                        rayHitPlayer = false;
                                    }
                                    else
                                    {
                                        if (hitPlayer != null && hitPlayer.isHiddenInSmoke())
                                        {
                                            rayHitPlayer = false;
                                        }    
                                    }
                                    debugPlayerTag = "second tag" + hit.transform.name;

                                }
                            }

                            if (!rayHitPlayer && !pl.input.isCrouched)
                            {
                                rayHitPlayer = Physics.Raycast
                                    (eyePosition.position, pl.hipRightPostion.position - eyePosition.position,
                                        out hit,
                                        seeDistance, Physics.AllLayers);

                                if (rayHitPlayer)
                                {
                                    var hitPlayer = hit.transform.gameObject.GetComponent<Player>();

                                    if (hitPlayer == null)
                                    {
                                        rayHitPlayer = false;
                                    }
                                    else
                                    {
                                        if (hitPlayer != null && hitPlayer.isHiddenInSmoke())
                                        {
                                            rayHitPlayer = false;
                                        }    
                                    }
                                    debugPlayerTag = "third tag" + hit.transform.name;
                                }
                            }
                        }
                        catch(Exception e)
                        {
                            Debug.LogException(e);
                        }
                       
                        
                        
                        if (rayHitPlayer)
                        {
                            debugPlayerTag = hit.transform.name;
                            var playerScript = hit.transform.gameObject.GetComponent<Player>();
                            if (playerScript != null && !playerScript.isHiddenInSmoke())
                            {
                                // Measured between the guard's and the player's positions, not
                                // from the eye.
                                if ((transform.position - pl.transform.position).magnitude < 1.8f)
                                {
                                    captured = true;
                                }
                                chassingPlayer = pl;
                                return true;   
                            }
                            debugPlayerTag = "hit no player";
                        }
                    }
                }
            }
        }
        return false;
    }
    
    /// <summary>
    /// On ground the vertical speed is reset; in the air it grows by gravity times delta time each
    /// frame and is capped at -20. With gravity 9 the cap is reached after about 2.2 s of falling.
    /// </summary>
    private void doGravity()
    {
        grounded = IsGroundedV2();

        // if player connected to something, gravity is none
        if (grounded == true)
        {
            mouveDirection = Vector3.zero; 
           
        }
        else
        {
            mouveDirection.y -= gravity * Time.deltaTime;
        }

        if (mouveDirection.y != 0f)
        {
            if (mouveDirection.y < -20f)
            {
                mouveDirection.y = -20f;
            }

            ct.Move(mouveDirection * Time.deltaTime);
        }
    }

    /// <summary>
    /// Needs canPatrol and a route of at least two points. It pauses waitTime seconds at each
    /// reached point, then walks toward the next one at walkSpeed, stepping only when no edge lies
    /// ahead. Arrival uses the same raised-point distance rule as followSubPositions.
    /// </summary>
    private void doPatrol()
    {
        if (!canPatrol)
        {
            return;   
        }
        
        if (paths == null)
        {
            return;
        }
        
        if (paths.Count < 2)
        {
            return;
        }

        // Recorded on every patrol call, including pause frames.
        lastPatrolPosition = transform.position;
        
        if (patrolWaiting)
        {
            if(Time.fixedTimeAsDouble - waitTimeStart <= waitTime)
            {
                ct.Move(Vector3.zero);
                return;
            }

            patrolWaiting = false;
        }
        
        distanceToDestination = (transform.position - paths[currentIndex]).magnitude;
        float distanceToDestinationAlternate = (transform.position+ new Vector3(0,.33f,0) - paths[currentIndex]).magnitude;

        if (distanceToDestination > distanceToDestinationAlternate)
        {
            distanceToDestination = distanceToDestinationAlternate;
        }
        
        if (distanceToDestination <= minDistanceToReachDestination)
        {

            // elpase some time after i arrive point. break the movement
            patrolWaiting = true;
            waitTimeStart = Time.fixedTimeAsDouble;

            // The index advances by incDec. Non-looping routes bounce: at the end the index
            // becomes Count-2 going backwards, and at -1 it becomes 1 going forwards. For a
            // 3-point route the order is 0,1,2,1,0,1…
            currentIndex += incDec;
            if (currentIndex == paths.Count)
            {
                if (!loopPatrol)
                {
                    currentIndex = paths.Count -2;
                    incDec = -1;
                }
                else
                {
                    currentIndex = 0;
                }
                return; // no more to do

            }

            if (currentIndex == -1)
            {
                currentIndex = 1;
                incDec = 1;
            }

            return;
        }

        var target = paths[currentIndex];

        target.y = this.transform.position.y;
        
        transform.LookAt(target);
        Vector3 toMoveBy = (transform.forward)*(walkSpeed)*Time.deltaTime;
        if (!isAboutToFall(printDebug))
        {
            ct.Move(toMoveBy);
        }
        else if (printDebug)
        {
            Debug.Log("about to fall");
        }

        if (laserGateOpener != null)
        {
            if (soldiersColor == LaserSoldiersColor.White || laserGateOpener.laserColor == soldiersColor)
            {
                if (!InGameManager.GetInstance().gameControler.alert)
                {
                    laserGateOpener.SwitchOffLasersTemporary();
                }
            }
        }

    }

    /// <summary>
    /// Probes the ground by moving down one frame's worth of distance, about 0.017 at 60 frames per
    /// second, and reading CollidedBelow. The transform is then put back, so the probe leaves no
    /// lasting movement.
    /// </summary>
    private bool IsGroundedV2()
    {
        Vector3 originPosition = transform.position;
        
        var collisionFlags = ct.Move(Vector3.down * Time.deltaTime);
        bool collidedBelow = false;
        if ((collisionFlags & CollisionFlags.CollidedBelow) == CollisionFlags.CollidedBelow)
        {
            collidedBelow = true;
        }
        ct.Move(Vector3.zero);
        transform.position = originPosition;
        return collidedBelow;
    }
    /// <summary>
    /// Stops every voice line and both sleep sounds, so a new line never overlaps an earlier one.
    /// </summary>
    private void StopAllaudio()
    {
        if (OkiAudio.isPlaying)
        {
            OkiAudio.Stop();
        }
        if (IGoAudio.isPlaying)
        {
            IGoAudio.Stop();
        }
        if (StopAudio.isPlaying)
        {
            StopAudio.Stop();
        }
        if (NoAudio.isPlaying)
        {
            NoAudio.Stop();
        }
        if (HoldOn.isPlaying)
        {
            HoldOn.Stop();
        }

        if (Coughing.isPlaying)
        {
            Coughing.Stop();
        }
        
        if (BreathDeath.isPlaying)
        {
            BreathDeath.Stop();
        }
    }
    
    public AudioSource OkiAudio;
    public AudioSource IGoAudio;
    public AudioSource StopAudio;
    public AudioSource NoAudio;
    public AudioSource HoldOn;
    

    public AudioSource Coughing;
    public AudioSource BreathDeath;
    
    public float audioLastTrigguer = 0;
    
    /// <summary>
    /// Plays the requested clip after silencing the others and clears the request, so each request
    /// plays exactly once.
    /// </summary>
    private void doAudio()
    {
        if (audioPlay != "")
        {
            StopAllaudio();
            switch (audioPlay)
            {
                case "StopAudio":
                    StopAudio.Play();
                    audioPlay = "";
                    break;
                case "IGoAudio":
                    IGoAudio.Play();
                    audioPlay = "";
                    break;
                case "OkiAudio":
                    OkiAudio.Play();
                    audioPlay = "";
                    break;
                case "NoAudio":
                    NoAudio.Play();
                    audioPlay = "";
                    break;
                case "HoldOn":
                    HoldOn.Play();
                    audioPlay = "";
                    break;
            }
        }
    }

    public float commandedTime;

    /// <summary>
    /// Returns the response type to the caller. A sleeping or dead guard answers NoSound and queues
    /// nothing. At a gate it may open, the guard agrees one time in three and queues delay, "Oki",
    /// sound and OpenDoor; otherwise it queues a refusal. Away from gates, a first order or one
    /// after a turn, door or walk queues Oki then Stop, and one after Stop queues Oki, IGo and
    /// Walk. Any other last type, such as a delay or sound still being popped, returns Nothing.
    /// </summary>
    public GuardCommandTaskType GunPointOrder(Player player)
    {
        
        if (guardState == GuardState.Sleep || guardState == GuardState.Dead)
        {
            return GuardCommandTaskType.NoSound;
        }
        commandedTaskStartPosition = transform.position;
        commandedTime = Time.fixedTime;
        if (laserGateOpener != null)
        {
            if (soldiersColor == LaserSoldiersColor.White || soldiersColor == laserGateOpener.laserColor)
            {
                int whatAnswer = m_random.Next(3);
                Debug.Log("random " + whatAnswer);
                if (whatAnswer == 0)
                {
                    CommandedTask delayTask = new CommandedTask(GuardCommandTaskType.Delay);
                    // With commandTaskSoundDelay 0.5, the text appears after 0.25 s and the voice
                    // line holds the queue a further 0.25 s before the door opens.
                    delayTask.m_taskDelay = commandTaskSoundDelay / 2;
                    commandedTaskList.Add(delayTask);
                
                    CommandedTask textTask = new CommandedTask(GuardCommandTaskType.Text);
                    textTask.m_text = "Oki";
                    commandedTaskList.Add(textTask);
                
                    var okiTask = new CommandedTask(GuardCommandTaskType.OkiSound);
                    okiTask.m_taskDelay = commandTaskSoundDelay / 2;
                    commandedTaskList.Add(okiTask);

                    var tasktoOpen = new CommandedTask(GuardCommandTaskType.OpenDoor);
                    commandedTaskList.Add(tasktoOpen);
                    return GuardCommandTaskType.OpenDoor;
                }
                else
                {
                    CommandedTask delayTask = new CommandedTask(GuardCommandTaskType.Delay);
                    delayTask.m_taskDelay = commandTaskSoundDelay / 2;
                    commandedTaskList.Add(delayTask);
                    
                    CommandedTask textTask = new CommandedTask(GuardCommandTaskType.Text);
                    textTask.m_text = "No";
                    commandedTaskList.Add(textTask);
                
                    var noTask = new CommandedTask(GuardCommandTaskType.NoSound);
                    noTask.m_taskDelay = commandTaskSoundDelay / 2;
                    commandedTaskList.Add(noTask);
                    return GuardCommandTaskType.OpenDoorNo;

                }
            }
        }

        bool checkOther = LastGuardCommandTaskType == GuardCommandTaskType.TurnLeft
                          || LastGuardCommandTaskType == GuardCommandTaskType.TurnRight
                          || LastGuardCommandTaskType == GuardCommandTaskType.OpenDoor
                          || LastGuardCommandTaskType == GuardCommandTaskType.OpenDoorNo
                          || LastGuardCommandTaskType == GuardCommandTaskType.Walk;

        if (LastGuardCommandTaskType == GuardCommandTaskType.Nothing ||
            checkOther
            )
        {
            CommandedTask delayTask = new CommandedTask(GuardCommandTaskType.Delay);
            delayTask.m_taskDelay = commandTaskSoundDelay;
            commandedTaskList.Add(delayTask);
                
            CommandedTask textTask = new CommandedTask(GuardCommandTaskType.Text);
            textTask.m_text = "Oki";
            commandedTaskList.Add(textTask);
                
            var okiTask = new CommandedTask(GuardCommandTaskType.OkiSound);
            okiTask.m_taskDelay = commandTaskSoundDelay / 2;
            commandedTaskList.Add(okiTask);
            
            
            
            CommandedTask stopTask = new CommandedTask(GuardCommandTaskType.Stop);
            commandedTaskList.Add(stopTask);
            gunPointOrder = Time.fixedTime;
            // Makes a walk still in progress end on its next frame.
            newStopOrder = true;

            return GuardCommandTaskType.Stop;
        } 

        if (LastGuardCommandTaskType == GuardCommandTaskType.Stop)
        {
            CommandedTask delayTask = new CommandedTask(GuardCommandTaskType.Delay);
            delayTask.m_taskDelay = commandTaskSoundDelay;
            commandedTaskList.Add(delayTask);
                
            CommandedTask textTask = new CommandedTask(GuardCommandTaskType.Text);
            textTask.m_text = "Oki";
            commandedTaskList.Add(textTask);
                
            var iGoTask = new CommandedTask(GuardCommandTaskType.IGoSound);
            iGoTask.m_taskDelay = commandTaskSoundDelay;
            commandedTaskList.Add(iGoTask);
            
            CommandedTask walkTask = new CommandedTask(GuardCommandTaskType.Walk);
            commandedTaskList.Add(walkTask);
            gunPointOrder = Time.fixedTime;
            newStopOrder = false;
            return GuardCommandTaskType.Walk;
        }

        return GuardCommandTaskType.Nothing;
    }

    /// <summary>
    /// Queues delay, "Oki", sound and a TurnLeft task. The turn itself refreshes commandedTime when
    /// it runs.
    /// </summary>
    public void GunPointOrderTurnLeft(Player player)
    {
        CommandedTask delayTask = new CommandedTask(GuardCommandTaskType.Delay);
        delayTask.m_taskDelay = commandTaskSoundDelay;
        commandedTaskList.Add(delayTask);
                
        CommandedTask textTask = new CommandedTask(GuardCommandTaskType.Text);
        textTask.m_text = "Oki";
        commandedTaskList.Add(textTask);
                
        var okiTask = new CommandedTask(GuardCommandTaskType.OkiSound);
        okiTask.m_taskDelay = commandTaskSoundDelay / 2;
        commandedTaskList.Add(okiTask);
        
        CommandedTask turnLeft = new CommandedTask(GuardCommandTaskType.TurnLeft);
        commandedTaskList.Add(turnLeft);
        gunPointOrder = Time.fixedTime;
    }
    /// <summary>
    /// Same sequence as the left turn, ending in a 45-degree turn to the right.
    /// </summary>
    public void GunPointOrderTurnRight(Player player)
    {
        CommandedTask delayTask = new CommandedTask(GuardCommandTaskType.Delay);
        delayTask.m_taskDelay = commandTaskSoundDelay;
        commandedTaskList.Add(delayTask);
                
        CommandedTask textTask = new CommandedTask(GuardCommandTaskType.Text);
        textTask.m_text = "Oki";
        commandedTaskList.Add(textTask);
                
        var okiTask = new CommandedTask(GuardCommandTaskType.OkiSound);
        okiTask.m_taskDelay = commandTaskSoundDelay / 2;
        commandedTaskList.Add(okiTask);
        
        CommandedTask turnRight = new CommandedTask(GuardCommandTaskType.TurnRight);
        commandedTaskList.Add(turnRight);
        gunPointOrder = Time.fixedTime;
    }

    /// <summary>
    /// Radius within which a guard that sees the player calls the other guards.
    /// </summary>
    public float guardDistanceToCall = 5f;

    void OnTriggerEnter(Collider other)
    {
        // Any collider with a LaserGateOpener in its parent chain becomes the current gate.
        var opener = other.gameObject.GetComponentInParent<LaserGateOpener>();
        if (opener != null)
        {
            laserGateOpener = opener;
        }
    }

    void OnTriggerExit(Collider other)
    {
        // Leaving any gate's trigger clears the reference, whichever gate is current.
        var opener = other.gameObject.GetComponentInParent<LaserGateOpener>();
        if (opener != null)
        {
            laserGateOpener = null;
        }
    }
    
    // open door
    public bool canOpenDoor()
    {
        return laserGateOpener != null;
    }

    /// <summary>
    /// Switches off the current gate's lasers, if the guard is standing in one.
    /// </summary>
    private void openDoor()
    {
        if (laserGateOpener != null)
        {
            laserGateOpener.SwitchOffLasers();
        }
    }
    
    // end open door
    void doEnemies()
    {
        // A filtered sighting records the player's position, alerts this guard and the game, calls
        // nearby guards, enters Combat unless in GracePeriod, faces the player and drops any
        // command or path. Unseen, an alerted guard in a free state chases for up to 15 s after
        // the last sighting, then heads back to patrol. For the first 3 s it keeps tracking the
        // player's live position; after that it forgets the player. For example, losing sight at
        // t=20 tracks the player until 23, chases the last position until 35, then returns.
        canSeePlayer = checkForEnemy();
        fixPhysicsBug_CanSeePlayer();

        if (canSeePlayer)
        {
            lastTimeHeardPlayerPosition = lastPlayerPosition = chassingPlayer.transform.position;
            lastPlayerPostionChanged = true;
            lastTimeSawPlayer = Time.fixedTime;
            atLeastSawOnce = true;
            isAlerted = true;
            InGameManager.GetInstance().gameControler.setAlert();
            attractGuardsExceptOne(this,chassingPlayer);

            if (GuardState.GracePeriod != guardState)
            {
                guardState = GuardState.Combat;
            }
            lookAtPlayer();
            currentCommandedTask = null;
            subPathsToPlayer.Clear();
            pathCalculated = false;
            pathCalculating = false;
        }
        else
        {
            // Held, blind-search, inspecting and returning guards are not pulled into the chase
            // logic.
            if (guardState != GuardState.HoldedGunPointStop
                && guardState != GuardState.HoldedGunPointWalk 
                && guardState != GuardState.PathingToPlayerBlind
                && guardState != GuardState.InspectLocation
                && guardState != GuardState.PathingBackToPatrol
                )
            {
                if (isAlerted)
                {
                    if (Time.fixedTime - lastTimeSawPlayer > 15f)
                    {
                        if (guardState == GuardState.PathingToPlayer 
                            || guardState == GuardState.Combat)
                        {
                            pathCalculated = false;
                            pathCalculating = false;
                        }

                        // A guard already patrolling stays in Patrol instead of walking back to
                        // its patrol position.
                        if (guardState != GuardState.Patrol)
                        {
                            guardState = GuardState.PathingBackToPatrol;
                        }
                    }
                    else
                    {
                        guardState = GuardState.PathingToPlayer;
                        if (Time.fixedTime - lastTimeSawPlayer < 3f)
                        {
                            if (chassingPlayer != null)
                            {
                                lastTimeHeardPlayerPosition = lastPlayerPosition = chassingPlayer.transform.position;
                                lastPlayerPostionChanged = true;
                            }
                        }
                        else
                        {
                            chassingPlayer = null;
                        }
                        // A new chase path is requested only after recalculateDelayTime has passed
                        // and the current waypoints are used up.
                        if (Time.fixedTime - lastTimePathCalculated > recalculateDelayTime)
                        {
                            if (subPathsToPlayer.Count == 0)
                            {
                                findPath(chassingPlayer);    
                            }
                        }
                    }
                }
            }
        }

        doWeopenDisplay();

        if (canSeePlayer && ((Time.fixedTime - audioLastTrigguer) > 5))
        {
            canSayStop = true;
        }
        else
        {
            canSayStop = false;
        }
        // Seeing a player cancels all queued commands. Commands are otherwise processed here,
        // before Update's state switch runs.
        if (canSeePlayer == true)
        {
            commandedTaskList.Clear();
            currentCommandedTask = null;
        }
        else
        {
            doCommandedTasks();
        }

        
        // Returning ends once a delivered path has been walked out.
        if (guardState == GuardState.PathingBackToPatrol)
        {
            if (pathCalculated && subPathsToPlayer.Count == 0)
            {
                guardState = GuardState.Patrol;
                pathCalculated = false;
                pathCalculating = false;
            }
        }
        
        if (guardState == GuardState.PathingToPlayer)
        {
            // Clearing the flags lets findPath request a new chase path once the waypoints run
            // out.
            if (subPathsToPlayer.Count == 0)
            {
                pathCalculated = false;
                pathCalculating = false;
            }
        }
    }

    /// <summary>
    /// Calls every other guard within guardDistanceToCall to the player's position. This runs on
    /// every frame the player is seen; playerCalled ignores repeats already queued.
    /// </summary>
    private void attractGuardsExceptOne(EvilGard me, Player chassingPlayer)
    {
        var guards = InGameManager.GetInstance().allEvilGard();
        var myPostion = transform.position;
        foreach (var guard in guards)
        {
            if (guard == me)
            {
                continue;
            }
            if ((myPostion - guard.transform.position).magnitude <= guardDistanceToCall)
            {
                guard.playerCalled(chassingPlayer.transform.position);
            }
        }
    }

    private void doWeopenDisplay()
    {
        if (isAlerted)
        {
            AimWeapon.gameObject.SetActive(true);
            RestWeapon.gameObject.SetActive(false);
        }
        else
        {
            AimWeapon.gameObject.SetActive(false);
            RestWeapon.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// A sighting only counts after 10 consecutive frames of positive checks. Any negative frame
    /// resets the count to zero and restarts the second before a shot, so brief or flickering
    /// line-of-sight contact never alerts the guard.
    /// </summary>
    private void fixPhysicsBug_CanSeePlayer()
    {
        if (canSeePlayer)
        {
            canSeePlayetCount++;   
        }
        else
        {
            canSeePlayetCount = 0;
            justSaw = false;
        }

        if (canSeePlayetCount < 10)
        {
            canSeePlayer = false;
        }

    }
    
    /// <summary>
    /// Requests a path from the guard's position to lastPlayerPosition. Nothing happens while a
    /// request is in flight or a result is pending, or when no new position has been recorded.
    /// </summary>
    private void findPath(Player pl)
    {
        if (pathCalculating || pathCalculated)
        {
            return;
        }
        
        if(!lastPlayerPostionChanged)
        {
            return;
        }
        
        pathCalculating = true;
        pathCalculated = false;
        PathCalculator.GetInstance().GetPath(processPathDone, transform.position, lastPlayerPosition);
        lastPlayerPostionChanged = false;
    }
    
    /// <summary>
    /// Same request rules as findPath, but toward the last heard position.
    /// </summary>
    private void findSoundPath()
    {
        if (pathCalculating || pathCalculated)
        {
            return;
        }
        
        if(!lastPlayerPostionChanged)
        {
            return;
        }
        pathCalculating = true;
        pathCalculated = false;
        Debug.Log("find path from " + transform.position + " to " + lastTimeHeardPlayerPosition);
        PathCalculator.GetInstance().GetPath(processPathDone, transform.position, lastTimeHeardPlayerPosition);
        lastPlayerPostionChanged = false;
    }

    /// <summary>
    /// Marks the result delivered before any checks, so failures also end the in-flight state. A
    /// failed or empty result leaves the current waypoints untouched. A good one replaces them with
    /// the full vector path, first point included. removePath is called on every exit.
    /// </summary>
    public void processPathDone(Path pathFinder)
    {
        Debug.Log("pathFinder done");
        lastTimePathCalculated = Time.fixedTime;
        pathCalculated = true;
        pathCalculating = false;

        if (pathFinder == null)
        {
            Debug.Log("pathFinder == null");
            PathCalculator.GetInstance().removePath(pathFinder);
            return;
        }
        if (!pathFinder.IsDone())
        {
            Debug.Log("pathFinder.IsDone() == false");
            PathCalculator.GetInstance().removePath(pathFinder);
            return;
        }

        if (pathFinder.error)
        {
            Debug.Log("error found =>" +pathFinder.errorLog);
            PathCalculator.GetInstance().removePath(pathFinder);
            return;
        }
        
        

        var subPathList = pathFinder.vectorPath.ToList();
        pathFinder = null;
        if (subPathList.Count == 0)
        {
            PathCalculator.GetInstance().removePath(pathFinder);
            return;
        }
        subPathsToPlayer.Clear();

        for (int i = 0; i < subPathList.Count; i++)
        {
            subPathsToPlayer.Add(subPathList[i]);
        }

        PathCalculator.GetInstance().removePath(pathFinder);
    }
    
    /// <summary>
    /// Returns false on a ramp, or when a map cell is found 1/8 unit ahead and 0.4 below the pivot.
    /// Otherwise it probes the same forward point 0.07 above the pivot and treats a ramp there as
    /// safe. Anything else counts as an edge. For example, facing +z the first probe is at z+0.125,
    /// y-0.4.
    /// </summary>
    bool isAboutToFall(bool printdebug = false)
    {
        isOnRamp = false;
        var cellUnderFeet = InGameManager.GetInstance().mapMakerWFC.findCell((transform.position - new Vector3(0,0.01f,0)),true,false);
        if (cellUnderFeet != null)
        {
            if (cellUnderFeet.gObjType == CityWFC.MapGenericConstants.staticRamp)
            {
                isOnRamp = true;
            }    
        }
        
        Vector3 posDelta = new Vector3(0,0.4f,0);
        float distance = 8f;

        bool preciseGround = true;

        if (isOnRamp)
        {
            return false;
        }
        var cellAhead = InGameManager.GetInstance().mapMakerWFC.findCell((transform.position + (transform.forward/distance))-posDelta,preciseGround,false);

        if (cellAhead != null)
        {
            return false;
        }
        else
        {
            cellAhead = InGameManager.GetInstance().mapMakerWFC.findCell((transform.position + (transform.forward/distance)+new Vector3(0,0.07f,0)),true,printdebug);
            if (cellAhead!=null)
            {
                if (cellAhead.gObjType == CityWFC.MapGenericConstants.staticRamp)
                {
                    return false;
                }
            }
        }
        
        return true;
    }

    /// <summary>
    /// Queues a 0.7 s delay, the HoldOn voice line and a HearPlayer task, and records the target
    /// position. Nothing is queued for a dead guard, for one already searching blind, or when
    /// either task is already queued, so repeated calls do not stack. A sleeping guard's queue
    /// waits until it wakes, because Update returns before the command step.
    /// </summary>
    public void playerCalled(Vector3 position)
    {
        if (guardState == GuardState.Dead)
        {
            return;
        }

        bool holdOnQueued = false;
        bool hearPlayerQueued = false;
        foreach (var task in commandedTaskList)
        {
            if (task.m_type == GuardCommandTaskType.HoldOnSound)
            {
                holdOnQueued = true;
            }
            else if (task.m_type == GuardCommandTaskType.HearPlayer)
            {
                hearPlayerQueued = true;
            }
        }

        if (guardState != GuardState.PathingToPlayerBlind && !hearPlayerQueued && !holdOnQueued)
        {
            CommandedTask delayTask = new CommandedTask(GuardCommandTaskType.Delay);
            delayTask.m_taskDelay = 0.7f;
            commandedTaskList.Add(delayTask);

            delayTask = new CommandedTask(GuardCommandTaskType.HoldOnSound);
            delayTask.m_taskDelay = 0;
            commandedTaskList.Add(delayTask);

            CommandedTask hearTask = new CommandedTask(GuardCommandTaskType.HearPlayer);
            commandedTaskList.Add(hearTask);
            lastTimeHeardPlayerPosition = position;
            lastPlayerPostionChanged = true;
        }
    }

    private List<Vector3> wayPointsToPlayer = new List<Vector3>();

    /// <summary>
    /// Result of the filtered sight check; checkForEnemy and the 10-frame filter overwrite it each
    /// active frame.
    /// </summary>
    public bool canSeePlayer = false;
    public bool atLeastSawOnce = false;
    public float lastTimeSawPlayer = 0;

    /// <summary>
    /// Counted from arrival. Between 1.5 and 3 s the guard turns 90 degrees once; after 3 s it
    /// turns a further 180 degrees once, ending 90 degrees the other side of where it arrived
    /// facing. At 4.5 s it paths back to patrol.
    /// </summary>
    public void inspectLocation()
    {
        if (Time.fixedTime - arrivedTimeInspect >= 4.5f)
        {
            Debug.Log("PathingBackToPatrol");
            guardState = GuardState.PathingBackToPatrol;
        }
        else
        {
            if ((Time.fixedTime - arrivedTimeInspect >= 1.5f) 
                    && (Time.fixedTime - arrivedTimeInspect <= 3f))
            {
                if (!lookedLeft)
                {
                    var look = new Vector3(0,90,0);
                    transform.Rotate(look);
                    lookedLeft = true;
                }
            }
            else
            {
                if (Time.fixedTime - arrivedTimeInspect > 3)
                {
                    if (!lookedRight)
                    {
                        var look = new Vector3(0,180,0);
                        transform.Rotate(look);
                        lookedRight = true;
                    }
                }
            }
        }
    }

    private bool goToStart = false;
    /// <summary>
    /// Moves the guard to its start at once and again on the next Update through goToStart. It
    /// restores visibility, rotation, route direction, state, command queue, carry flags, weapon
    /// models and the animator. lastPatrolPosition ends as startPosition even if the controller
    /// move stopped short.
    /// </summary>
    public void gameRetry()
    {
        ct = GetComponent<CharacterController>();
        goToStart = true;
        PositionSetting(startPosition);
        bodyToVanish.SetActive(true);
        transform.eulerAngles = startAngles;
        
        lastPatrolPosition = transform.position;
        
        
        
        setNextpostion = false;
        
        subPathsToPlayer = new List<Vector3>();
        guardState = GuardState.Patrol;
        ct.enabled = true;
        
        lastPatrolPosition = startPosition;
        
       
        incDec = 1;

        pickupUp = false;
        droped = false;
        carried = false;
        
        animator.enabled = true;
        
        DeathBodyToRotate.transform.localEulerAngles = new Vector3(0,0,0);
        
        commandedTaskList = new List<CommandedTask>();

        currentCommandedTask = null;

        LastGuardCommandTaskType = GuardCommandTaskType.Nothing;

        distanceToDestination = 0f;

        debugDistance = 0f;

        debugAngle = 0f;

        debugCompute = 0f;

        currentIndex = 0;

        waitTimeStart = 0;

        patrolWaiting = false;

        captured = false;

        gettingPathToPlayer = false;

        grounded = true;

        isAlerted = false;

        bubbleCurrentText = "";

        AimWeapon.gameObject.SetActive(false);
        RestWeapon.gameObject.SetActive(true);
        
        animator.SetBool("Reset", true);
        animator.SetBool("IdleCarry", false);
        animator.SetBool("PickUpBody", false);
        animator.SetBool("DropUpBody", false);
        animator.Play("idle");
    }

    /// <summary>
    /// The started methods below keep these three flags exclusive. doAnimation ranks carried above
    /// droped above pickupUp, and droped also makes the dead body sink only 0.1.
    /// </summary>
    public bool pickupUp = false;
    public bool droped = false;
    public bool carried = false;
    
    public void dropedStarted()
    {
        pickupUp = false;
        droped = true;
        carried = false;
    }

    /// <summary>
    /// Pickup sets the animator's "Reset" to true and carrying sets it back to false.
    /// </summary>
    public void pickupStarted()
    {
        Debug.Log("pickup started setting reset true");
        animator.SetBool("Reset", true);
        pickupUp = true;
        droped = false;
        carried = false;
    }

    public void carryStarted()
    {
        Debug.Log("carry started setting reset false");
        animator.SetBool("Reset", false);
        pickupUp = false;
        droped = false;
        carried = true;
    }

    /// <summary>
    /// Clears pickup and carry only; droped stays as it was.
    /// </summary>
    public void resetPickupDropCarry()
    {
        pickupUp = false;
        
        carried = false;
    }

    /// <summary>
    /// Hides the body and both weapon models; gameRetry shows the body again.
    /// </summary>
    public void vanishBody()
    {
        bodyToVanish.SetActive(false);
        AimWeapon .gameObject.SetActive(false);
        RestWeapon.gameObject.SetActive(false);
    }

    /// <summary>
    /// States routed by Update's switch to their handlers; Sleep and Dead are handled before the
    /// switch is reached.
    /// </summary>
    public enum GuardState
    {
        Nothing,
        Commanded,
        Patrol,
        Combat,
        
        PathingToPlayer,
        PathingToPlayerBlind,
        PathingBackToPatrol,
        
        Sleep,
        GracePeriod,
        Dead,
        HoldedGunPointStop,
        HoldedGunPointWalk,
        InspectLocation,
        ReturnToPosition,
        
    }
}
