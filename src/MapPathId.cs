using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Collects the world positions of this object's children, in child order, as a guard patrol route
/// and registers it under pathId.
/// </summary>
public class MapPathId : MonoBehaviour
{
    List<Vector3> pathing;
    public String pathId;

    void Awake()
    {
        pathing = new List<Vector3>();
        for (int i = 0; i < this.transform.childCount; i++)
        {
            var next = transform.GetChild(i);
            pathing.Add(next.position);
        }

        // Registered in Awake so the route is known to InGameManager before any guard asks for it
        // in Start.
        InGameManager.GetInstance().addGuardPath(this, pathId);
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public List<Vector3> getPathing() { return pathing; }
}
