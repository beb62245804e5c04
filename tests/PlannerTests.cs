/*
 * Drives the planner scene through the example host, one test per job. Each test calls Open to
 * rebuild the planner, then feeds host command lines through Run and mouse clicks through Click.
 * It then checks the loader's characters, the follow camera, the route line, view-cone meshes and
 * the tile grid. Click turns a world point into screen coordinates with the main camera, so its
 * result depends on where the camera stands when it is called.
 */
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;
using static S;

/// <summary>
/// One test per job of the planner scene (shared/jobs.md 25-29), each through the example host.
/// </summary>
public class PlannerTests
{
    /// <summary>
    /// Expression-bodied, so each read goes back to the manager and sees the loader of the scene
    /// the latest Open built.
    /// </summary>
    static MapLoader Loader => M.m_MapLoader;

    static void Open()
    {
        // Two frames are stepped after the build so the planner's objects exist and have run
        // before any assertion reads them.
        Host.BuildPlanner();
        Host.Frames(2);
    }

    // A left click on the screen point where the world point shows.
    static void Click(Vector3 world)
    {
        // The screen point comes from Camera.main, so a click after the camera has moved lands on
        // a different spot for the same world point.
        Vector3 p = Camera.main.WorldToScreenPoint(world);
        // InvariantCulture keeps a dot as the decimal separator under any machine locale, so the
        // command text is the same everywhere.
        Run(string.Format(CultureInfo.InvariantCulture, "mouse {0} {1}", p.x, p.y));
    }

    [Fact]
    public void Job25_SpawnSquad_SixWithViewCones_FiveListEntries_FirstSelectedAndFollowed()
    {
        Open();
        // Six characters spawn, each with its own view cone tied to its viewPoint child, yet the
        // list holder shows only five entries, named 0 to 4.
        Assert.Equal(6, Loader.players.Length);
        for (int i = 0; i < 6; i++)
            Assert.Same(Loader.players[i].transform.Find("viewPoint"), Loader.fieldOfViews[i].GetComponent<FieldOfView>().playerToFollowViewPoint);
        Assert.Equal(new[] { "0", "1", "2", "3", "4" }, Loader.uiPlayerListHolder.Cast<Transform>().Select(t => t.name));
        Assert.Same(Loader.players[0], M.m_currentHumain);
        // The camera follows the first character at its fixed offset from it.
        Near(Loader.players[0].transform.position + M.m_Camera.offset, M.m_Camera.transform.position);
    }

    [Fact]
    public void Job26_PlanAndRunOrders_WalkCrouchWalkLookStop_ThenStand()
    {
        Open();
        // With construction mode off, the clicks below select characters and set destinations
        // instead of placing tiles.
        Run("click set_constructionMode False");
        Humain h = Loader.players[1];
        // The click aims 0.9 above the character's origin and must select it.
        Click(h.transform.position + new Vector3(0, 0.9f, 0));
        Assert.Same(h, M.m_currentHumain);

        Vector3 dest = new Vector3(57, 0, 58), look = new Vector3(62, 0, 58), dest2 = new Vector3(55, 0, 61);
        Click(dest);
        Assert.True(h.lineRender.positionCount > 1);
        // The drawn route ends within 0.6 of the clicked destination.
        Near(dest, h.lineRender.GetPosition(h.lineRender.positionCount - 1), 0.6f);
        Run("click walkAction", "click CrouchAction");
        // A further walk is routed from where the queued one ends: the drawn route never jumps.
        Click(dest2);
        for (int k = 1; k < h.lineRender.positionCount; k++)
            Assert.True((h.lineRender.GetPosition(k) - h.lineRender.GetPosition(k - 1)).magnitude < 1.5f);
        Near(dest2, h.lineRender.GetPosition(h.lineRender.positionCount - 1), 0.6f);
        Run("click walkAction");
        Click(look);
        // A look at the look point and a stop order finish the queue; the execute toggle for
        // character 1 sets it running.
        Run("click LookAction", "click StopAction", "click playerExceuteUIActionToggled 1 True");

        Run("wait 30");
        Assert.True(h.anim.GetBool("walk-rifle"));
        // At the first stop it crouches, then walks on crouched.
        Assert.True(Until(() => h.anim.GetBool("walk-rifle-crouch"), 5f));
        Near(dest, h.transform.position, 0.6f);
        Assert.True(h.isCrouching);
        Assert.False(h.anim.GetBool("walk-rifle"));
        Assert.True(Until(() => h.watchPointFlag, 5f));
        Run("wait 5");
        Near(dest2, h.transform.position, 0.3f);
        // Arrived at the second destination, it faces the look point within 5 degrees.
        Assert.True(Vector3.Angle(look - h.transform.position, h.transform.forward) < 5f);
        Assert.False(h.anim.GetBool("walk-rifle-crouch"));

        // Crouched, it idles crouched while the stop order holds for its time, and after it.
        Assert.True(h.anim.GetBool("idle-rifle-crouch"));
        // Wait rounds seconds times 60 into frames: 150 frames, then 60 more. One task is left at
        // 2.5 s and none at 3.5 s, so the stop order ends in between.
        Wait(2.5f);
        // The escaped asterisk matches a literal one after the character number; \S+ takes any
        // single state token.
        Assert.Matches(@"char 1\* \S+ tasks=1 crouching=True", Host.Status());
        Assert.True(h.anim.GetBool("idle-rifle-crouch"));
        Wait(1f);
        Assert.Matches(@"char 1\* \S+ tasks=0 crouching=True", Host.Status());
        Assert.True(h.anim.GetBool("idle-rifle-crouch"));
        Run("click standAction", "wait 2");
        Assert.False(h.isCrouching);
        Assert.False(h.anim.GetBool("idle-rifle-crouch"));
    }

