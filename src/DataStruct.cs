/*
 * Declares a nested plain data class of waypoint fields, including a Unity Transform reference.
 */
using UnityEngine;

public class DataStruct
{
    public class WayPointInfo
    {
        public int PrevIndex;
        public int NextIndex;
        public float WaitTime;
        public bool OnCommand;
        public Transform handle;
    }
}
