/*
 * Serves as one shared game-state hub reached through the lazily created GetInstance singleton.
 * Callers register players, guards, pickups, end goals, platforms, security cameras and guard
 * paths through the add methods, and the manager later walks these registries to answer queries,
 * reset a level in gameRetry or empty the object lists in LoadMainMenue. UI handlers call the
 * action and selection methods, which forward to the selected Humain, the camera or the map maker.
 * Several methods dereference m_MapLoader, m_Camera, mapMakerWFC or gameControler, so those must
 * be assigned before the matching calls.
 */
using System.Collections.Generic;
using UnityEngine;

public class InGameManager
{
    public enum GameMode
    {
        None,
        Play,
        Make
    }

    /// <summary>
    /// Starts in Play; only the two Switch methods change it.
    /// </summary>
    public GameMode currentplayMode = GameMode.Play;

    public List<Player> players;
    public List<EvilGard> gards;
    /// <summary>
    /// -1 means no current player; currentPlayer returns null in that state and otherwise indexes
    /// players directly, so the value must stay below players.Count.
    /// </summary>
    public int currentPlayerIndex = -1;
    public float CameraZoomOut = 5f;
    public float MaxZoomOut = 5.0f;
    public Vector3 lastMapClicked;
    public bool isLastMapClicked;
    public cameraFollow camera_follow;
    /// <summary>
    /// Filled by addPlatform and searched by PlatformCode in the find methods.
    /// </summary>
    List<PlatformMoveCtr> platforms = new List<PlatformMoveCtr>();

    #region inbuild functions
    private static InGameManager m_Instance = null;
    private Transform bubleContainer;
    public MapMakerWFC mapMakerWFC { get; set; }
    public GameControler gameControler;
    public bool levelDone = false;
    public bool isTrainingLevel = false;
    public int trainingLevelIndex = -1;
    private List<SecurityCamera> securityCameras;
    /// <summary>
    /// Private, so GetInstance is the only way to obtain the manager; it also sets a 60 fps target
    /// and starts in construction mode with no human selected.
    /// </summary>
    private InGameManager()
    {
        m_currentHumain = null;
        constructionMode = true;
        Application.targetFrameRate = 60;
        Debug.Log("go full res");
        players = new List<Player>();
        gards = new List<EvilGard>();
        pickups = new List<WeaponPickup>();
        endGoals = new List<EndGoal>();
        platforms = new List<PlatformMoveCtr>();
        securityCameras = new List<SecurityCamera>();
        currentPlayerIndex = -1;
    }


    public static InGameManager GetInstance()
    {
        // Created on first request and reused afterwards; LoadMainMenue replaces its lists but
        // keeps the same instance.
        if (m_Instance == null)
        {
            m_Instance = new InGameManager();
        }
        return m_Instance;
    }
    public void addBubbleContainer(Transform t)
    {
        bubleContainer = t;
    }
    public Transform getBubbleContainer()
    {
        return bubleContainer;
    }
    #endregion
    #region UserInput
    public bool constructionMode { get; set; }
    public MapLoader m_MapLoader { get; set; }
    public InGameMainCamera m_Camera { get; set; }
    public bool UI_AboutToInteract { get; set; }
    public bool Ui_LeftScreenScroll { get; set; }
    public bool Ui_RightScreenScroll { get; set; }
    public bool Ui_TopScreenScroll { get; set; }
    public bool Ui_BottomScreenScroll { get; set; }
    public Humain m_currentHumain { get; set; }

    public void standAction()
    {
        // Each action method does nothing when no human is selected and otherwise passes the
        // request to the selected human.
        if (m_currentHumain)
        {
            m_currentHumain.addStandTask();
        }
    }
    public void StopAction()
    {
        if (m_currentHumain)
        {
            m_currentHumain.addStopTask();
        }
    }
    public void LookAction()
    {
        if (m_currentHumain)
        {
            m_currentHumain.addLookTask();
        }
    }
    public void CrouchAction()
    {
        if (m_currentHumain)
        {
            m_currentHumain.addCrouchTask();
        }
    }

    public void walkAction()
    {
        if (m_currentHumain)
        {
            m_currentHumain.AddWalkAction();
        }
    }

    public void playerSelected(int index)
    {
        // The index refers to MapLoader's players array, not to the players list of this class.
        Humain p = m_MapLoader.players[index];
        playerSelected(p);
    }
    #endregion

    public void addGard(EvilGard gard)
    {
        Debug.Log("addings gard");
        gards.Add(gard);
        Debug.Log("done addings gard");
    }
    public void addGameControler(GameControler value)
    {
        this.gameControler = value;
    }

    public void callGuard()
    {
        // Uses the index-based current player, so nothing happens before any player is added.
        Player p = currentPlayer();
        if (p != null)
        {
            p.callGuard();
        }
    }

