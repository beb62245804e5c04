/*
 * Drives a selectable character through a queue of tasks and draws its planned route. Walk, watch,
 * crouch, stand and stop tasks are appended to ActionsToDo. While executeAction is on, only the
 * head task is updated each frame, and it is removed once done. A new waypoint first becomes a
 * pending targetWalkTask that starts where the last queued walk ends, and AddWalkAction moves it
 * into the queue. Route lines are rebuilt from the walk tasks whenever needToRecalculatePath is
 * set, and animator bools follow the head task and the crouch flag.
 */
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;
using System;
using System.Linq;
using Unity.AI.Navigation;

public class Humain : MonoBehaviour
{
    

    /// <summary>
    /// Run in order from index 0. It is null until Start creates it, so the add methods need Start
    /// to have run first.
    /// </summary>
    private List<Task> ActionsToDo = null;   
    private List<Vector3> patrolWayPoints = new List<Vector3>();
    public int segmentsSelectPlayer = 5;
    public float xSelectPlayerRadius = 2.0f;
    public float ySelectPlayerRadius = 2.0f;
    public float speedWalk = 3f;
    public bool needToWait = true;
    public Vector3 watchPoint = new Vector3(0,0,0);
    public bool watchPointFlag = false;
    public String lastAnimationString = "";
    public float waitTimeToPatroleAgain = 3f;
    private HumainType humainType;
    public bool isDead;
    public bool executeAction = false;

    public bool isCrouching = false;
    /// <summary>
    /// Receives one entry for every point appended to patrolWayPoints, so both lists keep the same
    /// count.
    /// </summary>
    private List<DataStruct.WayPointInfo> pathingInfo = new List<DataStruct.WayPointInfo>();

    public LineRenderer lineRender;
    public LineRenderer lineRenderLighter;
    public LineRenderer circleUnderPlayer;
    public LineRenderer circleUnderPlayerLighter;
    public NavMeshSurface nvs;

    public Animator anim;
    private bool loopPatrol = false;
    private bool goBackPatrol = false;
    public mouvement mouve;
    public Transform feetForPathing;

    public bool canPatrol;
    public bool randomPatrol = false;
    private float startTime;
    private Rigidbody m_Rigidbody;
    private Vector3 LastPatrolPosition;
    /// <summary>
    /// Redraw request for the route lines. doDisplayPathing keeps it set while any walk task is
    /// still computing or canceled, so the drawing is retried the next frame.
    /// </summary>
    public bool needToRecalculatePath = false;
    Pathfinding.Path pathFinder;
    /// <summary>
    /// Walk task built by AddWayPoint but not yet queued; AddWalkAction commits it.
    /// </summary>
    private WalkTask targetWalkTask;
    private Vector3 lastDestination;
    public float DistanceToArrivaleX;
    public float DistanceToArrivaleY;
    public float DistanceToArrivaleZ;

    public float edge;

    public void addLookTask()
    {
        // A watch task is added only once the manager has recorded a map click, and it receives
        // the last clicked point.
        if (InGameManager.GetInstance().isLastMapClicked)
        {
            WatchTask wt = new WatchTask(this,InGameManager.GetInstance().lastMapClicked);
            this.ActionsToDo.Add(wt);
        }        
    }

    public void addCrouchTask()
    {
        CrouchTask cr = new CrouchTask(this);
        this.ActionsToDo.Add(cr);
    }

    public void addStandTask()
    {
        StandTask sTask = new StandTask(this);
        this.ActionsToDo.Add(sTask);
        Debug.Log("adding stand task");
    }

    public void addStopTask()
    {
        StopTask stopTask = new StopTask(this);
        this.ActionsToDo.Add(stopTask);
    }

    public void makeSwat() { humainType = HumainType.swat; }
    public void makeKidnapper() { this.humainType = HumainType.kidnapper;}

    // Use this for initialization
    void Start()
    {
        mouve = this.GetComponent<mouvement>();
        m_Rigidbody = this.GetComponent<Rigidbody>();        
        ActionsToDo = new List<Task>();        
        CreateCircleUnderPlayer();
        lastDestination = this.transform.position;
        
    }

    public void enableActions(bool flag) { this.executeAction = flag; }

    // Update is called once per frame
    void Update()
    {        
        if(executeAction) doActions();      
        doAnimation();
        doDisplayPathing();
        // Applied after the tasks each frame, keeping the character facing watchPoint while the
        // flag stays set.
        if(watchPointFlag)
        {
            this.transform.LookAt(watchPoint,Vector3.up);
        }
    }

