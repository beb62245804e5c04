/*
 * Builds a playable level from a JSON level description, and can also write that description from
 * a level laid out in the scene. When the generated flag is set, Update walks the children of
 * Level{levelToWrite} under staticMap and turns them into number lists on a MapStruct: blocks,
 * ramps, start points, guards, cameras, pickups, laser walls, platforms, switches and objectives.
 * It writes the result as JSON to training{n}.txt in the streaming assets folder. Loading is split
 * in two: androidLoadMap fetches the text into mapData, then Update calls continueLoadingMap,
 * which fills the shared CellData grid, gives each static block its faces through
 * collapseStaticBlock, spawns everything else and sets mapLoaded. findCell and mapClicked read and
 * edit that same grid.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using static CityWFC;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;
using Random = System.Random;

public class MapMakerWFC : MonoBehaviour
{
    /// <summary>
    /// Chooses which model lists getPlayerSkin and getSoldierSkin draw from.
    /// </summary>
    public bool isPayedGame = true;
    /// <summary>
    /// These limits are shared by every instance. Start sizes the grid from them, and findCell and
    /// the neighbour tests in collapseStaticBlock treat them as exclusive upper bounds, so valid
    /// indices run 0..499 in x and z and 0..29 in y.
    /// </summary>
    public static int maxX = 500;
    public static int maxZ = 500;
    public static int maxY = 30;

    /// <summary>
    /// The grid is indexed [x, y, z], with height as the middle index, and a null entry means an
    /// empty cell. Loaded static blocks sit at their integer world position, while cells placed
    /// through generateMapObj sit at five times their x and z.
    /// </summary>
    private CellData[,,] map;
    /// <summary>
    /// Picks both the scene child Level{n} that Update exports and the training{n}.txt file written
    /// by export. That file is also the one read outside training levels. continueLoadingMap
    /// additionally tests it against 7 to turn the camera.
    /// </summary>
    public int levelToWrite;
    /// <summary>
    /// Tile prefabs indexed by the codes CityWFC returns; generateMapObj instantiates
    /// Prefabs[index], so every code handed to it must be a valid index here.
    /// </summary>
    public GameObject[] Prefabs;
    /// <summary>
    /// One-shot request: when it is true, the next Update exports the level and sets it back to
    /// false.
    /// </summary>
    public bool generated;
    /// <summary>
    /// One-shot load request. Start and Update clear it before starting androidLoadMap, so each
    /// request starts one fetch.
    /// </summary>
    public bool loadGenerated;
    /// <summary>
    /// Parent of the block containers and ramp instances that continueLoadingMap builds.
    /// </summary>
    public Transform staticMapContainer;
    public GameObject staticBlock;
    /// <summary>
    /// Holds the authored Level{n} children that export reads. It is deactivated at the end of a
    /// load, leaving only the built copy active.
    /// </summary>
    public Transform staticMap;

    /// <summary>
    /// Face tiles for collapseStaticBlock, picked by how many of a face's four edge neighbours are
    /// joined blocks. Only element 0 of each list is read, plus FourSides[1] in the final else
    /// branches.
    /// </summary>
    public List<GameObject> OneSide;
    public List<GameObject> TwoSideOposite;
    public List<GameObject> TwoSideCorner;
    public List<GameObject> ThreeSides;
    public List<GameObject> FourSides;

    /// <summary>
    /// NoSides[0] is also used for every bottom face, whatever lies below. Ramps[0] is the prefab
    /// for every loaded ramp.
    /// </summary>
    public List<GameObject> NoSides;
    public List<GameObject> Ramps;
    public List<GameObject> playerModels;
    /// <summary>
    /// Used only when isPayedGame is true; an index past the end of either list falls back to
    /// element 0.
    /// </summary>
    public List<GameObject> payedDefaultModels;
    public List<GameObject> payedDefaultGuardsModels;

    public GameObject defaultPayedSkin;
    public GameObject guardModel;

    private Random rnd = new Random();

    /// <summary>
    /// Prefabs that continueLoadingMap spawns, one copy per entry of the matching MapStruct list.
    /// Each copy is added to objectToRemainInMemory.
    /// </summary>
    public GameObject playerStartPositionEffect;
    public GameObject endGoalContainer;
    public GameObject dropBodyContainer;
    public GameObject cameraContainer;
    public GameObject grenadeContainer;
    public GameObject KnifeContainer;
    public GameObject GunContainer;
    public GameObject RiffleContainer;
    public GameObject LaserContainer;
    public GameObject PlatformContainer;
    public GameObject PlatformSwitchContainer;


    /// <summary>
    /// Set to true only at the end of continueLoadingMap and reset when a load starts from Update.
    /// Together with readyToMarkLoaded it makes the build run once per fetch.
    /// </summary>
    public bool mapLoaded = false;
    /// <summary>
    /// Tips text taken from the loaded file; it is cleared when a fetch starts.
    /// </summary>
    public string currentTipsMsg = ""; 
    /// <summary>
    /// Raised by androidLoadMap once the text is in mapData. While it is true and mapLoaded is
    /// false, Update calls continueLoadingMap.
    /// </summary>
    private bool readyToMarkLoaded = false;
    /// <summary>
    /// Raw JSON handed from the fetch coroutine to continueLoadingMap.
    /// </summary>
    private string mapData = "";

    /// <summary>
    /// Rebuilt as a new list on each load from the file's objectives, so it stays empty when the
    /// file has none.
    /// </summary>
    public List<Objective> mapObjectives;

    /// <summary>
    /// Runtime objects spawned by a load. They are destroyed at the start of the next load and by
    /// unloadMap.
    /// </summary>
    public List<GameObject> objectToRemainInMemory;
    /// <summary>
    /// Allocates the full grid before anything can call findCell: 500 x 30 x 500 references with
    /// the default limits. It also registers this component with InGameManager and, if a load was
    /// requested in the inspector, starts the fetch at once.
    /// </summary>
    private void Start()
    {
        objectToRemainInMemory = new List<GameObject>();
        map = new CellData[maxX, maxY, maxZ];
        InGameManager.GetInstance().mapMakerWFC = this;
        mapLoaded = false;
        if (loadGenerated)
        {
             // Cleared before the coroutine starts so that the first Update does not start a
             // second fetch for the same request.
             loadGenerated = false;
             StartCoroutine(androidLoadMap());
        }
    }

    /// <summary>
    /// Maps a world position to its grid cell. It returns null when there is no grid, when the
    /// rounded index lies outside the limits, or when the cell is empty. It uses unscaled
    /// coordinates, which match the integer positions of loaded static blocks.
    /// </summary>
    public CellData findCell(Vector3 position,bool correctCoords = true,bool printDebug=false)
    {
        if (map == null)
        {
            Debug.Log(" no map");
            return null;
        }

        if (printDebug)
        {
            Debug.Log("float pos" + position);
        }

        float xF = position.x;
        float yF = position.y;
        float zF = position.z;

        int xI = (int)xF;
        int yI = (int)yF;
        int zI = (int)zF;

        if (printDebug)
        {
            Debug.Log("int pos" + xI + "," + yI + "," + zI);
        }

        // The int casts cut toward zero; this step turns that into rounding to the nearest whole
        // number. For example, x 3.6 becomes 3, then 4, while 3.4 stays 3. x -0.6 becomes 0, then
        // -1, and is then rejected as out of range. A negative half such as -2.5 stays at -2
        // because the test is strictly below -0.5. Without correctCoords, 3.9 stays 3.
        if (correctCoords)
        {
            if (xF - xI >= 0.5f)
            {
                xI++;
            }
            else if (xF - xI < -0.5f)
            {
                xI--;
            }

            if (yF - yI >= 0.5f)
            {
                yI++;
            }
            else if (yF - yI < -0.5f)
            {
                yI--;
            }

            if (zF - zI >= 0.5f)
            {
                zI++;
            }
            else if (zF - zI < -0.5f)
            {
                zI--;
            }
        }

        if (printDebug)
        {
            Debug.Log("corrected int pos" + xI + "," + yI + "," + zI);
        }



        // Upper bounds are exclusive, so x 500 already lies outside; any index that is negative
        // after rounding is also rejected here.
        if (xI >= 0 && yI >= 0 && zI >= 0 && xI < maxX && yI < maxY && zI < maxZ)
        {
            if (map[xI, yI, zI] != null)
            {
                return map[xI, yI, zI];
            }
            else
            {
                return null;
            }

        }
        else
        {
            if (printDebug)
            {
                Debug.Log("not good");
            }

            return null;
        }
    }

    /// <summary>
    /// Fills a cell with the prefab at Prefabs[index] and records the index as the cell's
    /// CityMapConstants code. The position uses a spacing of 5 in x and z and 1 in y, so cell (2,
    /// 0, 3) lands at (10, 0, 15). The instance is parented under this component's transform.
    /// </summary>
    private void generateMapObj(ref CellData cell, int index, int x, int y, int z, string updated = null)
    {
        cell.currentObjCode = (CityMapConstants)index;
        cell.gObj = GameObject.Instantiate(Prefabs[index]);
        cell.gObj.transform.position = new Vector3(x * 5, y, z * 5);
        cell.gObj.SetActive(true);
        cell.gObj.transform.parent = this.transform;
    }

    /// <summary>
    /// Places a water block in the clicked cell of generateMapObj's grid (x and z step 5), then
    /// re-tiles the four neighbours whose tile changed. Clicking a filled cell re-tiles it. Only
    /// the placing case exists: the one caller passes remove = false.
    /// </summary>
    public void mapClicked(Vector3 position, bool remove)
    {
        // Undoes generateMapObj's spacing: x 12.6 divides to 2.52 and rounds to 3, while y is only
        // cut to an int, so 1.9 becomes 1.
        int x = Mathf.RoundToInt(position.x / 5);
        int y = (int)position.y;
        int z = Mathf.RoundToInt(position.z / 5);

        // An empty cell gets a new CellData. A filled cell has its old instance destroyed, so the
        // new tile replaces it instead of being added next to it.
        if (map[x, y, z] == null)
        {
            map[x, y, z] = new CellData();
        }
        else if (map[x, y, z].gObj != null)
        {
            Destroy(map[x, y, z].gObj);
        }
        // CityWFC chooses the tile index for a water block at this cell, and receives the whole
        // grid by reference.
        int index = CityWFC.getSpecificBlockType(ref map, new Vector3Int(x, y, z), CityMapGenericConstants.waterBlock);
        generateMapObj(ref map[x, y, z], index, x, y, z);

        // Only the four neighbours at the same height, in x and z, are rechecked; cells above and
        // below keep their tiles.
        int[,] neighbors = { { x - 1, z }, { x + 1, z }, { x, z - 1 }, { x, z + 1 } };
        for (int i = 0; i < 4; i++)
        {
            int nx = neighbors[i, 0];
            int nz = neighbors[i, 1];
            // -1 also stands for empty or off-grid cells, which are left alone.
            int code = CityWFC.updatedNeighbor(ref map, nx, y, nz);
            if (code != -1)
            {
                Destroy(map[nx, y, nz].gObj);
                generateMapObj(ref map[nx, y, nz], code, nx, y, nz);
            }
        }
    }

    public void randomGenerator()
    {
        return;
    }
    // Update is called once per frame
    void Update()
    {
        // Looked up every frame but used only by the export branch below. If no
        // Level{levelToWrite} child exists, it is null.
        Transform levelSource = staticMap.Find($"Level{levelToWrite}");

        #region write map to file

        // Export: each direct child of the level goes to the first name test it passes, in the
        // order below, so a name containing two keys lands in the earlier branch. Most positions
        // are cut to int by casts, so 2.7 becomes 2 and -0.5 becomes 0. Guards and cameras keep
        // float positions.
        if (generated)
        {
            // Every exported file gets this same fixed tips text, which a later load puts into
            // currentTipsMsg.
            string tip = "Fulfill all Mission Objectives bellow";
            generated = false;
            MapStruct mapstruct = new MapStruct();
            mapstruct.tips = tip;
            for (int i = 0; i < levelSource.childCount; i++)
            {
                Transform levelChild = levelSource.GetChild(i);
                // Blocks and ramps are grandchildren held inside StaticBlock groups, sorted by
                // 'blue' or 'Ramp' in their names; other children of a group are not exported.
                if (levelChild.name.Contains("StaticBlock"))
                {
                    for (int j = 0; j < levelChild.childCount; j++)
                    {
                        Transform child = levelChild.GetChild(j);
                        if (child.name.Contains("blue"))
                        {
                            // Block entries are [x, y, z] as truncated integers.
                            Vector3 pos = child.transform.position;
                            List<int> arr = new List<int>();
                            arr.Add((int)pos.x);
                            arr.Add((int)pos.y);
                            arr.Add((int)pos.z);
                            mapstruct.staticBLocks.Add(arr);

                        }
                        else if (child.name.Contains("Ramp"))
                        {
                            // Ramp entries are [x, y, z, yaw], with the yaw cut to whole degrees.
                            Vector3 pos = child.transform.position;
                            List<int> arr = new List<int>();
                            arr.Add((int)pos.x);
                            arr.Add((int)pos.y);
                            arr.Add((int)pos.z);
                            arr.Add((int)child.transform.eulerAngles.y);
                            mapstruct.staticRamps.Add(arr);
                        }
                    }
                }
                else if (levelChild.name.Contains("StartContainer"))
                {
                    // Start points are [x, y, z]; the load spawns at most four of them.
                    Vector3 pos = levelChild.transform.position;
                    List<int> arr = new List<int>();
                    arr.Add((int)pos.x);
                    arr.Add((int)pos.y);
                    arr.Add((int)pos.z);
                    mapstruct.players.Add(arr);
                }
                else if (levelChild.name.Contains("EndContainer"))
                {
                    Vector3 pos = levelChild.transform.position;
                    List<int> arr = new List<int>();
                    arr.Add((int)pos.x);
                    arr.Add((int)pos.y);
                    arr.Add((int)pos.z);
                    mapstruct.endGoal.Add(arr);
                }
                else if (levelChild.name.Contains("DropContainer"))
                {
                    Vector3 pos = levelChild.transform.position;
                    List<int> arr = new List<int>();
                    arr.Add((int)pos.x);
                    arr.Add((int)pos.y);
                    arr.Add((int)pos.z);
                    mapstruct.dropBodyGoal.Add(arr);
                }
                else if (levelChild.name.Contains("Guard"))
                {
                    // Guard entries are floats: [x, y, z, yaw, colour code, loop flag 1 or 0]. The
                    // guard's path id is added to guardsPathIds at the same index, which is how
                    // the load pairs each guard with its path again.
                    Vector3 pos = levelChild.transform.position;
                    List<float> arr = new List<float>();
                    arr.Add(pos.x);
                    arr.Add(pos.y);
                    arr.Add(pos.z);
                    arr.Add(levelChild.transform.eulerAngles.y);
                    EvilGard evilGard = levelChild.GetComponent<EvilGard>();
                    arr.Add((int)evilGard.soldiersColor);
                    if (evilGard.loopPatrol)
                    {
                        arr.Add(1);
                    }
                    else
                    {
                        arr.Add(0);
                    }

                    mapstruct.guards.Add(arr);
                    mapstruct.guardsPathIds.Add(evilGard.mapPathId);
                }
                else if (levelChild.name.Contains("SecurityCamera"))
                {
                    // Camera entries are floats [x, y, z, yaw].
                    Vector3 pos = levelChild.transform.position;
                    List<float> arr = new List<float>();
                    arr.Add(pos.x);
                    arr.Add(pos.y);
                    arr.Add(pos.z);
                    arr.Add(levelChild.transform.eulerAngles.y);
                    mapstruct.cameras.Add(arr);
                }
                else if (levelChild.name.Contains("GrenadeContainer"))
                {
                    // Each pickup is [x, y, z, PickupType code]; the switch in continueLoadingMap
                    // maps the code back to its container prefab.
                    Vector3 pos = levelChild.transform.position;
                    List<int> arr = new List<int>();
                    arr.Add((int)pos.x);
                    arr.Add((int)pos.y);
                    arr.Add((int)pos.z);
                    arr.Add((int)PickupType.grenade);
                    mapstruct.weaponsPickup.Add(arr);
                }
                else if (levelChild.name.Contains("KnifeContainer"))
                {
                    Vector3 pos = levelChild.transform.position;
                    List<int> arr = new List<int>();
                    arr.Add((int)pos.x);
                    arr.Add((int)pos.y);
                    arr.Add((int)pos.z);
                    arr.Add((int)PickupType.knife);
                    mapstruct.weaponsPickup.Add(arr);
                }
                else if (levelChild.name.Contains("RiffleContainer"))
                {
                    Vector3 pos = levelChild.transform.position;
                    List<int> arr = new List<int>();
                    arr.Add((int)pos.x);
                    arr.Add((int)pos.y);
                    arr.Add((int)pos.z);
                    arr.Add((int)PickupType.riffle);
                    mapstruct.weaponsPickup.Add(arr);
                }
                else if (levelChild.name.Contains("GunContainer"))
                {
                    Vector3 pos = levelChild.transform.position;
                    List<int> arr = new List<int>();
                    arr.Add((int)pos.x);
                    arr.Add((int)pos.y);
                    arr.Add((int)pos.z);
                    arr.Add((int)PickupType.gun);
                    mapstruct.weaponsPickup.Add(arr);
                }
                else if (levelChild.name.Contains("LaserWallContainer"))
                {
                    // Laser wall entries are [x, y, z, yaw, laser colour, start state 1 or 0],
                    // read from the LaserGateOpener found under the container.
                    Vector3 pos = levelChild.transform.position;
                    List<int> arr = new List<int>();
                    arr.Add((int)pos.x);
                    arr.Add((int)pos.y);
                    arr.Add((int)pos.z);
                    arr.Add((int)levelChild.transform.eulerAngles.y);
                    LaserGateOpener laserGateOpener = levelChild.GetComponentInChildren<LaserGateOpener>();
                    arr.Add((int)laserGateOpener.laserColor);
                    if (laserGateOpener.startStat)
                    {
                        arr.Add(1);
                    }
                    else
                    {
                        arr.Add(0);
                    }

                    mapstruct.laserWalls.Add(arr);
                }
                else if (levelChild.name.Contains("Objectives"))
                {
                    // Objectives are appended as Objective values from the component, not as
                    // number lists; a child without the component adds nothing.
                    Objectives objectives = levelChild.transform.GetComponent<Objectives>();
                    if (objectives != null)
                    {
                        mapstruct.objectives.AddRange(objectives.objectives());
                    }
                }else if (levelChild.name.Contains("PlatformButton"))
                {
                    // Button entries are [x, y, z, yaw, switch code], taken from the
                    // PlatformSwitchCtr under the child.
                    Vector3 pos = levelChild.transform.position;
                    List<int> arr = new List<int>();
                    arr.Add((int)pos.x);
                    arr.Add((int)pos.y);
                    arr.Add((int)pos.z);
                    arr.Add((int)levelChild.transform.eulerAngles.y);
                    PlatformSwitchCtr platformSwitchCtr = levelChild.GetComponentInChildren<PlatformSwitchCtr>();
                    arr.Add(platformSwitchCtr.switchCode);
                    mapstruct.platformsCtr.Add(arr);
                }else if (levelChild.name.Contains("MovingPlatform"))
                {
                    // Platform entries are [x, y, z, yaw, PlatformCode, current state], and a path
                    // with an empty id goes into mapPlatformPaths. The nth platform and the nth
                    // path share an index, which the load relies on.
                    Vector3 pos = levelChild.transform.position;
                    List<int> arr = new List<int>();
                    arr.Add((int)pos.x);
                    arr.Add((int)pos.y);
                    arr.Add((int)pos.z);
                    arr.Add((int)levelChild.transform.eulerAngles.y);
                    PlatformMoveCtr platformMoveCtr = levelChild.GetComponentInChildren<PlatformMoveCtr>();
                    arr.Add(platformMoveCtr.PlatformCode);
                    arr.Add((int)platformMoveCtr.currentStat);
                    mapstruct.platforms.Add(arr);
                    MapPath platformPath = new MapPath();
                    platformPath.pathId= "";
                    platformPath.paths= MapPath.Vector3To3MapVector3(platformMoveCtr.positions);
                    mapstruct.mapPlatformPaths.Add(platformPath);
                }
            }

            // Guard paths come from InGameManager's registry rather than from scene children. Each
            // is written with its id so that guards can find it again through guardsPathIds after
            // a load.
            foreach (string pathId in InGameManager.GetInstance().mapGuardPaths.Keys)
            {
                MapPath guardPath = new MapPath();
                guardPath.pathId = pathId;
                guardPath.paths = MapPath.Vector3To3MapVector3(InGameManager.GetInstance().mapGuardPaths[pathId].getPathing());
                mapstruct.mapGuardPaths.Add(guardPath);
            }



            // The file goes into the streaming assets folder, and WriteAllText replaces any
            // earlier export for the same level number.
            string json = JsonConvert.SerializeObject(mapstruct);
            File.WriteAllText(Path.Combine(Application.streamingAssetsPath, $"training{levelToWrite}.txt"), json);
        }


        #endregion


        #region load generated map
        // A load can also be requested while running. Both handshake flags are reset, so the check
        // below waits for the new fetch instead of reusing old text.
        if (loadGenerated)
        {
            loadGenerated = false;
            mapLoaded = false;
            readyToMarkLoaded = false;
            StartCoroutine(androidLoadMap());
        }
        // Runs the build on the main loop once the fetch has set readyToMarkLoaded. Because
        // continueLoadingMap sets mapLoaded, it runs only once per fetch.
        if (readyToMarkLoaded && !mapLoaded)
        {
            continueLoadingMap();
        }

        #endregion
    }

    /// <summary>
    /// Fetches the level file through UnityWebRequest, which can also read streaming assets packed
    /// inside an Android build. The coroutine only stores the text and raises readyToMarkLoaded;
    /// parsing and spawning happen later in continueLoadingMap, called from Update.
    /// </summary>
    IEnumerator androidLoadMap()
    {
        currentTipsMsg = "";
        #region Android

        Debug.Log("android map loading");
        string _path = "";
        // Training levels take the file number from InGameManager's trainingLevelIndex; every
        // other level uses levelToWrite, the same number export writes.
        if (InGameManager.GetInstance().isTrainingLevel)
        {
            int Trial = InGameManager.GetInstance().trainingLevelIndex;
            _path = Path.Combine(Application.streamingAssetsPath, $"training{Trial}.txt");
        }
        else
        {
            _path = Path.Combine(Application.streamingAssetsPath, $"training{levelToWrite}.txt");
        }
        Debug.Log(_path);
        UnityWebRequest www = UnityWebRequest.Get(_path);
        yield return www.SendWebRequest();

        Debug.Log("loading the whole map ...");
        //hope to get the whole file content from one request
        mapData = www.downloadHandler.text;
        readyToMarkLoaded = true;
        #endregion
    }
        /// <summary>
        /// Builds the level from mapData and must run after androidLoadMap has filled it. Objects
        /// from the previous load are destroyed first. Guard paths are registered with
        /// InGameManager before the guards that name them are spawned. Every static cell is written
        /// into the grid before any block's faces are chosen, because face choice reads neighbour
        /// cells. The method ends by setting mapLoaded and hiding the authored level.
        /// </summary>
        private void continueLoadingMap()
    {
        // Outside training, level 7 turns the follow camera to the left before the build starts.
        if (!InGameManager.GetInstance().isTrainingLevel && levelToWrite==7)
        {
            InGameManager.GetInstance().camera_follow.cameraDirection = CameraDirectionType.left;
        }
        Debug.Log("start map construction");
        foreach (GameObject item in objectToRemainInMemory)
        {
            Destroy(item);
        }
        // Emptying the list after destroying its objects leaves only this load's spawns in it for
        // the next unload.
        objectToRemainInMemory.Clear();

        // Spawn caps: at most 4 players and 100 guards are created, and later entries are skipped
        // by the breaks below.
        int countPLayers = 0;
        int countSolider = 0;

        MapStruct mapstruct = JsonConvert.DeserializeObject<MapStruct>(mapData);
        int index = 0;
        currentTipsMsg = mapstruct.tips;
        mapObjectives = new List<Objective>();
        // Each stored path is converted back to positions and registered under its id, so a guard
        // given that id can use it.
        foreach (MapPath mapPath in mapstruct.mapGuardPaths)
        {
            Debug.Log("getting paths for "+mapPath.pathId);
            InGameManager.GetInstance().addGuardPathsFromMap(MapPath.MapVector3ToVector3(mapPath.paths),mapPath.pathId);
        }
        Debug.Log("map paths totale"+mapstruct.guardsPathIds.Count);

        // First pass: blocks and ramps are written as bare typed cells, so every neighbour test in
        // collapseStaticBlock sees the final layout whatever the list order. A ramp cell counts as
        // not joined, the same as an empty one, because only staticBlock matches.
        if (mapstruct.staticBLocks != null)
        {
            foreach (List<int> arr in mapstruct.staticBLocks)
            {
                int indX = arr[0];
                int indY = arr[1];
                int indZ = arr[2];
                CellData cellData = new CellData();
                cellData.gObjType = MapGenericConstants.staticBlock;
                map[indX, indY, indZ] = cellData;

            }

            foreach (List<int> arr in mapstruct.staticRamps)
            {
                int indX = arr[0];
                int indY = arr[1];
                int indZ = arr[2];
                CellData cellData = new CellData();
                cellData.gObjType = MapGenericConstants.staticRamp;
                map[indX, indY, indZ] = cellData;
            }

            // Second pass: each block gets an empty container named by a running counter at its
            // integer position, stored in the cell, and then its faces. A lone block ends up with
            // FourSides[0] on its top and four sides and NoSides[0] underneath.
            foreach (List<int> arr in mapstruct.staticBLocks)
            {
                int indX = arr[0];
                int indY = arr[1];
                int indZ = arr[2];
                GameObject blockContainer = new GameObject(index.ToString());
                blockContainer.SetActive(true);
                blockContainer.transform.position = new Vector3(indX, indY, indZ);
                blockContainer.transform.SetParent(staticMapContainer);

                map[indX, indY, indZ].gObj = blockContainer;

                index += 1;
                collapseStaticBlock(ref map, indX, indY, indZ);
            }
        }

        if (mapstruct.staticRamps!=null)
        {
            // Ramps replace the placeholder cells from the first pass with cells holding a
            // Ramps[0] instance turned to the stored yaw.
            foreach (List<int> arr in mapstruct.staticRamps)
            {
                int indX = arr[0];
                int indY = arr[1];
                int indZ = arr[2];
                int roration = arr[3];
                CellData cellData = new CellData();
                cellData.gObjType = MapGenericConstants.staticRamp;
                cellData.gObj = GameObject.Instantiate(Ramps[0]);
                cellData.gObj.SetActive(true);
                cellData.gObj.transform.position = new Vector3(indX, indY, indZ);
                cellData.gObj.transform.SetParent(staticMapContainer);
                cellData.gObj.transform.eulerAngles = new Vector3(0, roration,0);
                index += 1;
                map[indX, indY, indZ] = cellData;

            }
        }

        if (mapstruct.players != null)
        {
            // Each start point gets a marker effect, tracked for unloading, and a player prefab
            // chosen by spawn order. The player is placed 1.53 above the point, and that raised
            // position is also stored as its start position.
            foreach (List<int> arr in mapstruct.players)
            {
                if (countPLayers == 4)
                {
                    break;
                }
                int indX = arr[0];
                int indY = arr[1];
                int indZ = arr[2];

                GameObject startEffect = GameObject.Instantiate(playerStartPositionEffect);
                startEffect.transform.position = new Vector3(indX, indY, indZ);
                startEffect.transform.eulerAngles = Vector3.zero;
                startEffect.SetActive(true);
                objectToRemainInMemory.Add(startEffect);

                GameObject obj = GameObject.Instantiate(getPlayerSkin(countPLayers));
                obj.transform.position = new Vector3(indX, indY + 1.53f, indZ);
                obj.transform.eulerAngles = Vector3.zero;
                obj.GetComponent<Player>().startPosition = new Vector3(indX, indY + 1.53f, indZ);

                index += 1;
                countPLayers++;
            }
        }

        if (mapstruct.guards!=null)
        {
            // The colour code in arr[4] picks the skin and is stored as the guard's colour. Names
            // follow spawn order: Guard0, Guard1 and so on.
            foreach (List<float> arr in mapstruct.guards)
            {
                if (countSolider == 100)
                {
                    break;
                }
                float indX = arr[0];
                float indY = arr[1];
                float indZ = arr[2];
                float rot = arr[3];
               
                GameObject obj = GameObject.Instantiate(getSoldierSkin((int)arr[4]));
                obj.transform.position = new Vector3(indX, indY, indZ);
                obj.transform.eulerAngles = new Vector3(0, rot, 0);
                EvilGard evilGard = obj.GetComponent<EvilGard>();
                evilGard.transform.name = "Guard" + countSolider;
                evilGard.soldiersColor = (LaserSoldiersColor)(int)arr[4];
                // Five-element entries carry no loop flag and leave loopPatrol as the prefab has
                // it; any value above 0 turns looping on.
                if (arr.Count>5)
                {
                    if (arr[5] > 0)
                    {
                        evilGard.loopPatrol = true;
                    }
                    else
                    {
                        evilGard.loopPatrol = false;
                    }
                }
                // The guard at position n takes guardsPathIds[n]. When the id list is shorter,
                // later guards get no path id and only a log line.
                if (mapstruct.guardsPathIds.Count> countSolider)
                {
                    string guardPathId = mapstruct.guardsPathIds[countSolider];
                    evilGard.mapPathId = guardPathId;
                    Debug.Log("setting path for guard "+guardPathId);
                }
                else {
                    Debug.Log("skiping setting path for guard " + countSolider);
                }
                countSolider++;
            }
        }

        // End goals, drop zones and cameras are spawned at their stored positions with no scaling;
        // only cameras carry a yaw.
        if (mapstruct.endGoal!=null)
        {
            foreach (List<int> arr in mapstruct.endGoal)
            {
                int indX = arr[0];
                int indY = arr[1];
                int indZ = arr[2];

                GameObject obj = GameObject.Instantiate(endGoalContainer);
                obj.transform.position = new Vector3(indX, indY, indZ);
                obj.transform.eulerAngles = Vector3.zero;
                obj.SetActive(true);
                objectToRemainInMemory.Add(obj);
            }
        }
        if (mapstruct.dropBodyGoal!=null)
        {
            foreach (List<int> arr in mapstruct.dropBodyGoal)
            {
                int indX = arr[0];
                int indY = arr[1];
                int indZ = arr[2];

                GameObject obj = GameObject.Instantiate(dropBodyContainer);
                obj.transform.position = new Vector3(indX, indY, indZ);
                obj.transform.eulerAngles = Vector3.zero;
                obj.SetActive(true);
                objectToRemainInMemory.Add(obj);

            }
        }

        if (mapstruct.cameras!=null)
        {
            foreach (List<float> arr in mapstruct.cameras)
            {
                float indX = arr[0];
                float indY = arr[1];
                float indZ = arr[2];
                float roration = arr[3];

                GameObject obj = GameObject.Instantiate(cameraContainer);
                obj.transform.position = new Vector3(indX, indY, indZ);
                obj.transform.eulerAngles = new Vector3(0, roration, 0);
                obj.SetActive(true);
                objectToRemainInMemory.Add(obj);

            }
        }

        if (mapstruct.laserWalls!=null)
        {
            // openStat 1 sets startStat true, and any other value, 0 included, sets it false. The
            // stored colour is cast back to LaserSoldiersColor.
            foreach (List<int> arr in mapstruct.laserWalls)
            {
                float indX = arr[0];
                float indY = arr[1];
                float indZ = arr[2];
                float roration = arr[3];
                int laserColor = arr[4];
                int openStat = arr[5];
                GameObject obj = GameObject.Instantiate(LaserContainer);
                obj.transform.position = new Vector3(indX, indY, indZ);
                obj.transform.eulerAngles = new Vector3(0, roration, 0);
                LaserGateOpener opener = obj.GetComponentInChildren<LaserGateOpener>();
                if (openStat == 1)
                {
                    opener.startStat = true;
                }
                else
                {
                    opener.startStat = false;
                }
                opener.laserColor = (LaserSoldiersColor)laserColor;
                obj.SetActive(true);
                objectToRemainInMemory.Add(obj);
            }
        }

        // Copied into mapObjectives, which was replaced with a new empty list at the start of this
        // load.
        if (mapstruct.objectives!=null)
        {
            mapObjectives.AddRange(mapstruct.objectives);
        }

        if (mapstruct.weaponsPickup!=null)
        {
            // The type code picks the container prefab. Unknown codes are logged and skipped with
            // continue, so nothing is instantiated for them.
            foreach (List<int> arr in mapstruct.weaponsPickup)
            {
                int indX = arr[0];
                int indY = arr[1];
                int indZ = arr[2];
                int pickupType = arr[3];

                GameObject obj;
                switch (pickupType)
                {
                    case (int)PickupType.grenade:
                        {
                            obj = GameObject.Instantiate(grenadeContainer);
                        }
                        break;
                    case (int)PickupType.knife:
                        {
                            obj = GameObject.Instantiate(KnifeContainer);
                        }
                        break;
                    case (int)PickupType.gun:
                        {
                            obj = GameObject.Instantiate(GunContainer);
                        }
                        break;
                    case (int)PickupType.riffle:
                        {
                            obj = GameObject.Instantiate(RiffleContainer);
                        }
                        break;
                    default:
                        {
                            Debug.Log("weopen not supported");
                            continue;
                        }
                }

                obj.transform.position = new Vector3(indX, indY, indZ);
                obj.SetActive(true);
                objectToRemainInMemory.Add(obj);
            }
        }
        if (mapstruct.platforms!=null)
        {
            // pIndex counts platforms from 0 and picks the path at the same index in
            // mapPlatformPaths. A platform with no matching path never has setPaths called.
            int pIndex = -1;
            foreach (List<int> arr in mapstruct.platforms)
            {
                float indX = arr[0];
                float indY = arr[1];
                float indZ = arr[2];
                float roration = arr[3];
                GameObject obj = GameObject.Instantiate(PlatformContainer);
                obj.SetActive(true);
                objectToRemainInMemory.Add(obj);
                obj.transform.position = new Vector3(indX, indY, indZ);
                obj.transform.eulerAngles = new Vector3(0, roration, 0);
                PlatformMoveCtr moveCtr = obj.GetComponent<PlatformMoveCtr>();
                // The code and the state are restored from arr[4] and arr[5]; the state is cast
                // back to PlatformMoveCtr.PlatformStat.
                moveCtr.PlatformCode=arr[4];
                moveCtr.currentStat = (PlatformMoveCtr.PlatformStat)arr[5];
                pIndex++;
                if (mapstruct.mapPlatformPaths.Count> pIndex)
                {
                    List<Vector3> plist = MapPath.MapVector3ToVector3(mapstruct.mapPlatformPaths[pIndex].paths);
                    moveCtr.setPaths(plist);
                }
                

            }
        }

        if (mapstruct.platformsCtr != null)
        {
            // Each switch takes its code from arr[4]; GetComponentInChildren finds the controller
            // anywhere under the spawned container.
            foreach (List<int> arr in mapstruct.platformsCtr)
            {
                float indX = arr[0];
                float indY = arr[1];
                float indZ = arr[2];
                float roration = arr[3];
                GameObject obj = GameObject.Instantiate(PlatformSwitchContainer);
                objectToRemainInMemory.Add(obj);
                obj.SetActive(true);
                obj.transform.position = new Vector3(indX, indY, indZ);
                obj.transform.eulerAngles = new Vector3(0, roration, 0);
                PlatformSwitchCtr ctr = obj.GetComponentInChildren<PlatformSwitchCtr>();
                ctr.switchCode = arr[4];


            }
        }

        // Marks the load complete, which stops Update from calling this method again until the
        // next fetch, and hides the authored level.
        mapLoaded = true;
        staticMap.gameObject.SetActive(false);

        Debug.Log(" players "+ InGameManager.GetInstance().players.Count);
        Debug.Log(" guards " + InGameManager.GetInstance().gards.Count);


        Debug.Log("original map disabled");
        Debug.Log("loading the whole map done");
    }
    /// <summary>
    /// no longer in use
    /// </summary>
    private void loadMap()
    {
        MapStruct mapstruct = JsonConvert.DeserializeObject<MapStruct>(File.ReadAllText(System.IO.Path.Combine(Application.streamingAssetsPath, "template.txt")));
        int index = 0;
        if (mapstruct.staticBLocks != null)
        {
            foreach (List<int> arr in mapstruct.staticBLocks)
            {
                int indX = arr[0];
                int indY = arr[1];
                int indZ = arr[2];
                CellData cellData = new CellData();
                cellData.gObjType = MapGenericConstants.staticBlock;
                map[indX, indY, indZ] = cellData;

            }
            foreach (List<int> arr in mapstruct.staticBLocks)
            {
                int indX = arr[0];
                int indY = arr[1];
                int indZ = arr[2];
                GameObject blockContainer = new GameObject(index.ToString());
                blockContainer.SetActive(true);
                blockContainer.transform.position = new Vector3(indX, indY, indZ);
                blockContainer.transform.SetParent(staticMapContainer);

                map[indX, indY, indZ].gObj = blockContainer;

                index += 1;
                collapseStaticBlock(ref map, indX, indY, indZ);
            }
        }

        mapLoaded = true;
        staticMap.gameObject.SetActive(false);

        Debug.Log("original map disabled");
    }

    /// <summary>
    /// Gives the block at (x, y, z) six quad faces under its container. Each face is picked from
    /// the tile lists by which of its four edge neighbours are static blocks. A flag is true only
    /// when the neighbour lies inside the grid and holds a staticBlock cell; a grid edge, an empty
    /// cell or any other type, such as a ramp, gives false. The cell's gObj must already be set.
    /// </summary>
    private void collapseStaticBlock(ref CellData[,,] map, int x, int y, int z)
    {
        CellData cell = map[x, y, z];
        GameObject topFace;
        bool frontOpen = true;
        // For the top face, front and back test x-1 and x+1, and right and left test z+1 and z-1.
        if (x - 1 < 0 || map[x - 1, y, z] == null || map[x - 1, y, z] != null && map[x - 1, y, z].gObjType != MapGenericConstants.staticBlock)
        {
            frontOpen = false;
        }
        bool backOpen = true;
        if (x + 1 >= maxX || map[x + 1, y, z] == null || map[x + 1, y, z] != null && map[x + 1, y, z].gObjType != MapGenericConstants.staticBlock)
        {
            backOpen = false;
        }
        bool rightOpen = true;
        if (z + 1 >= maxZ || map[x, y, z + 1] == null || map[x, y, z + 1] != null && map[x, y, z + 1].gObjType != MapGenericConstants.staticBlock)
        {
            rightOpen = false;
        }
        bool leftOpen = true;
        if (z - 1 < 0 || map[x, y, z - 1] == null || map[x, y, z - 1] != null && map[x, y, z - 1].gObjType != MapGenericConstants.staticBlock)
        {
            leftOpen = false;
        }

        //base
        float topZRotation = 0;
        float topYRotation = 0;
        // All four joined picks NoSides[0] and none picks FourSides[0]. Otherwise three joined
        // picks OneSide, two opposite picks TwoSideOposite, two adjacent picks TwoSideCorner and
        // one picks ThreeSides, with a rotation per case. For example, a block joined only at z+1
        // has just rightOpen true and gets ThreeSides[0] turned -90.
        if (leftOpen && rightOpen && frontOpen && backOpen)
        {
            topFace = GameObject.Instantiate(NoSides[0]);
        }
        else if (!leftOpen && !rightOpen && !frontOpen && !backOpen)
        {
            topFace = GameObject.Instantiate(FourSides[0]);
        }
        else if ((leftOpen && rightOpen) && !frontOpen && !backOpen)
        {
            topFace = GameObject.Instantiate(TwoSideOposite[0]);
            topYRotation = 90f;
        }
        else if ((!leftOpen && !rightOpen) && (frontOpen && backOpen))
        {
            topFace = GameObject.Instantiate(TwoSideOposite[0]);
        }
        else if ((leftOpen && frontOpen) && rightOpen && !backOpen)
        {
            topFace = GameObject.Instantiate(OneSide[0]);
            topYRotation = -90;
        }
        else if ((leftOpen && !frontOpen) && (rightOpen && backOpen))
        {
            topFace = GameObject.Instantiate(OneSide[0]);
            topYRotation = 90;
        }
        else if ((leftOpen && frontOpen) && !rightOpen && backOpen)
        {
            topFace = GameObject.Instantiate(OneSide[0]);
            topYRotation = 180;
        }
        else if ((!leftOpen && frontOpen) && (rightOpen && backOpen))
        {
            topFace = GameObject.Instantiate(OneSide[0]);
            topYRotation = 0;
        }
        else if (leftOpen && frontOpen && !rightOpen && !backOpen)
        {
            topFace = GameObject.Instantiate(TwoSideCorner[0]);
            topYRotation = 180;
        }
        else if ((!leftOpen && !frontOpen) && (rightOpen && backOpen))
        {
            topFace = GameObject.Instantiate(TwoSideCorner[0]);
            topYRotation = 0;
        }
        else if ((!leftOpen && frontOpen) && rightOpen && !backOpen)
        {
            topFace = GameObject.Instantiate(TwoSideCorner[0]);
            topYRotation = -90;
        }
        else if ((leftOpen && !frontOpen) && (!rightOpen && backOpen))
        {
            topFace = GameObject.Instantiate(TwoSideCorner[0]);
            topYRotation = 90;
        }
        else if ((!leftOpen && !frontOpen) && (!rightOpen && backOpen))
        {
            topFace = GameObject.Instantiate(ThreeSides[0]);
        }
        else if ((!leftOpen && frontOpen) && (!rightOpen && !backOpen))
        {
            topFace = GameObject.Instantiate(ThreeSides[0]);
            topYRotation = 180;
        }
        else if (leftOpen && !frontOpen && (!rightOpen && !backOpen))
        {
            topFace = GameObject.Instantiate(ThreeSides[0]);
            topYRotation = 90;
        }
        else if ((!leftOpen && !frontOpen) && (rightOpen && !backOpen))
        {
            topFace = GameObject.Instantiate(ThreeSides[0]);
            topYRotation = -90;
        }
        else
        {
            topFace = GameObject.Instantiate(FourSides[1]);
        }
        if (topFace != null)
        {
            // The top face sits half a unit above the container's centre and is tipped 90 on x to
            // lie flat; topZRotation stays 0 in every case.
            topFace.transform.parent = cell.gObj.transform;
            topFace.transform.localPosition = new Vector3(0, 0.5f, 0);
            topFace.transform.localEulerAngles = new Vector3(90, topYRotation, topZRotation);
        }

        // The bottom face always uses NoSides[0], whatever lies below, placed half a unit down and
        // tipped -90 on x.
        GameObject bottomFace = GameObject.Instantiate(NoSides[0]);
        bottomFace.transform.parent = cell.gObj.transform;
        bottomFace.transform.localPosition = new Vector3(0, -0.5f, 0);
        bottomFace.transform.localEulerAngles = new Vector3(-90, 0, 0);

        GameObject frontFace;
        bool upOpen = true;
        // On the top layer there is no cell above, so upOpen is false.
        try
        {
            if (y + 1 >= maxY || map[x, y + 1, z] == null || map[x, y + 1, z] != null && map[x, y + 1, z].gObjType != MapGenericConstants.staticBlock)
            {
                upOpen = false;
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            Debug.LogWarning($"error => {x} {y + 1} {z}");
        }
        bool downOpen = true;
        if (y - 1 < 0 || map[x, y - 1, z] == null || map[x, y - 1, z] != null && map[x, y - 1, z].gObjType != MapGenericConstants.staticBlock)
        {
            downOpen = false;
        }
        // The front face's edges are the neighbours at z+1, z-1, y+1 and y-1; the x neighbours do
        // not affect it. For example, a block with blocks above and below but none at z±1 gets
        // TwoSideOposite[0] with a z rotation of 90.
        bool rightOpen1 = true;
        if (z + 1 >= maxZ || map[x, y, z + 1] == null || map[x, y, z + 1] != null && map[x, y, z + 1].gObjType != MapGenericConstants.staticBlock)
        {
            rightOpen1 = false;
        }
        bool leftOpen1 = true;
        if (z - 1 < 0 || map[x, y, z - 1] == null || map[x, y, z - 1] != null && map[x, y, z - 1].gObjType != MapGenericConstants.staticBlock)
        {
            leftOpen1 = false;
        }

        //base
        float frontZRotation = 0;
        if (leftOpen1 && rightOpen1 && upOpen && downOpen)
        {
            frontFace = GameObject.Instantiate(NoSides[0]);
        }
        else if (!leftOpen1 && !rightOpen1 && !upOpen && !downOpen)
        {
            frontFace = GameObject.Instantiate(FourSides[0]);
        }
        else if ((leftOpen1 && rightOpen1) && !upOpen && !downOpen)
        {
            frontFace = GameObject.Instantiate(TwoSideOposite[0]);
        }
        else if ((!leftOpen1 && !rightOpen1) && (upOpen && downOpen))
        {
            frontFace = GameObject.Instantiate(TwoSideOposite[0]);
            frontZRotation = 90f;
        }
        else if ((leftOpen1 && rightOpen1) && upOpen && !downOpen)
        {
            frontFace = GameObject.Instantiate(OneSide[0]);
        }
        else if ((leftOpen1 && rightOpen1) && !upOpen && downOpen)
        {
            frontFace = GameObject.Instantiate(OneSide[0]);
            frontZRotation = 180;
        }
        else if ((leftOpen1 && !rightOpen1) && (upOpen && downOpen))
        {
            frontFace = GameObject.Instantiate(OneSide[0]);
            frontZRotation = -90;
        }
        else if ((!leftOpen1 && rightOpen1) && (upOpen && downOpen))
        {
            frontFace = GameObject.Instantiate(OneSide[0]);
            frontZRotation = 90;
        }
        else if ((leftOpen1 && !rightOpen1) && upOpen && !downOpen)
        {
            frontFace = GameObject.Instantiate(TwoSideCorner[0]);
            frontZRotation = 0;
        }
        else if ((!leftOpen1 && rightOpen1) && (!upOpen && downOpen))
        {
            frontFace = GameObject.Instantiate(TwoSideCorner[0]);
            frontZRotation = 180;
        }
        else if ((!leftOpen1 && rightOpen1) && upOpen && !downOpen)
        {
            frontFace = GameObject.Instantiate(TwoSideCorner[0]);
            frontZRotation = 90f;
        }
        else if ((leftOpen1 && !rightOpen1) && (!upOpen && downOpen))
        {
            frontFace = GameObject.Instantiate(TwoSideCorner[0]);
            frontZRotation = -90;
        }
        else if ((!leftOpen1 && !rightOpen1) && (!upOpen && downOpen))
        {
            frontFace = GameObject.Instantiate(ThreeSides[0]);
            frontZRotation = -90;
        }
        else if ((!leftOpen1 && !rightOpen1) && (upOpen && !downOpen))
        {
            frontFace = GameObject.Instantiate(ThreeSides[0]);
            frontZRotation = 90;
        }
        else if (leftOpen1 && !rightOpen1 && (!upOpen && !downOpen))
        {
            frontFace = GameObject.Instantiate(ThreeSides[0]);
        }
        else if ((!leftOpen1 && rightOpen1) && (!upOpen && !downOpen))
        {
            frontFace = GameObject.Instantiate(ThreeSides[0]);
            frontZRotation = 180;
        }
        else
        {
            frontFace = GameObject.Instantiate(FourSides[1]);
        }
        frontFace.transform.parent = cell.gObj.transform;
        // This is the side at local x -0.5, turned 90 on y. frontZRotation spins the trim within
        // that face.
        frontFace.transform.localPosition = new Vector3(-0.5f, 0, 0);
        frontFace.transform.localEulerAngles = new Vector3(0, 90, frontZRotation);

        // The back face repeats the front face's four tests, with its own rotation table. It sits
        // on the opposite side at local x +0.5, turned -90 on y with the z rotation negated.
        GameObject backFace;
        bool upOpen2 = true;
        if (y + 1 >= maxY || map[x, y + 1, z] == null || map[x, y + 1, z] != null && map[x, y + 1, z].gObjType != MapGenericConstants.staticBlock)
        {
            upOpen2 = false;
        }
        bool downOpen2 = true;
        if (y - 1 < 0 || map[x, y - 1, z] == null || map[x, y - 1, z] != null && map[x, y - 1, z].gObjType != MapGenericConstants.staticBlock)
        {
            downOpen2 = false;
        }
        bool rightOpen2 = true;
        if (z + 1 >= maxZ || map[x, y, z + 1] == null || map[x, y, z + 1] != null && map[x, y, z + 1].gObjType != MapGenericConstants.staticBlock)
        {
            rightOpen2 = false;
        }
        bool leftOpen2 = true;
        if (z - 1 < 0 || map[x, y, z - 1] == null || map[x, y, z - 1] != null && map[x, y, z - 1].gObjType != MapGenericConstants.staticBlock)
        {
            leftOpen2 = false;
        }

        //base
        float backZRotation = 0;
        if (leftOpen2 && rightOpen2 && upOpen2 && downOpen2)
        {
            backFace = GameObject.Instantiate(NoSides[0]);
        }
        else if (!leftOpen2 && !rightOpen2 && !upOpen2 && !downOpen2)
        {
            backFace = GameObject.Instantiate(FourSides[0]);
        }
        else if ((leftOpen2 && rightOpen2) && !upOpen2 && !downOpen2)
        {
            backFace = GameObject.Instantiate(TwoSideOposite[0]);
        }
        else if ((!leftOpen2 && !rightOpen2) && (upOpen2 && downOpen2))
        {
            backFace = GameObject.Instantiate(TwoSideOposite[0]);
            backZRotation = 90f;
        }
        else if ((leftOpen2 && rightOpen2) && upOpen2 && !downOpen2)
        {
            backFace = GameObject.Instantiate(OneSide[0]);
        }
        else if ((leftOpen2 && rightOpen2) && !upOpen2 && downOpen2)
        {
            backFace = GameObject.Instantiate(OneSide[0]);
            backZRotation = 180;
        }
        else if ((leftOpen2 && !rightOpen2) && (upOpen2 && downOpen2))
        {
            backFace = GameObject.Instantiate(OneSide[0]);
            backZRotation = -90;
        }
        else if (!leftOpen2 && rightOpen2 && (upOpen2 && downOpen2))
        {
            backFace = GameObject.Instantiate(OneSide[0]);
            backZRotation = 90;
        }
        else if (leftOpen2 && !rightOpen2 && upOpen2 && !downOpen2)
        {
            backFace = GameObject.Instantiate(TwoSideCorner[0]);
            backZRotation = -90;
        }
        else if (!leftOpen2 && rightOpen2 && !upOpen2 && downOpen2)
        {
            backFace = GameObject.Instantiate(TwoSideCorner[0]);
            backZRotation = 90;
        }
        else if (!leftOpen2 && rightOpen2 && upOpen2 && !downOpen2)
        {
            backFace = GameObject.Instantiate(TwoSideCorner[0]);
            backZRotation = 0;
        }
        else if ((leftOpen2 && !rightOpen2) && (!upOpen2 && downOpen2))
        {
            backFace = GameObject.Instantiate(TwoSideCorner[0]);
            backZRotation = 180;
        }
        else if ((!leftOpen2 && !rightOpen2) && (!upOpen2 && downOpen2))
        {
            backFace = GameObject.Instantiate(ThreeSides[0]);
            backZRotation = 90;
        }
        else if (!leftOpen2 && !rightOpen2 && upOpen2 && !downOpen2)
        {
            backFace = GameObject.Instantiate(ThreeSides[0]);
            backZRotation = -90;
        }
        else if (leftOpen2 && !rightOpen2 && !upOpen2 && !downOpen2)
        {
            backFace = GameObject.Instantiate(ThreeSides[0]);
            backZRotation = 180;
        }
        else if ((!leftOpen2 && rightOpen2) && (!upOpen2 && !downOpen2))
        {
            backFace = GameObject.Instantiate(ThreeSides[0]);
        }
        else
        {
            backFace = GameObject.Instantiate(FourSides[1]);
        }
        backFace.transform.parent = cell.gObj.transform;
        backFace.transform.localPosition = new Vector3(0.5f, 0, 0);
        backFace.transform.localEulerAngles = new Vector3(0, -90, -backZRotation);

        GameObject rightFace;
        // For the side at local z +0.5 the names shift: upOpen4 and downOpen4 test x-1 and x+1,
        // while leftOpen4 and rightOpen4 test y+1 and y-1. For example, a block joined only above
        // gets ThreeSides[0] at z rotation 90.
        bool upOpen4 = true;
        if (x - 1 < 0 || map[x - 1, y, z] == null || map[x - 1, y, z] != null && map[x - 1, y, z].gObjType != MapGenericConstants.staticBlock)
        {
            upOpen4 = false;
        }
        bool downOpen4 = true;
        if (x + 1 >= maxX || map[x + 1, y, z] == null || map[x + 1, y, z] != null && map[x + 1, y, z].gObjType != MapGenericConstants.staticBlock)
        {
            downOpen4 = false;
        }
        bool leftOpen4 = true;
        if (y + 1 >= maxY || map[x, y + 1, z] == null || map[x, y + 1, z] != null && map[x, y + 1, z].gObjType != MapGenericConstants.staticBlock)
        {
            leftOpen4 = false;
        }
        bool rightOpen4 = true;
        if (y - 1 < 0 || map[x, y - 1, z] == null || map[x, y - 1, z] != null && map[x, y - 1, z].gObjType != MapGenericConstants.staticBlock)
        {
            rightOpen4 = false;
        }
        //base
        float rightZRotation = 0;
        if (rightOpen4 && leftOpen4 && upOpen4 && downOpen4)
        {
            rightFace = GameObject.Instantiate(NoSides[0]);
        }
        else if (!rightOpen4 && !leftOpen4 && !upOpen4 && !downOpen4)
        {
            rightFace = GameObject.Instantiate(FourSides[0]);
        }
        else if ((rightOpen4 && leftOpen4) && !upOpen4 && !downOpen4)
        {
            rightFace = GameObject.Instantiate(TwoSideOposite[0]);
            rightZRotation = 90f;
        }
        else if ((!rightOpen4 && !leftOpen4) && (upOpen4 && downOpen4))
        {
            rightFace = GameObject.Instantiate(TwoSideOposite[0]);
        }
        else if (rightOpen4 && upOpen4 && leftOpen4 && !downOpen4)
        {
            rightFace = GameObject.Instantiate(OneSide[0]);
            rightZRotation = -90;
        }
        else if ((rightOpen4 && !upOpen4) && leftOpen4 && downOpen4)
        {
            rightFace = GameObject.Instantiate(OneSide[0]);
            rightZRotation = 90;
        }
        else if ((rightOpen4 && upOpen4) && !leftOpen4 && downOpen4)
        {
            rightFace = GameObject.Instantiate(OneSide[0]);
            rightZRotation = 180;
        }
        else if ((!rightOpen4 && upOpen4) && leftOpen4 && downOpen4)
        {
            rightFace = GameObject.Instantiate(OneSide[0]);
            rightZRotation = 0;
        }
        else if (rightOpen4 && upOpen4 && !leftOpen4 && !downOpen4)
        {
            rightFace = GameObject.Instantiate(TwoSideCorner[0]);
            rightZRotation = -90;
        }
        else if ((!rightOpen4 && !upOpen4) && leftOpen4 && downOpen4)
        {
            rightFace = GameObject.Instantiate(TwoSideCorner[0]);
            rightZRotation = 90;
        }
        else if ((!rightOpen4 && upOpen4) && leftOpen4 && !downOpen4)
        {
            rightFace = GameObject.Instantiate(TwoSideCorner[0]);
            rightZRotation = 0;
        }
        else if ((rightOpen4 && !upOpen4) && !leftOpen4 && downOpen4)
        {
            rightFace = GameObject.Instantiate(TwoSideCorner[0]);
            rightZRotation = 180;
        }
        else if ((!rightOpen4 && !upOpen4) && !leftOpen4 && downOpen4)
        {
            rightFace = GameObject.Instantiate(ThreeSides[0]);
            rightZRotation = 180;
        }
        else if ((!rightOpen4 && upOpen4) && !leftOpen4 && !downOpen4)
        {
            rightFace = GameObject.Instantiate(ThreeSides[0]);
            rightZRotation = 0;
        }
        else if (rightOpen4 && !upOpen4 && !leftOpen4 && !downOpen4)
        {
            rightFace = GameObject.Instantiate(ThreeSides[0]);
            rightZRotation = -90;
        }
        else if ((!rightOpen4 && !upOpen4) && leftOpen4 && !downOpen4)
        {
            rightFace = GameObject.Instantiate(ThreeSides[0]);
            rightZRotation = 90;
        }
        else
        {
            rightFace = GameObject.Instantiate(FourSides[1]);
        }
        // Turned 180 on y, this face points the opposite way from the left face at z -0.5.
        rightFace.transform.parent = cell.gObj.transform;
        rightFace.transform.localPosition = new Vector3(0, 0, 0.5f);
        rightFace.transform.localEulerAngles = new Vector3(0, 180, rightZRotation);

        GameObject leftFace;
        // The left face at local z -0.5 uses the same four tests as the right face (x-1, x+1, y+1
        // and y-1), with its own rotation table and no turn on y.
        bool upOpen1 = true;
        if (x - 1 < 0 || map[x - 1, y, z] == null || map[x - 1, y, z] != null && map[x - 1, y, z].gObjType != MapGenericConstants.staticBlock)
        {
            upOpen1 = false;
        }
        bool downOpen1 = true;
        if (x + 1 >= maxX || map[x + 1, y, z] == null || map[x + 1, y, z] != null && map[x + 1, y, z].gObjType != MapGenericConstants.staticBlock)
        {
            downOpen1 = false;
        }
        bool leftOpen3 = true;
        if (y + 1 >= maxY || map[x, y + 1, z] == null || map[x, y + 1, z] != null && map[x, y + 1, z].gObjType != MapGenericConstants.staticBlock)
        {
            leftOpen3 = false;
        }
        bool rightOpen3 = true;
        if (y - 1 < 0 || map[x, y - 1, z] == null || map[x, y - 1, z] != null && map[x, y - 1, z].gObjType != MapGenericConstants.staticBlock)
        {
            rightOpen3 = false;
        }
        //base
        float leftZRotation = 0;
        if (rightOpen3 && leftOpen3 && upOpen1 && downOpen1)
        {
            leftFace = GameObject.Instantiate(NoSides[0]);
        }
        else if (!rightOpen3 && !leftOpen3 && !upOpen1 && !downOpen1)
        {
            leftFace = GameObject.Instantiate(FourSides[0]);
        }
        else if ((rightOpen3 && leftOpen3) && !upOpen1 && !downOpen1)
        {
            leftFace = GameObject.Instantiate(TwoSideOposite[0]);
            leftZRotation = 90f;
        }
        else if ((!rightOpen3 && !leftOpen3) && (upOpen1 && downOpen1))
        {
            leftFace = GameObject.Instantiate(TwoSideOposite[0]);
        }
        else if ((rightOpen3 && upOpen1) && leftOpen3 && !downOpen1)
        {
            leftFace = GameObject.Instantiate(OneSide[0]);
            leftZRotation = 90f;
        }
        else if ((rightOpen3 && !upOpen1) && (leftOpen3 && downOpen1))
        {
            leftFace = GameObject.Instantiate(OneSide[0]);
            leftZRotation = -90;
        }
        else if ((rightOpen3 && upOpen1) && !leftOpen3 && downOpen1)
        {
            leftFace = GameObject.Instantiate(OneSide[0]);
            leftZRotation = 180;
        }
        else if ((!rightOpen3 && upOpen1) && leftOpen3 && downOpen1)
        {
            leftFace = GameObject.Instantiate(OneSide[0]);
            leftZRotation = 0;
        }
        else if ((rightOpen3 && upOpen1) && !leftOpen3 && !downOpen1)
        {
            leftFace = GameObject.Instantiate(TwoSideCorner[0]);
            leftZRotation = 180;
        }
        else if ((!rightOpen3 && !upOpen1) && (leftOpen3 && downOpen1))
        {
            leftFace = GameObject.Instantiate(TwoSideCorner[0]);
            leftZRotation = 0;
        }
        else if ((!rightOpen3 && upOpen1) && (leftOpen3 && !downOpen1))
        {
            leftFace = GameObject.Instantiate(TwoSideCorner[0]);
            leftZRotation = 90;
        }
        else if ((rightOpen3 && !upOpen1) && !leftOpen3 && downOpen1)
        {
            leftFace = GameObject.Instantiate(TwoSideCorner[0]);
            leftZRotation = -90;
        }
        else if ((!rightOpen3 && !upOpen1) && !leftOpen3 && downOpen1)
        {
            leftFace = GameObject.Instantiate(ThreeSides[0]);
        }
        else if ((!rightOpen3 && upOpen1) && (!leftOpen3 && !downOpen1))
        {
            leftFace = GameObject.Instantiate(ThreeSides[0]);
            leftZRotation = 180;
        }
        else if ((rightOpen3 && !upOpen1) && (!leftOpen3 && !downOpen1))
        {
            leftFace = GameObject.Instantiate(ThreeSides[0]);
            leftZRotation = -90;
        }
        else if ((!rightOpen3 && !upOpen1) && (leftOpen3 && !downOpen1))
        {
            leftFace = GameObject.Instantiate(ThreeSides[0]);
            leftZRotation = 90;
        }
        else
        {
            leftFace = GameObject.Instantiate(FourSides[1]);
        }
        leftFace.transform.parent = cell.gObj.transform;
        leftFace.transform.localPosition = new Vector3(0, 0, -0.5f);
        leftFace.transform.localEulerAngles = new Vector3(0, 0, leftZRotation);

    }

    /// <summary>
    /// Destroys the objects tracked in objectToRemainInMemory by the last load. Static blocks,
    /// ramps, players and guards are not in that list.
    /// </summary>
    public void unloadMap()
    {
        foreach (GameObject item in objectToRemainInMemory)
        {
            Destroy(item);
        }
    }

    /// <summary>
    /// Returns the prefab for the nth spawned player. With isPayedGame on, an index past
    /// payedDefaultModels falls back to element 0, so with two models player 3 gets model 0. With
    /// it off, playerModels is indexed directly and needs an entry for every index asked for.
    /// </summary>
    public GameObject getPlayerSkin(int playerIndex)
    {
        if (isPayedGame)
        {
            if (playerIndex>= payedDefaultModels.Count)
            {
                return payedDefaultModels[0];
            }
            else
            {
                return payedDefaultModels[playerIndex];
            }
        }
        else
        {
            return playerModels[playerIndex];
        }

    }

    /// <summary>
    /// Called with a guard's colour code. With isPayedGame on, the code indexes
    /// payedDefaultGuardsModels and falls back to element 0 when it is past the end. With it off,
    /// every guard gets guardModel whatever its code.
    /// </summary>
    public GameObject getSoldierSkin(int playerIndex)
    {
        if (isPayedGame)
        {
            if (playerIndex >= payedDefaultGuardsModels.Count)
            {
                return payedDefaultGuardsModels[0];
            }
            else
            {
                return payedDefaultGuardsModels[playerIndex];
            }
        } else
        {
            return guardModel;
        }
 
    }
}