    public List<EvilGard> allEvilGard()
    {
        return gards;
    }
    public void addPalyer(Player p)
    {
        Debug.Log("adding player " + p.name);
        players.Add(p);
        // Every added player resets the selection to the first player.
        currentPlayerIndex = 0;
        Debug.Log("done addings addPalyer");
    }

    public void removeSmokeGrenadFromAllPlayers(grenad gd)
    {
        foreach(Player p in players)
        {
            p.removeSmokeGrenad(gd);
        }
    }

    public Player currentPlayer()
    {
        if(currentPlayerIndex < 0)
        {
            return null;
        }
        return players[currentPlayerIndex];
    }
    public List<Player> allPlayer()
    {
        return players;
    }

    public int allPlayerCount()
    {
        return players.Count;
    }

    public void playerSelected(Humain selected)
    {
        // The camera is pointed at the human even when it is already selected, so selecting it
        // again refocuses the view; only the deselect and select steps are skipped.
        m_Camera.followHumain(selected.transform);
        if (selected == m_currentHumain)
        {
            return;
        }
        if (m_currentHumain)
        {
            m_currentHumain.deSelect();
        }
        selected.selected();
        m_Camera.followHumain(selected.transform);
        m_currentHumain = selected;
    }

    public void playerExceuteUIActionToggled(int index, bool flag)
    {
        m_MapLoader.players[index].enableActions(flag);
    }

    public Vector3 scrollScreen()
    {
        Vector3 toReturn = Vector3.zero;
        // The else-if chain lets only one direction through, with priority left, right, top,
        // bottom. Example: left and top both set gives (-1, 0, 0), never a diagonal.
        if (Ui_LeftScreenScroll)
        {
            toReturn += new Vector3(-1f, 0f, 0f);
        }
        else if (Ui_RightScreenScroll)
        {
            toReturn += new Vector3(1f, 0f, 0f);
        }
        else if (Ui_TopScreenScroll)
        {
            toReturn += new Vector3(0f, 0f, 1f);
        }
        else if (Ui_BottomScreenScroll)
        {
            toReturn += new Vector3(0f, 0f, -1f);
        }

        return toReturn;
    }
    public void SwitchToMakeMode()
    {
        currentplayMode = GameMode.Make;
    }

    public void SwitchToPlayMode()
    {
        currentplayMode = GameMode.Play;
    }

    public GameMode CurrentPlayMode()
    {
        return currentplayMode;
    }
    public void mouseMapClicked(Vector3 postion)
    {
        // Requires mapMakerWFC to be set; the false flag is passed unchanged to mapClicked.
        mapMakerWFC.mapClicked(postion, false);

    }
    public Transform GetMapLastObject()
    {
        if(mapMakerWFC == null)
        {
            return null;
        }
        return null;
    }
    
    public bool gameStarted()
    {
        // A finished level reports not started; otherwise the map maker must exist and report its
        // map as loaded.
        if (levelDone) return false;
        if(mapMakerWFC != null)
        {
            if(mapMakerWFC.mapLoaded)
            {
                return true;
            }
        }
        return false;

    }
    public bool AllPlayersDied()
    {
        // Also returns true for an empty player list, since no living player is found.
        foreach(Player p in players)
        {
            if(!p.isDead)
            {
                return false;
            }
        }
        return true;
    }
    public void addPlatform(PlatformMoveCtr platformMoveCtr)
    {
        platforms.Add(platformMoveCtr);
    }

    public List<PlatformMoveCtr> findPlatformsByCode(int code)
    {
        List<PlatformMoveCtr> toReturn = new List<PlatformMoveCtr>();
        foreach(PlatformMoveCtr platform in platforms)
        {
            if(platform.PlatformCode == code)
            {
                toReturn.Add(platform);
            }
        }
        return toReturn;
    }

    /// <summary>
    /// Same filter as findPlatformsByCode but stops at the first match in registration order, so
    /// the list holds zero or one platform.
    /// </summary>
    public List<PlatformMoveCtr> findOnePlatformsByCode(int code)
    {
        List<PlatformMoveCtr> toReturn = new List<PlatformMoveCtr>();
        foreach (PlatformMoveCtr platform in platforms)
        {
            if (platform.PlatformCode == code)
            {
                toReturn.Add(platform);
                break;
            }
        }
        return toReturn;
    }

    #region player_selecting
    public void switchToBlackPlayer()
    {
        // Each switch method selects a fixed slot only when that many players are registered;
        // otherwise the selection is left unchanged. Example: with two players, switchToBluePlayer
        // does nothing.
        if(players.Count >= 1)
        {
            currentPlayerIndex = 0;
        }
    }

