using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

// The stand-in and InGameManager are process-wide singletons.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Builds scenes through the example host from level files written in the loader's format.
/// Blocks sit on whole cells (a floor row y 0 has its top at 0.5); players stand with their
/// centre at 1.5, guards with their feet at 0.5.
/// </summary>
static class S
{
    public static InGameManager M => InGameManager.GetInstance();
    public static GameControler C => M.gameControler;
    public static MapMakerWFC Wfc => M.mapMakerWFC;
    public static Player P(int i = 0) => M.players[i];
    public static EvilGard G(int i = 0) => M.gards[i];

    public static List<int> I(params int[] v) => v.ToList();
    public static List<float> F(params float[] v) => v.ToList();
    public static Objective Obj(GameControler.ObjectiveType t, int count = 1) => new Objective { type = (int)t, count = count };

    public static MapPath Path(string id, params float[] xyz)
    {
        MapPath p = new MapPath { pathId = id };
        for (int i = 0; i < xyz.Length; i += 3) p.paths.Add(new Vector3Map(xyz[i], xyz[i + 1], xyz[i + 2]));
        return p;
    }

    /// <summary>
    /// A floor of blocks over x 0..w-1, z 0..d-1 and the given player start cells (x, z pairs).
    /// </summary>
    public static MapStruct Floor(int w, int d, params int[] players)
    {
        MapStruct m = new MapStruct();
        for (int x = 0; x < w; x++)
            for (int z = 0; z < d; z++) m.staticBLocks.Add(I(x, 0, z));
        for (int i = 0; i < players.Length; i += 2) m.players.Add(I(players[i], 0, players[i + 1]));
        return m;
    }

    /// <summary>
    /// A guard standing at (x, z) on the floor, turned rot degrees, on route id (or none).
    /// </summary>
    public static void Guard(MapStruct m, float x, float z, float rot, LaserSoldiersColor color = LaserSoldiersColor.White,
        string route = "", bool loop = false, params float[] routeXyz)
    {
        m.guards.Add(F(x, 0.5f, z, rot, (int)color, loop ? 1 : 0));
        m.guardsPathIds.Add(route);
        if (routeXyz.Length > 0) m.mapGuardPaths.Add(Path(route, routeXyz));
    }

    /// <summary>
    /// A player standing alone on a block far from everything else.
    /// </summary>
    public static void Remote(MapStruct m)
    {
        m.staticBLocks.Add(I(30, 0, 30));
        m.players.Add(I(30, 0, 30));
    }

    /// <summary>
    /// The loader's spawned objects holding a T (goals, cameras, gates, pickups, platforms...).
    /// </summary>
    public static List<T> Spawned<T>() where T : Component =>
        Wfc.objectToRemainInMemory.Select(o => o.GetComponent<T>()).Where(c => c).ToList();

    public static string Dir => System.IO.Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

    public static void Write(MapStruct m, int level)
    {
        Directory.CreateDirectory(Dir);
        File.WriteAllText(System.IO.Path.Combine(Dir, $"training{level}.txt"), JsonConvert.SerializeObject(m));
    }

    /// <summary>
    /// Loads the level as the menu does and runs until the loader has built it; beforeStart runs
    /// once the level's objects exist and before their first frame.
    /// </summary>
    public static void Load(MapStruct m, int level = 20, Action beforeStart = null, int settle = 6)
    {
        if (m != null) Write(m, level);
        Input.SetAxis("Horizontal", 0);
        Input.SetAxis("Vertical", 0);
        Host.BuildGame(level);
        for (int i = 0; i < 10 && !M.gameStarted(); i++) Host.Frames(1);
        Assert.True(M.gameStarted());
        beforeStart?.Invoke();
        Host.Frames(settle);
    }

    /// <summary>
    /// Runs host command lines; each must succeed.
    /// </summary>
    public static void Run(params string[] lines)
    {
        foreach (string line in lines) Assert.Equal("", Host.Run(line));
    }

    public static void Wait(float seconds) => Host.Frames((int)Math.Round(seconds * 60));

    /// <summary>
    /// Steps frames until the condition holds, at most the given seconds; returns whether it did.
    /// </summary>
    public static bool Until(Func<bool> condition, float seconds)
    {
        for (int i = 0; i < seconds * 60; i++)
        {
            if (condition()) return true;
            Host.Frames(1);
        }
        return condition();
    }

    public static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.05f) =>
        Assert.True((expected - actual).magnitude <= tolerance, $"expected {expected} got {actual}");

    /// <summary>
    /// A dead guard sunk below its floor's top, its body laid flat.
    /// </summary>
    public static void SunkFlat(EvilGard g)
    {
        Assert.True(g.transform.position.y < 0f);
        Assert.True(Vector3.Angle(Quaternion.Euler(-101, 0, 0) * Vector3.up, g.DeathBodyToRotate.localRotation * Vector3.up) < 1f);
    }

    public static bool Shown(Transform t) => t.gameObject.activeSelf;
    public static bool Panel(Transform button) => button.parent.parent.gameObject.activeSelf;
}