    private void doDisplayPathing()
    {
        if (needToRecalculatePath)
        {
            needToRecalculatePath = false;
            List<Vector3> allWayPoints = new List<Vector3>();
            // Points are collected in queue order and the pending task's points go last, so the
            // line follows the order in which the walks will run.
            foreach(var next in this.ActionsToDo){
                if (next.type() == TaskType.walk)
                {
                    WalkTask wt = (WalkTask)next;
                    if (wt.pathCalculated)
                    {
                        allWayPoints.AddRange(wt.patrolWayPoints);
                    }
                    if (wt.pathCalculating || wt.isCanceled)
                    {
                        needToRecalculatePath = true;
                    }                    
                }
            }

            if (this.targetWalkTask != null)
            {
                if (this.targetWalkTask.pathCalculated)
                {
                    allWayPoints.AddRange(this.targetWalkTask.patrolWayPoints);
                }
                if (this.targetWalkTask.pathCalculating || targetWalkTask.isCanceled)
                {
                    needToRecalculatePath = true;
                }
                
            }

            // Both renderers get the same points; an empty list clears the drawn route.
            lineRenderLighter.positionCount = allWayPoints.Count;
            lineRenderLighter.SetPositions(allWayPoints.ToArray());
            lineRender.positionCount = allWayPoints.Count;
            lineRender.SetPositions(allWayPoints.ToArray());
        }
    }

    /// <summary>
    /// Keeps at most one animator bool switched on, the one named by lastAnimationString. The old
    /// bool is cleared before a new one is set, and each branch skips the work when that bool is
    /// already on.
    /// </summary>
    private void doAnimation()
    {
        if (executeAction && ActionsToDo.Count > 0)
        {
            if (ActionsToDo[0].type() == TaskType.walk)
            {
                if (this.isCrouching)
                {
                    if (!this.lastAnimationString.Equals("walk-rifle-crouch"))
                    {
                        if (!this.lastAnimationString.Equals(""))
                        {
                            anim.SetBool(this.lastAnimationString, false);
                            Debug.Log("disabling " + this.lastAnimationString);
                        }
                        anim.SetBool("walk-rifle-crouch", true);
                        this.lastAnimationString = "walk-rifle-crouch";
                    }
                }
                else
                {
                    if (!this.lastAnimationString.Equals("walk-rifle"))
                    {
                        if (!this.lastAnimationString.Equals(""))
                        {
                            anim.SetBool(this.lastAnimationString, false);
                            Debug.Log("disabling " + this.lastAnimationString);
                        }
                        anim.SetBool("walk-rifle", true);
                        this.lastAnimationString = "walk-rifle";
                    }
                }
                // Returning here keeps a walking character from falling through to the idle
                // branches below.
                return;
            }            
        }
        if (this.isCrouching)
        {
            if (!this.lastAnimationString.Equals("idle-rifle-crouch"))
            {
                if (!this.lastAnimationString.Equals(""))
                {
                    anim.SetBool(this.lastAnimationString, false);
                    Debug.Log("disabling " + this.lastAnimationString);
                };
                anim.SetBool("idle-rifle-crouch", true);
                this.lastAnimationString = "idle-rifle-crouch";
            }
            return;
        }

        // Standing idle has no bool of its own, so the last bool is cleared and the name is reset
        // to empty.
        if (!this.lastAnimationString.Equals(""))
        {
            anim.SetBool(this.lastAnimationString, false);
            Debug.Log("disabling " + this.lastAnimationString);
            this.lastAnimationString = "";
        }            
                        
    }

    /// <summary>
    /// Points are laid out in the local X/Y plane with useWorldSpace off, so the circle moves with
    /// the object, and segmentsSelectPlayer + 1 points close the loop. With 5 segments the angles
    /// are 20, 92, 164, 236, 308 and 380 degrees, and 380 lands back on the first point.
    /// </summary>
    private void CreateCircleUnderPlayer()
    {
        //Create Circle Under Player
        circleUnderPlayer.SetVertexCount(segmentsSelectPlayer + 1);
        circleUnderPlayer.useWorldSpace = false;
        //Create Circle Under Player ligher
        circleUnderPlayerLighter.SetVertexCount(segmentsSelectPlayer + 1);
        circleUnderPlayerLighter.useWorldSpace = false;

        float x, y;
        float angle = 20f;
        for (int i = 0; i < (segmentsSelectPlayer + 1); i++)
        {
            // Separate radii for the sine and cosine axes give an ellipse when they differ.
            x = Mathf.Sin(Mathf.Deg2Rad * angle) * xSelectPlayerRadius;
            y = Mathf.Cos(Mathf.Deg2Rad * angle) * ySelectPlayerRadius;
            circleUnderPlayer.SetPosition(i, new Vector3(x, y, 0));
            circleUnderPlayerLighter.SetPosition(i, new Vector3(x, y, 0));
            angle += (360f / segmentsSelectPlayer);
        }
    }       

