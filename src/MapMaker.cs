/*
 * Holds the data shapes for a level layout and its paths. MapPath pairs a path id with points
 * stored as Vector3Map, and its two static helpers copy point lists between Vector3Map and Unity's
 * Vector3 component by component. MapStruct gathers all layout lists in one object.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

public class MapPath
{
    public string pathId;
    public List<Vector3Map> paths;
    public MapPath()
    {
        // A new MapPath starts with an empty point list, not null.
        paths = new List<Vector3Map>();
    }

    /// <summary>
    /// Builds a new list in the same order; an empty input gives an empty output.
    /// </summary>
    public static List<Vector3> MapVector3ToVector3(List<Vector3Map> value)
    {
        List<Vector3> toReturn = new List<Vector3>();
        foreach(Vector3Map point in value)
        {
            toReturn.Add(new Vector3(point.x, point.y, point.z));
        }
        return toReturn;
    }
    public static List<Vector3Map> Vector3To3MapVector3(List<Vector3> value)
    {
        List<Vector3Map> toReturn = new List<Vector3Map>();
        foreach (Vector3 point in value)
        {   
            toReturn.Add(new Vector3Map(point.x, point.y, point.z));
        }
        return toReturn;
    }
}


public class MapStruct
{
    public List<List<int>> staticBLocks;
    public List<List<int>> staticRamps;
    public List<List<int>> players;
    public List<List<int>> endGoal;
    public List<List<float>> guards;
    public List<List<float>> cameras;
    public List<List<int>> weaponsPickup;
    public List<Objective> objectives;
    public List<MapPath> mapGuardPaths;
    public List<MapPath> mapPlatformPaths;
    public List<string> guardsPathIds;
    public List<List<int>> dropBodyGoal;
    public List<List<int>> laserWalls;
    public List<List<int>> platformsCtr;
    public List<List<int>> platforms;
    public string tips;
    /// <summary>
    /// Every list starts empty rather than null, so a fresh instance can be filled or walked
    /// directly; tips gets a default text.
    /// </summary>
    public MapStruct()
    {
        staticBLocks = new List<List<int>>();
        staticRamps = new List<List<int>>();
        players = new List<List<int>>();
        endGoal = new List<List<int>>();
        dropBodyGoal = new List<List<int>>();
        weaponsPickup = new List<List<int>>();
        laserWalls = new List<List<int>>();
        platformsCtr = new List<List<int>>();
        platforms = new List<List<int>>();
        guards = new List<List<float>>();
        cameras = new List<List<float>>();
        objectives = new List<Objective>();
        mapGuardPaths = new List<MapPath>();
        mapPlatformPaths = new List<MapPath>();
        guardsPathIds = new List<string>();
        tips = "Good Luck ...";
    }
}
