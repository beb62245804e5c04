// Does the part of Unity's scene and prefabs for the planner: squad loader and its templates, camera, click actions, ground and construction map, built in code.
using System.Collections.Generic;
using Unity.AI.Navigation;
using UnityEngine;
using static Make;

public static class PlannerScene
{
    /// <summary>
    /// Builds the planner scene: the camera, a canvas with the player list, the Humain and
    /// field-of-view templates, a MapLoader with one player prefab and one truck, the click
    /// actions, two ground colliders and a map maker with six water tiles, then activates every
    /// root.
    /// </summary>
    public static void Build()
    {
        GameObject prefabs = Holder("Prefabs");

        // Looks down along the camera offset (15 up, 10 back), so the screen centre is the followed character.
        GameObject cam = MainCamera();
        cam.AddComponent<InGameMainCamera>();
        // 56.31° is the angle whose tangent is 15 / 10 = 1.5, the rise over the run of the camera
        // offset.
        cam.transform.eulerAngles = new Vector3(56.31f, 0, 0);

        GameObject canvas = Root("Canvas");
        GameObject playerList = Obj("PlayerList", canvas);

        GameObject humainObj = Obj("Humain", prefabs);
        humainObj.layer = Host.PlayerLayer;
        // A solid box, not a trigger, 1.8 high and centred at 0.9, so the Humain's pivot sits at
        // its feet.
        Box(humainObj, new Vector3(0.6f, 1.8f, 0.6f), new Vector3(0, 0.9f, 0));
        Humain humain = humainObj.AddComponent<Humain>();
        humainObj.AddComponent<mouvement>();
        humain.anim = humainObj.AddComponent<Animator>();
        humain.nvs = humainObj.AddComponent<NavMeshSurface>();
        humain.lineRender = Child<LineRenderer>("LineRender", humainObj);
        humain.lineRenderLighter = Child<LineRenderer>("LineRenderLighter", humainObj);
        humain.circleUnderPlayer = Child<LineRenderer>("CircleUnderPlayer", humainObj);
        humain.circleUnderPlayerLighter = Child<LineRenderer>("CircleUnderPlayerLighter", humainObj);
        humain.feetForPathing = Obj("Feet", humainObj).transform;
        Obj("viewPoint", humainObj, 0, 1.6f, 0.2f);

        GameObject fieldOfView = Obj("FieldOfView", prefabs);
        fieldOfView.AddComponent<MeshFilter>();
        fieldOfView.AddComponent<FieldOfView>();

        GameObject loaderObj = Root("MapLoader");
        MapLoader loader = loaderObj.AddComponent<MapLoader>();
        loader.uiPlayerListHolder = playerList.transform;
        loader.uiPlayerListPrefab = Obj("PlayerListEntry", prefabs);
        loader.fieldOfViewPrefab = fieldOfView;
        loader.playersPrefab = new[] { humainObj };
        GameObject truck = Root("SwatTruck");
        // At (50, 0, 45), inside the 100×100 ground.
        truck.transform.position = new Vector3(50, 0, 45);
        loader.swatsTruck = new[] { truck };

        Root("GameClickActions").AddComponent<GameClickActions>();

        // Ground with its top at y = 0: walkable for orders, buildable for construction.
        GameObject walkable = Root("WalkableGround");
        walkable.layer = Host.WalkableLayer;
        // Centred at (50, −0.5, 50), the box spans 0 to 100 in x and z and −1 to 0 in y.
        Box(walkable, new Vector3(100, 1, 100), new Vector3(50, -0.5f, 50));
        GameObject buildable = Root("BuildableGround");
        buildable.layer = Host.BuildableLayer;
        // A second collider with exactly the same extent, on the Buildable layer.
        Box(buildable, new Vector3(100, 1, 100), new Vector3(50, -0.5f, 50));

        GameObject mapObj = Root("MapMakerWFC");
        MapMakerWFC map = mapObj.AddComponent<MapMakerWFC>();
        map.isPayedGame = false;
        map.staticMapContainer = Obj("StaticMapContainer", mapObj).transform;
        map.staticMap = Obj("StaticMap", mapObj).transform;
        // Water tiles by CityWFC code: back-right, front-right, front-left, back-left, all, none.
        string[] tiles = { "WaterBackRight", "WaterFrontRight", "WaterFrontLeft", "WaterBackLeft", "WaterAll", "WaterNone" };
        // Prefabs keep the order of the tiles array.
        map.Prefabs = new GameObject[tiles.Length];
        for (int i = 0; i < tiles.Length; i++) map.Prefabs[i] = Obj(tiles[i], prefabs);
        // Every side and model list is set to empty rather than null.
        map.OneSide = new List<GameObject>();
        map.TwoSideOposite = new List<GameObject>();
        map.TwoSideCorner = new List<GameObject>();
        map.ThreeSides = new List<GameObject>();
        map.FourSides = new List<GameObject>();
        map.NoSides = new List<GameObject>();
        map.Ramps = new List<GameObject>();
        map.playerModels = new List<GameObject>();
        map.payedDefaultModels = new List<GameObject>();
        map.payedDefaultGuardsModels = new List<GameObject>();

        ActivateRoots();
    }
}