    public void ShowPathingInfo()
    {
    }

    public void HidePathinginfo()
    {
    }

    private void addWayPointInfo(Vector3 point)
    {
        DataStruct.WayPointInfo info = new DataStruct.WayPointInfo();

        this.pathingInfo.Add(info);
    }

    /// <summary>
    /// Appends a finished path to patrolWayPoints and redraws the lines from that list. An
    /// unfinished or failed path, or one with no points, leaves everything unchanged.
    /// </summary>
    public void processPathDone(Pathfinding.Path pathFinder)
    {
        if (pathFinder == null) { return; }
        
        if (!pathFinder.IsDone()) { 
            Debug.Log("pathFinder.IsDone() == false");
            return; 
        }

        if (pathFinder.error) { 
            Debug.Log("error found =>" + pathFinder.errorLog);
            return; 
        }

        List<Vector3> path =  pathFinder.vectorPath.ToList();        
        pathFinder = null;
        if (path.Count == 0) {
            Debug.Log("too close cant addd path");
            return;
        }

        // A path's first point is kept only when the list is empty; later paths skip it and treat
        // it as the end of the previous path.
        if (this.patrolWayPoints.Count == 0) {
            addWayPointInfo(path[0]);
            this.patrolWayPoints.Add(path[0]);
        }


        for (int i = 1; i < path.Count; i++)
        {
            addWayPointInfo(path[i]);
            this.patrolWayPoints.Add(path[i]);
            // lastDestination ends up as the final point of the path.
            lastDestination = path[i];
        }

        this.lineRenderLighter.positionCount = this.patrolWayPoints.Count;
        this.lineRenderLighter.SetPositions(this.patrolWayPoints.ToArray());
        this.lineRender.positionCount = this.patrolWayPoints.Count;
        this.lineRender.SetPositions(this.patrolWayPoints.ToArray());

    }

    public void AddWalkAction()
    {
        // Does nothing when no waypoint is pending.
        if (targetWalkTask != null)
        {
            this.ActionsToDo.Add(this.targetWalkTask);
            needToRecalculatePath = true;
            targetWalkTask = null;
        }
    }

    /// <summary>
    /// Builds the pending walk task from the end of the last walk in the queue, or from the feet if
    /// no walk is queued. Calling it again replaces the pending task, which still starts from the
    /// last queued walk and not from the replaced one.
    /// </summary>
    public void AddWayPoint(Vector3 DestPoint)
    {
        Vector3 sourcePoint;
        WalkTask lastWt=null;
        foreach(var next in this.ActionsToDo)
        {
            if (next.type() == TaskType.walk)
            {
                lastWt = (WalkTask)next;
            }
        }

        if (lastWt == null)
        {
            sourcePoint = feetForPathing.position;
            // The start height is forced to 0.005 rather than taken from the feet.
            sourcePoint.y = 0.005f;
        }
        else
        {
            sourcePoint = lastWt.destPoint;
        }
        this.targetWalkTask = new WalkTask(this, DestPoint, sourcePoint);
        needToRecalculatePath = true;
    }

    /// <summary>
    /// Probes for a collider from 0.5 above the position along moveDirection, over this frame's
    /// step plus 0.6, and stays put if one is hit. With speedWalk 3, a 0.02 s frame and a unit
    /// direction, the probe is 0.06 + 0.6 = 0.66 long. The move itself goes along the object's
    /// local forward, so moveDirection only steers the probe.
    /// </summary>
    void moveForward(Vector3 moveDirection)
    {
        RaycastHit hit;
        Vector3 origine = this.transform.position;
        origine.y += 0.5f;
        Ray ray = new Ray(origine, moveDirection);
        float distanceNext = ((moveDirection * speedWalk * Time.deltaTime).magnitude +0.6f);
        if (Physics.Raycast(ray, out hit, distanceNext))
        {
            if (hit.transform.GetComponent<Collider>())
            {
                return;
            }
        }
        this.transform.Translate(Vector3.forward * speedWalk * Time.deltaTime);
    }
        

    /// <summary>
    /// Only the head task is updated. A finished walk also requests a redraw so that its segment
    /// leaves the drawn route.
    /// </summary>
    private void doActions()
    {
        if (this.ActionsToDo.Count > 0)
        {
            Task nextAction = this.ActionsToDo[0];
            nextAction.update();
            if (nextAction.done()) {
                if (nextAction.type() == TaskType.walk)
                {
                    needToRecalculatePath = true;                    
                }
                this.ActionsToDo.Remove(nextAction);
                Debug.Log("remove task");
            }
        }
    }

    public void deSelect() { }  
    public void selected() {}
    
    

    enum HumainType
    {
        swat,
        kidnapper
    }


    
}
