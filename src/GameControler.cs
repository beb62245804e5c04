/*
 * Runs a level's HUD, alert state, music and win or lose checks, and registers itself with the
 * InGameManager singleton in Awake. Each Update, once the game has started, it ends the alert
 * after alertMaxTime seconds of fixed time, switches between the alert and main music, and
 * recomputes win from the living players in the goal against the map's objectives. OnGUI then
 * shows the completed or failed panels and refreshes the tutorial, alert countdown, action buttons
 * and player selector. Button handlers mostly set flags on the current player's input or toggle
 * fields here, and a retry is deferred to the next OnGUI pass through a flag.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using SimpleInputNamespace;
using static inputPlayer;
using static PlatformMoveCtr;

public class GameControler : MonoBehaviour
{
    public int versionMajor = 1;
    public int versionMinor = 0;

    public AudioSource alertTheme1;
    public AudioSource mainTheme;
    public AudioSource pickupSound;

    /// <summary>
    /// True while an alert is active; setAlert sets it and Update clears it once alertMaxTime has
    /// passed since alertStartTime.
    /// </summary>
    public bool alert;
    public float alertMaxTime = 30f;
    public float alertStartTime;
    /// <summary>
    /// Update writes alertMaxTime minus the elapsed alert time only after that time is exceeded, so
    /// the value is negative there; retryGame sets it back to 0.
    /// </summary>
    public float remaining;
    public Transform CameraTransform;
    public Volume volume;
    private Vignette vg;
    public Image BlinkScreen;
    public Transform ColorSoldierRoot;

    public TextMeshProUGUI alertText;

    public GameObject BlackPlayerBtn;
    public GameObject WhitePlayerBtn;
    public GameObject BluePlayerBtn;
    public GameObject YellowPlayerBtn;


    public GameObject BlackPlayerImage;
    public GameObject WhitePlayerImage;
    public GameObject BluePlayerImage;
    public GameObject YellowPlayerImage;
    public TextMeshProUGUI playerNameText;

    public TextMeshProUGUI RunWalkBtnText;
    public List<grenad> activeGrenads = new List<grenad>();
    public float grenadeSafePosition = 2f;
    public GameObject loadingScreen;
    public GameObject missionCompleted;
    public GameObject missionFailed;
    public GameObject retryDialog;
   
    /// <summary>
    /// Integer codes compared with Objective.type in mapOjectiveResults, so these numeric values
    /// must equal the ones stored in the map's objectives.
    /// </summary>
    public enum ObjectiveType
    {
        ReachTheGoal=1,
        NoDetection=2,
        KillAtLeast=3,
        NoKill=4,
        AtLeastPlayerSurvive=5,
        AtLeastBodyDroped=6

    }


    public Transform tutorialLevelTopLevel;
    /// <summary>
    /// One entry per child of tutorialLevelTopLevel in child order, so an index here lines up with
    /// InGameManager.trainingLevelIndex.
    /// </summary>
    private List<GameObject> tutorialLevels;

    /// <summary>
    /// Filled in black, white, blue, yellow order; doUiPlayers indexes it in the order of
    /// InGameManager.players and expects one entry per player.
    /// </summary>
    private List<TextMeshProUGUI> playerPassiveLabels;

    private List<Image> playerPassiveImages;

    public GameObject pickupBody;
    public TextMeshProUGUI pickupBodyText;

    /// <summary>
    /// Stays true once Update sees an alert; only retryGame clears it, and the NoDetection
    /// objective fails while it is set.
    /// </summary>
    public bool alertedOnce=false;
    /// <summary>
    /// Read by the NoKill and KillAtLeast objectives; retryGame resets it to 0.
    /// </summary>
    public int guardsKilled=0;

    /// <summary>
    /// One-shot request: doSound plays pickupSound from the start and clears the flag.
    /// </summary>
    public bool playPickupSound=false;

    public Color blinkScreen;
    public ColorParameter blinkScreenParam;
    /// <summary>
    /// Fixed time of the last pulse step, written by both doAllert and doAlertUI.
    /// </summary>
    float lastUpdateblinkScreen;
    /// <summary>
    /// Set by setAlert; after an alert ends, it lets one more pass reset the tint or overlay and is
    /// then cleared.
    /// </summary>
    bool blinkScreenNeedUpdate = true;

    /// <summary>
    /// Pulse direction: currentValue rises toward maxValue while true and falls toward minValue
    /// while false, moving variationSpeed per second; rising from 0 to maxValue at 0.05 per second
    /// takes about 0.78 s.
    /// </summary>
    bool increasing;
    public float maxValue = 0.0392156885f;
    public float currentValue = 0f;
    public float minValue = 0f;

    public float variationSpeed = 0.05f;

    /// <summary>
    /// Toggled by onToggleCanRun; doUiPlayers labels the button with the other action, showing Walk
    /// while this is true.
    /// </summary>
    public bool canRun = true;
    public bool gameRunning;
    /// <summary>
    /// Set by OnRetryClicked and consumed at the start of the next OnGUI pass, which then calls
    /// retryGame.
    /// </summary>
    bool retryGameTrigguer=false;
    /// <summary>
    /// Once onCloseTutorial sets it, the current tutorial panel stays hidden; retryGame does not
    /// clear it.
    /// </summary>
    bool tutoClosed=false;
    /// <summary>
    /// Counts calls to doUiPlayers; the player UI is refreshed only on every fifth call.
    /// </summary>
    int updateUiFrequency = 0;
    public Transform btnSwitchOn;
    public Transform btnSwitchOff;
    public Transform btnSwitchStart;
    public Transform btnSwitchEnd;
    public Transform btnSwitchNumber;
    public TextMeshProUGUI platformNumber;

    public Transform btnGuardStop;
    public Transform btnLaserClose;

    public Transform btnClimb;

    /// <summary>
    /// Recomputed each Update by playersReachedGoal; OnGUI shows the completed panel while it is
    /// true.
    /// </summary>
    public bool win;

    public int bodyAddedToGoal;

    /// <summary>
    /// addPalyerToGoal does not check for duplicates, so one player can appear here more than once;
    /// playersReachedGoal removes duplicates before counting.
    /// </summary>
    public List<Player> playersInGoal=new List<Player>();
    void Awake()
    {
        // Registers with the manager in Awake, which Unity calls before any Start method.
        InGameManager.GetInstance().addGameControler(this);
    }
    // Start is called before the first frame update
    void Start()
    {
        // All three end-of-mission panels start hidden; OnGUI shows them when the level is won or
        // lost.
        missionCompleted.gameObject.SetActive(false);
        missionFailed.gameObject.SetActive(false);
        retryDialog.gameObject.SetActive(false);

        tutorialLevels = new List<GameObject>();
        for (int i = 0; i < tutorialLevelTopLevel.childCount; i++)
        {
            tutorialLevels.Add(tutorialLevelTopLevel.GetChild(i).gameObject);
        }


        playerPassiveLabels = new List<TextMeshProUGUI>();
        // Find follows this relative path under each button, and a null result means that button
        // adds nothing to the list.
        Transform blackLabel = BlackPlayerBtn.transform.Find("Action/btn/Action/Label_Passive");
        if(blackLabel!=null)
        {
            playerPassiveLabels.Add(blackLabel.GetComponent<TextMeshProUGUI>());
        }
        Transform whiteLabel = WhitePlayerBtn.transform.Find("Action/btn/Action/Label_Passive");
        if (whiteLabel != null)
        {
            playerPassiveLabels.Add(whiteLabel.GetComponent<TextMeshProUGUI>());
        }
        Transform blueLabel = BluePlayerBtn.transform.Find("Action/btn/Action/Label_Passive");
        if (blueLabel != null)
        {
            playerPassiveLabels.Add(blueLabel.GetComponent<TextMeshProUGUI>());
        }
        Transform yellowLabel = YellowPlayerBtn.transform.Find("Action/btn/Action/Label_Passive");
        if (yellowLabel != null)
        {
            playerPassiveLabels.Add(yellowLabel.GetComponent<TextMeshProUGUI>());
        }

        playerPassiveImages = new List<Image>();
        Transform blackBorder = BlackPlayerBtn.transform.Find("Action/btn/Action/border_Passive");
        if (blackBorder != null)
        {
            playerPassiveImages.Add(blackBorder.GetComponent<Image>());
        }
        Transform whiteBorder = WhitePlayerBtn.transform.Find("Action/btn/Action/border_Passive");
        if (whiteBorder != null)
        {
            playerPassiveImages.Add(whiteBorder.GetComponent<Image>());
        }
        Transform blueBorder = BluePlayerBtn.transform.Find("Action/btn/Action/border_Passive");
        if (blueBorder != null)
        {
            playerPassiveImages.Add(blueBorder.GetComponent<Image>());
        }
        Transform yellowBorder = YellowPlayerBtn.transform.Find("Action/btn/Action/border_Passive");
        if (yellowBorder != null)
        {
            playerPassiveImages.Add(yellowBorder.GetComponent<Image>());
        }


    }


    /// <summary>
    /// Checks every objective with no early exit and returns false if any one is unmet, or true
    /// when all pass or the map lists none. Example: NoKill plus AtLeastPlayerSurvive with count 2,
    /// 0 kills and 1 living player in the goal gives false.
    /// </summary>
    public bool mapOjectiveResults(int playersInGoalCount)
    {
        InGameManager ig = InGameManager.GetInstance();
        bool result = true;
        
        foreach(Objective objective in ig.mapMakerWFC.mapObjectives)
        {
            // ReachTheGoal has no case and passes here; playersReachedGoal adds its own test that
            // at least one player is in the goal.
            switch (objective.type)
            {
                case  (int)ObjectiveType.NoDetection :
                    if(ig.gameControler.alertedOnce)
                    {
                        result = false;
                    }
                    break;
                case (int)ObjectiveType.NoKill:
                    if (ig.gameControler.guardsKilled>0)
                    {
                        result = false;
                    }
                    break;
                case (int)ObjectiveType.KillAtLeast:
                    // Example: objective.count 3 with 2 guards killed fails; 3 or more passes.
                    if (ig.gameControler.guardsKilled < objective.count)
                    {
                        result = false;
                    }
                    break;
                case (int)ObjectiveType.AtLeastPlayerSurvive:
                    // playersInGoalCount is the number of distinct living players in the goal, as
                    // counted by playersReachedGoal.
                    if (playersInGoalCount < objective.count)
                    {
                        result = false;
                    }
                    break;
                case (int)ObjectiveType.AtLeastBodyDroped:
                    if (bodyAddedToGoal < objective.count)
                    {
                        result = false;
                    }
                    break;
            }
        }

        return result;
    }

    // Update is called once per frame
    void Update()
    {
        if (!InGameManager.GetInstance().gameStarted())
            return;

        // Example: an alert started at 10 s with a 30 s maximum ends on the first Update after 40
        // s of fixed time.
        if (Time.fixedTime - alertStartTime > alertMaxTime)
        {
            remaining = (alertMaxTime) - (Time.fixedTime - alertStartTime);

            alert = false;
        }
        // This runs after the expiry check, so only an alert still set at this point latches
        // alertedOnce.
        if (alert) {
            alertedOnce = true;
        }
        doSound();
        // The return value is discarded; the call matters because it updates win.
        playersReachedGoal();

    }


    

    /// <summary>
    /// The alert music and the main theme never play together: an alert starts alertTheme1 and
    /// pauses mainTheme, and when it ends alertTheme1 stops and mainTheme resumes from where it was
    /// paused.
    /// </summary>
    void doSound()
    {
        if(alert)
        {
            if(!alertTheme1.isPlaying)
            {
                alertTheme1.Play();
            }
            if(mainTheme.isPlaying)
            {
                mainTheme.Pause();
            }
        }
        else
        {
            if(alertTheme1.isPlaying)
            {
                alertTheme1.Stop();
            }
            if (!mainTheme.isPlaying)
            {
                mainTheme.UnPause();
            }
        }

        if(playPickupSound)
        {
            playPickupSound = false;
            // Stopping first makes a new pickup restart the clip from its beginning when the sound
            // is still playing.
            if(pickupSound.isPlaying)
            {
                pickupSound.Stop();
            }

            pickupSound.Play();
        }

    }
    /// <summary>
    /// Acts only while volume is unassigned: it takes the Vignette from the VolumeManager stack and
    /// the Volume on CameraTransform.
    /// </summary>
    void exctractProfileFromCamera()
    {
        if (volume == null)
        {
            vg = VolumeManager.instance.stack.GetComponent<Vignette>();
            volume = CameraTransform.GetComponent<Volume>();
        }
    }

    /// <summary>
    /// Pulses the red channel of blinkScreenParam between minValue and maxValue, with green and
    /// blue held at 63/255, while alert is set; after an alert it writes white once and clears
    /// blinkScreenNeedUpdate.
    /// </summary>
    void doAllert()
    {
        // Runs at most once per 0.05 s of fixed time, and advances by the time since the last
        // step.
        float elapsed = Time.fixedTime - lastUpdateblinkScreen;
        if (elapsed > .05f)
            lastUpdateblinkScreen = Time.fixedTime;
        else
            return;

        // The colour parameter is created on first use, starting as white.
        if (blinkScreenParam == null)
        {
            blinkScreen = new Color(1, 1, 1);
            blinkScreenParam = new ColorParameter(blinkScreen, true);
        }

        // Example: with variationSpeed 0.05, a 0.1 s step moves currentValue by 0.005; at either
        // bound it is clamped and the direction flips.
        if (increasing)
        {
            currentValue += variationSpeed * elapsed;
            if (currentValue >= maxValue)
            {
                currentValue = maxValue;
                increasing = false;
            }
        }
        else
        {
            currentValue -= variationSpeed * elapsed;
            if (currentValue <= minValue)
            {
                currentValue = minValue;
                increasing = true;
            }
        }

        // On the first pass after an alert ends, this block still writes the pulse and the block
        // below then overwrites it with white.
        if ((alert || blinkScreenNeedUpdate))
        {
            blinkScreen.r = (currentValue);
            blinkScreen.g = (63 / 255f);
            blinkScreen.b = (63 / 255f);

            blinkScreenParam.value = (blinkScreen);
        }
        if (blinkScreenNeedUpdate && !alert)
        {
            Debug.Log("here");
            blinkScreenNeedUpdate = false;
            blinkScreen.r =( 1);
            blinkScreen.g = (1);
            blinkScreen.b = (1 );


            blinkScreenParam.value = (blinkScreen);
        }
    }

    /// <summary>
    /// Calling this during an alert restarts the timer, so the alert lasts alertMaxTime from the
    /// latest call.
    /// </summary>
    public void setAlert()
    {
        alert = true;
        blinkScreenNeedUpdate = true;
        alertStartTime = Time.fixedTime;
    }


    public void callGuards()
    {
        InGameManager.GetInstance().callGuard();
    }
    /// <summary>
    /// Unity can call OnGUI several times per frame, so everything below, including the
    /// updateUiFrequency counter, advances per GUI event rather than per frame.
    /// </summary>
    void OnGUI()
    {

        // The retry runs here, before the started check, so a requested retry is not skipped while
        // the game is not running.
        if (retryGameTrigguer)
        { 
            retryGameTrigguer = false;
            retryGame();
        }
        InGameManager gh = InGameManager.GetInstance();

        gameRunning = gh.gameStarted();
        if (!gh.gameStarted())
            return;

        // Both results are checked each pass; if win is also true, the win block runs second and
        // leaves the completed panel shown and the failed panel hidden.
        if(gh.AllPlayersDied())
        {
            missionFailed.gameObject.SetActive(true);
            retryDialog.gameObject.SetActive(true);
            missionCompleted.gameObject.SetActive(false);
        }

        if(win)
        {
            missionFailed.gameObject.SetActive(false);
            missionCompleted.gameObject.SetActive(true);
            retryDialog.gameObject.SetActive(true);
            InGameManager.GetInstance().levelDone = true;
        }

        doTutorailUI();
        doAlertUI();
        doUiActionsButtons();
        doUiPlayers();
    }

    /// <summary>
    /// Outside training levels nothing changes. In a training level only the panel at
    /// trainingLevelIndex is shown, and only until onCloseTutorial is called.
    /// </summary>
    void doTutorailUI()
    {
        InGameManager gh = InGameManager.GetInstance();
        for (int i = 0; i < tutorialLevels.Count;i++)
        {
            if(gh.isTrainingLevel)
            {
                if (i != gh.trainingLevelIndex)
                {
                    tutorialLevels[i].gameObject.SetActive(false);
                }
                else
                {
                    if (!tutoClosed)
                    {
                        tutorialLevels[i].gameObject.SetActive(true);
                    }
                    else
                    {
                        tutorialLevels[i].gameObject.SetActive(false);
                    }
                }
            }
           
        }
    }
    void doUiPlayers()
    {
        
        updateUiFrequency++;
       
        // Example: the counter reaches 5 on the fifth call, the UI is refreshed and the counter
        // returns to 0; the loading screen is hidden on the first refresh.
        if(updateUiFrequency>4)
        {
            if(canRun)
            {
                RunWalkBtnText.text = "Walk";
            }
            else
            {
                RunWalkBtnText.text = "Run";
            }
            loadingScreen.SetActive(false);
            updateUiFrequency = 0;

            BlackPlayerImage.SetActive(false);
            WhitePlayerImage.SetActive(false);
            BluePlayerImage.SetActive(false);
            YellowPlayerImage.SetActive(false);
            InGameManager gh = InGameManager.GetInstance();
            // Buttons appear in order by player count: with 3 players black, white and blue are
            // shown and yellow is hidden.
            if(gh.allPlayerCount()>=1)
            {
                BlackPlayerBtn.SetActive(true);
            }
            else
            {
                BlackPlayerBtn.SetActive(false);
            }


            if (gh.allPlayerCount() >= 2)
            {
                WhitePlayerBtn.SetActive(true);
            }
            else
            {
                WhitePlayerBtn.SetActive(false);
            }

            if (gh.allPlayerCount() >= 3)
            {
                BluePlayerBtn.SetActive(true);
            }
            else
            {
                BluePlayerBtn.SetActive(false);
            }
            if (gh.allPlayerCount() >= 4)
            {
                YellowPlayerBtn.SetActive(true);
            }
            else
            {
                YellowPlayerBtn.SetActive(false);
            }

            // All four portraits were just hidden, so only the current player's stays on; an index
            // outside 0 to 3 leaves all of them hidden and the name unchanged.
            switch (gh.currentPlayerIndex)
            {
                case 0:
                    BlackPlayerImage.SetActive(true);
                    playerNameText.text = "Code-Black";
                    break;
                case 1:
                    WhitePlayerImage.SetActive(true);
                    playerNameText.text = "Code-White";
                    break;
                case 2:
                    BluePlayerImage.SetActive(true);
                    playerNameText.text = "Code-Blue";
                    break;
                case 3:
                    YellowPlayerImage.SetActive(true);
                    playerNameText.text = "Code-Yellow";
                    break;
            }

            int index = 0;
            // index follows the order of gh.players, so players[i] drives the i-th passive label
            // and border.
            foreach (Player p in gh.players)
            {
                if(p.input.agressive)
                {
                    playerPassiveImages[index].color = Color.red;
                    playerPassiveLabels[index].text = "Agressive";
                }
                else
                {
                    playerPassiveLabels[index].text = "Passive";
                    playerPassiveImages[index].color = Color.green;
                }
                index++;
            }
        }
       
        

    }

    /// <summary>
    /// Each switch button does nothing when the current player has no platformSwitchCtr; otherwise
    /// it sets the matching PlatformStat.
    /// </summary>
    public void onbtnSwitchOn()
    {
        Player player = InGameManager.GetInstance().currentPlayer();
        if(player.platformSwitchCtr!=null)
        {
            player.platformSwitchCtr.setSwitchStat(PlatformStat.On);
        }
        
    }

    public void onbtnSwitchOff()
    {
        Player player = InGameManager.GetInstance().currentPlayer();
        if (player.platformSwitchCtr != null)
        {
            player.platformSwitchCtr.setSwitchStat(PlatformStat.Off);
        }
    }

    public void onbtnSwitchStart()
    {
        Player player = InGameManager.GetInstance().currentPlayer();
        if (player.platformSwitchCtr != null)
        {
            player.platformSwitchCtr.setSwitchStat(PlatformStat.ToStart);
        }
    }

    public void onbtnSwitchEnd()
    {
        Player player = InGameManager.GetInstance().currentPlayer();
        if (player.platformSwitchCtr != null)
        {
            player.platformSwitchCtr.setSwitchStat(PlatformStat.ToEnd);
        }
    }

    /// <summary>
    /// Every action group is hidden first and only the ones that apply are shown again, so a group
    /// stays hidden on any pass where the current player does not qualify.
    /// </summary>
    void doUiActionsButtons()
    {
        btnSwitchEnd.transform.parent.transform.parent.gameObject.SetActive(false);
        btnGuardStop.transform.parent.transform.parent.gameObject.SetActive(false);
        btnLaserClose.transform.parent.transform.parent.gameObject.SetActive(false);
        btnClimb.transform.parent.transform.parent.gameObject.SetActive(false);

        
        Player player = InGameManager.GetInstance().currentPlayer();
        if(player==null)
            return;
        // A dead player returns here with every group and the pickup button hidden.
        if(player.isDead)
        {
           
            pickupBody.SetActive(false);
            return;
        }

        
        if(player.DisplayPickupButton())
        {
            pickupBody.SetActive(true);
            // Carrying a body or picking one up shows Drop; any other state shows Pickup.
            if(player.input.state==PlayerState.Carry || player.input.state == PlayerState.PickingUpBody)
            {
                pickupBodyText.text = "Drop";
            }
            else
            {
                pickupBodyText.text = "Pickup";
            }
        }
        else
        {
            pickupBody.SetActive(false);
        }

        if (player.canClimb())
        {
            btnClimb.transform.parent.transform.parent.gameObject.SetActive(true);
        }
        // The platform group comes first, then laser, then guard stop, so at most one of the three
        // shows; climb is decided on its own.
        if(player.platformSwitchCtr!=null)
        {
            btnSwitchEnd.transform.parent.transform.parent.gameObject.SetActive(true);
            platformNumber.text = "Platform: "+player.platformSwitchCtr.switchCode;

            btnSwitchOn.gameObject.SetActive(false);
            btnSwitchOff.gameObject.SetActive(false);
            btnSwitchStart.gameObject.SetActive(false);
            btnSwitchEnd.gameObject.SetActive(false);
            // Only the button matching currentStat is shown; any other state leaves all four
            // hidden.
            switch(player.platformSwitchCtr.currentStat)
            {
                case PlatformStat.ToStart:
                    btnSwitchStart.gameObject.SetActive(true);
                    break;
                case PlatformStat.ToEnd:
                    btnSwitchEnd.gameObject.SetActive(true);
                    break;
                case PlatformStat.On:
                    btnSwitchOn.gameObject.SetActive(true);
                    break;
                case PlatformStat.Off:
                    btnSwitchOff.gameObject.SetActive(true);
                    break;
                default:
                    break;
            }
        }
        else if (player.input.laserCloser!=null)
        { 
            btnLaserClose.transform.parent.transform.parent.gameObject.SetActive(true);
        }else if(player.input.gunPointGuard!=null)
        {
            btnGuardStop.transform.parent.transform.parent.gameObject.SetActive(true);
        }
    }
    /// <summary>
    /// Shows the remaining alert time to one decimal and pulses the alpha of the BlinkScreen
    /// overlay with the same pulse fields as doAllert.
    /// </summary>
    void doAlertUI()
    {

        if (!InGameManager.GetInstance().gameStarted())
            return;


        if (alert)
        {
            
            // Example: an alert started at 10 s, read at 25.5 s, shows 14.5.
            float timeSpent = Time.fixedTime - alertStartTime;
            float timeLeft =  alertMaxTime-(  timeSpent) ;
            // timeLeft can go negative before Update clears alert, and the text is blank then.
            if (timeLeft >= 0)
            {
                alertText.text = (timeLeft).ToString("0.0");
            }
            else
            {
                alertText.text = "";
            }
        }
        else
        {
            alertText.text = "";
        }


        // The pulse advances at most once per 0.05 s, by the time since its last step, so its
        // speed does not depend on the frame rate; lastUpdateblinkScreen is also written by
        // doAllert.
        float elapsed = Time.fixedTime - lastUpdateblinkScreen;
        if (elapsed > .05f)
            lastUpdateblinkScreen = Time.fixedTime;
        else
            return;

        // The colour is rebuilt on each pulse step with a red tint and alpha 0, and only its alpha
        // changes below.
        blinkScreen = new Color(241 / 255f, 30 / 255f, 30 / 255f,0 ); 

        if (increasing)
        {
            currentValue += variationSpeed * elapsed;
            if (currentValue >= maxValue)
            {
                currentValue = maxValue;
                increasing = false;
            }
        }
        else
        {
            currentValue -= variationSpeed * elapsed;
            if (currentValue <= minValue)
            {
                currentValue = minValue;
                increasing = true;
            }
        }

        if ((alert || blinkScreenNeedUpdate))
        {
            blinkScreen.a = currentValue;
            BlinkScreen.color = blinkScreen;
        }
        // After an alert ends, one pass sets alpha to 0 so the overlay becomes transparent, then
        // the flag is cleared.
        if (blinkScreenNeedUpdate && !alert)
        {
            blinkScreenNeedUpdate = false;
            blinkScreen.a = 0;
            BlinkScreen.color = blinkScreen;
        }
    }

    /// <summary>
    /// Sets a one-shot flag on the current player's input, only while that player holds a guard at
    /// gunpoint.
    /// </summary>
    public void btnStopClicked()
    {
        Player player = InGameManager.GetInstance().currentPlayer();
        if (player.isDead)
            return;
       
        if(player.input.gunPointGuard!=null)
        {
            player.input.btnStopClicked = true;
        }
    }

    /// <summary>
    /// Same rule as btnStopClicked, for the left choice.
    /// </summary>
    public void btnLeftClicked()
    {
        Player player = InGameManager.GetInstance().currentPlayer();
        if (player.isDead)
            return;

        if (player.input.gunPointGuard != null)
        {
            player.input.btnLeftClicked = true;
        }
    }

    /// <summary>
    /// Same rule as btnStopClicked, for the right choice.
    /// </summary>
    public void btnRightClicked()
    {
        Player player = InGameManager.GetInstance().currentPlayer();
        if (player.isDead)
            return;

        if (player.input.gunPointGuard != null)
        {
            player.input.btnRightClicked = true;
        }
    }

    /// <summary>
    /// Sets the close request only while the current player's input has a laserCloser.
    /// </summary>
    public void btnLaserCloseClicked()
    {
        Player player = InGameManager.GetInstance().currentPlayer();
        if (player.isDead)
            return;

        if (player.input.laserCloser != null)
        {
            player.input.btnCloseLaser = true;
        }
    }

    /// <summary>
    /// A tap during a climb does nothing; a climb starts only when none is in progress.
    /// </summary>
    public void onBtnClimbClicked()
    {
        Player player = InGameManager.GetInstance().currentPlayer();
        if (player.isDead)
            return;

        if (!player.input.isClimbing)
        {
            player.input.startClimb();
        }
    }
    public void switchToBlackPlayer()
    {
        InGameManager.GetInstance().switchToBlackPlayer();
    }

    /// <summary>
    /// Flips aggressive mode for the player in slot 0, the black slot; doUiPlayers shows the change
    /// on its next refresh.
    /// </summary>
    public void toggleBlackPlayerPassive()
    {
        List<Player> players = InGameManager.GetInstance().players;
        players[0].input.agressive = !players[0].input.agressive;

    }
    public void switchToWhitePlayer()
    {
        InGameManager.GetInstance().switchToWhitePlayer();
    }

    /// <summary>
    /// Same toggle for slot 1, the white slot.
    /// </summary>
    public void toggleWhitePlayerPassive()
    {
        List<Player> players = InGameManager.GetInstance().players;
        players[1].input.agressive = !players[1].input.agressive;

    }

    public void switchToBluePlayer()
    {
        InGameManager.GetInstance().switchToBluePlayer();
    }

    /// <summary>
    /// Same toggle for slot 2, the blue slot.
    /// </summary>
    public void toggleBluePlayerPassive()
    {
        List<Player> players = InGameManager.GetInstance().players;
        players[2].input.agressive = !players[2].input.agressive;

    }

    public void switchToYellowPlayer()
    {
        InGameManager.GetInstance().switchToYellowPlayer();
    }

    /// <summary>
    /// Same toggle for slot 3, the yellow slot.
    /// </summary>
    public void toggleYellowPlayerPassive()
    {
        List<Player> players = InGameManager.GetInstance().players;
        players[3].input.agressive = !players[3].input.agressive;

    }

    public void addPalyerToGoal(Player p)
    {
        playersInGoal.Add(p);
    }

    /// <summary>
    /// List.Remove takes out one occurrence, so a player added twice stays listed once.
    /// </summary>
    public void removePalyerToGoal(Player p)
    {
        if(playersInGoal.Contains(p))
        {
            playersInGoal.Remove(p);
        }
    }

    /// <summary>
    /// Counts distinct living players in playersInGoal and sets win only when every objective
    /// passes and that count is above zero. Example: one living player listed twice gives count 1.
    /// </summary>
    public bool playersReachedGoal()
    {
        List<Player> playersNoDuplicates = new List<Player>();
        foreach (Player p in playersInGoal)
        {
            if (!playersNoDuplicates.Contains(p))
            {
               playersNoDuplicates.Add(p);
            }
        }
        int count = 0;
        foreach (Player p in playersNoDuplicates)
        {
            if (!p.isDead)
            {
                count++;
            }
        }

        win = mapOjectiveResults(count);
       
        if (win && (count>0) )
        {
            return win;
        }
        win = false;
        return win;

    }

    /// <summary>
    /// Resets the alert, counters, win state, panels and goal list before asking the manager to
    /// restart, and puts alertMaxTime back to 30.
    /// </summary>
    private void retryGame()
    {
        InGameManager.GetInstance().levelDone = false;
        bodyAddedToGoal = 0;
        alert = false;
        alertedOnce = false;
        guardsKilled = 0;
        alertStartTime = 0f;
        alertMaxTime = 30f;
        remaining = 0f;
        win = false;
        missionCompleted.gameObject.SetActive(false);
        missionFailed.gameObject.SetActive(false);
        retryDialog.gameObject.SetActive(false);
        // The list is rebuilt from the current children of tutorialLevelTopLevel.
        tutorialLevels = new List<GameObject>();
        for (int i = 0; i < tutorialLevelTopLevel.childCount; i++)
        {
            tutorialLevels.Add(tutorialLevelTopLevel.GetChild(i).gameObject);
        }
        playersInGoal.Clear();
        InGameManager.GetInstance().gameRetry();
    }

    public void OnRetryClicked()
    {
        retryGameTrigguer =true;
    }

    public void OnExitClicked()
    {
        InGameManager.GetInstance().LoadMainMenue();
    }

    public void OnNextWeopenClicked()
    {
        Debug.Log("next weopen");
        Player player = InGameManager.GetInstance().currentPlayer();
        if (player == null || player.isDead)
        {
            
            return;
        }

        player.input.doSwitchWeopen();
    }

    public void onCloseTutorial()
    {
        tutoClosed = true;
    }

    public void onToggleCanRun()
    {
        canRun = !canRun;
    }

    /// <summary>
    /// Does nothing without a living current player; otherwise the input code decides between
    /// pickup and drop.
    /// </summary>
    public void onPlayerPickupDrop()
    {
        Debug.Log("onPlayerPickupDrop");
        Player player = InGameManager.GetInstance().currentPlayer();
        if (player == null || player.isDead)
        {

            return;
        }

        player.input.pickUpDropBody();
    }

    /// <summary>
    /// Each call counts one body, and the total is checked by the AtLeastBodyDroped objective.
    /// </summary>
    public void addBodyToGoal()
    {
        bodyAddedToGoal++;
    }
}