    public void switchToWhitePlayer()
    {
        if (players.Count >= 2)
        {
            currentPlayerIndex = 1;
        }
    }

    public void switchToBluePlayer()
    {
        if (players.Count >= 3)
        {
            currentPlayerIndex = 2;
        }
    }

    public void switchToYellowPlayer()
    {
        if (players.Count >= 4)
        {
            currentPlayerIndex = 3;
        }
    }
    #endregion

    public void addPalyerToGoal(Player p)
    {
        // The goal methods forward to gameControler, which addGameControler must have set.
        gameControler.addPalyerToGoal(p);
    }

    public void addBodyToGoal()
    {
        gameControler.addBodyToGoal();
    }

    public void removePalyerToGoal(Player p)
    {
        gameControler.removePalyerToGoal(p);
    }

    public void LoadMainMenue()
    {
        // The map is unloaded before the reference is dropped; the object lists are then replaced
        // with empty ones so the next scene's objects can register afresh before scene 0 loads.
        if (mapMakerWFC != null)
        {
            mapMakerWFC.unloadMap();
            mapMakerWFC = null;
        }
        players = new List<Player>();
        gards = new List<EvilGard>();
        pickups = new List<WeaponPickup>();
        endGoals = new List<EndGoal>();
        platforms = new List<PlatformMoveCtr>();
        securityCameras = new List<SecurityCamera>();
        m_currentHumain = null;
        currentPlayerIndex = -1;
        levelDone = false;
        isTrainingLevel = false;
        Application.LoadLevel(0);
    }

    public void loadTrainingLevel(int index)
    {
        // Records the training level and replaces only the guard path dictionary before loading
        // scene 1; the other registries are kept.
        isTrainingLevel = true;
        trainingLevelIndex = index;
        mapGuardPaths = new Dictionary<string, MapPathId>();
        Application.LoadLevel(1);
    }

    public void gameRetry()
    {
        // Clears the level flag, then asks every registered end goal, pickup, camera, player and
        // guard, in that order, to reset itself.
        levelDone = false;
        foreach(EndGoal eg in endGoals)
        {
            eg.gameRetry();
        }

        foreach(WeaponPickup pk in pickups)
        {
            pk.gameRetry();
        }

        foreach(SecurityCamera sc in securityCameras)
        {
            sc.gameRetry();
        }

        foreach(Player pl in players)
        {
            pl.gameRetry();
        }

        foreach(EvilGard eg in gards)
        {
            eg.gameRetry();
        }
    }


    private List<EndGoal> endGoals = new List<EndGoal>();
    private List<WeaponPickup> pickups = new List<WeaponPickup>();
    public void addEndGoal(EndGoal endGoal)
    {
        endGoals.Add(endGoal);
    }
    public void addPickup(WeaponPickup weaponPickup)
    {
        pickups.Add(weaponPickup);
    }

    public void addSecurityCamera(SecurityCamera securityCamera)
    {
        securityCameras.Add(securityCamera);
    }

    public int playersAliveCount()
    {
        int result = 0;
        foreach(Player p in players)
        {
            if(!p.isDead)
            {
                result++;
            }
        }
        return result;
    }

    public int playersDropedCount()
    {
        // The count of bodies delivered is tracked by gameControler, not by this class.
        return gameControler.bodyAddedToGoal;
    }

    /// <summary>
    /// Keyed by path id; addGuardPath overwrites an existing entry with the same id.
    /// </summary>
    public Dictionary<string, MapPathId> mapGuardPaths = new Dictionary<string, MapPathId>();
    public void addGuardPath(MapPathId mapPathId, string pathId)
    {
        mapGuardPaths[pathId] = mapPathId;
    }


    public List<Vector3> getMapPaths(string pathId)
    {
        // An unknown id yields a new empty list instead of an exception.
        if (mapGuardPaths.ContainsKey(pathId))
        {
            return mapGuardPaths[pathId].getPathing();
        }
        else
        {
            return new List<Vector3>();
        }
    }

    /// <summary>
    /// Raw point lists per path id, set by addGuardPathsFromMap with the same overwrite rule.
    /// </summary>
    public Dictionary<string, List<Vector3>> guardPathsFromMap = new Dictionary<string, List<Vector3>>();

    public void addGuardPathsFromMap(List<Vector3> list, string pathId)
    {
        guardPathsFromMap[pathId] = list;
    }

    public List<Vector3> getGuardPathsFromMap(string pathId)
    {
        if (guardPathsFromMap.ContainsKey(pathId))
        {
            // Returns the stored list itself, so a caller that modifies it changes the stored
            // path.
            return guardPathsFromMap[pathId];
        }
        else
        {
            return new List<Vector3>();
        }
    }


}
