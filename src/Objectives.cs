using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Objectives of a hand-built level, read when the level is exported.
/// </summary>
public class Objectives : MonoBehaviour
{
    public List<Objective> objectiveList = new List<Objective>();

    public List<Objective> objectives()
    {
        return objectiveList;
    }
}