    [Fact]
    public void Job27_ViewCone_FollowsTheViewPoint_CutShortByObstacles()
    {
        Open();
        FieldOfView fov = Loader.fieldOfViews[2].GetComponent<FieldOfView>();
        Transform eye = fov.playerToFollowViewPoint;
        Wait(3f);
        // The cone sits under the eye at height 0, matching its x and z.
        Near(new Vector3(eye.position.x, 0, eye.position.z), fov.transform.position, 0.1f);
        // With nothing in the way, at least one ray reaches the full view distance.
        Assert.Contains(fov.GetComponent<MeshFilter>().mesh.vertices, d => System.Math.Abs(d.magnitude - fov.viewDistance) < 0.01f);

        // A wall 3 m ahead of the character cuts the middle ray.
        Vector3 middle = new Vector3(eye.forward.x, 0, eye.forward.z).normalized;
        GameObject wall = new GameObject("Wall");
        // 30 wide and 0.5 thick, turned to face the middle ray, so its near face is 3 minus 0.25,
        // that is 2.75, from the eye.
        wall.AddComponent<BoxCollider>().size = new Vector3(30, 10, 0.5f);
        wall.transform.position = eye.position + middle * 3;
        wall.transform.rotation = Quaternion.LookRotation(middle);
        Run("wait 1");
        Vector3[] v = fov.GetComponent<MeshFilter>().mesh.vertices;
        // The mesh is a fan: one centre vertex plus rayCount + 1 edge vertices, and the first two
        // triangles both start at the centre, index 0.
        Assert.Equal(fov.rayCount + 2, v.Length);
        Assert.Equal(new[] { 0, 1, 2, 0, 2, 3 }, fov.GetComponent<MeshFilter>().mesh.triangles.Take(6));
        Assert.Equal(2.75f, v[2].magnitude, 1);
        // Every edge vertex stays under 4.5, so the 30 wide wall clips the whole cone.
        Assert.All(v.Skip(1).Take(fov.rayCount + 1), d => Assert.True(d.magnitude < 4.5f));
    }

    [Fact]
    public void Job28_Construction_PlacesWaterTileFromItsNeighbours_AndRetilesThem()
    {
        Open();
        Run("click set_constructionMode True");
        // World (50, 0, 50) fills cell (10, 0, 10), five world units per cell; the tile is placed
        // at the clicked point.
        Click(new Vector3(50, 0, 50));
        CellData first = Wfc.findCell(new Vector3(10, 0, 10));
        // With no water next to it, the tile is waterNone.
        Assert.Equal(CityWFC.CityMapConstants.waterNone, first.currentObjCode);
        GameObject lone = first.gObj;
        Assert.Equal("WaterNone(Clone)", lone.name);
        Assert.Equal(new Vector3(50, 0, 50), lone.transform.position);

        // The neighbour at cell x 11 makes both tiles waterBackRight; the first one is retiled
        // with a new object.
        Click(new Vector3(55, 0, 50));
        CellData second = Wfc.findCell(new Vector3(11, 0, 10));
        Assert.Equal(CityWFC.CityMapConstants.waterBackRight, second.currentObjCode);
        Assert.Equal(new Vector3(55, 0, 50), second.gObj.transform.position);
        Assert.Equal(CityWFC.CityMapConstants.waterBackRight, first.currentObjCode);
        Assert.Equal("WaterBackRight(Clone)", first.gObj.name);
        // The old object was destroyed, so Unity's overloaded == reports the kept reference as
        // null.
        Assert.True(lone == null);
    }

    [Fact]
    public void Job29_ScreenScroll_MovesThePlannerCamera()
    {
        Open();
        Vector3 start = M.m_Camera.transform.position;
        // Each scroll holds for 0.5 s, so one scroll moves the camera by half its speed.
        float step = M.m_Camera.speed * 0.5f;
        void Scroll(System.Action<bool> set, Vector3 expected)
        {
            set(true);
            Wait(0.5f);
            set(false);
            Near(expected, M.m_Camera.transform.position, 0.2f);
        }
        // Left moves -x, top +z, right +x and bottom -z. The expected positions add up from one
        // scroll to the next, and the four together bring the camera back to start.
        Scroll(v => M.Ui_LeftScreenScroll = v, start + new Vector3(-step, 0, 0));
        Scroll(v => M.Ui_TopScreenScroll = v, start + new Vector3(-step, 0, step));
        Scroll(v => M.Ui_RightScreenScroll = v, start + new Vector3(0, 0, step));
        Scroll(v => M.Ui_BottomScreenScroll = v, start);
    }
}
