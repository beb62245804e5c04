/*
 * Switch for the platforms sharing its code: setSwitchStat copies one state to each platform the
 * manager returns, and Start takes the first platform's state.
 */
using System.Collections.Generic;
using UnityEngine;
using static PlatformMoveCtr;

/// <summary>
/// Switch for every platform sharing its code.
/// </summary>
public class PlatformSwitchCtr : MonoBehaviour
{
    public int switchCode;
    public PlatformStat currentStat;

    void Start()
    {
        List<PlatformMoveCtr> first = InGameManager.GetInstance().findOnePlatformsByCode(switchCode);
        // With no platform found, currentStat keeps the value set on the component.
        if (first.Count > 0)
        {
            currentStat = first[0].currentStat;
        }
    }

    public void setSwitchStat(PlatformStat stat)
    {
        currentStat = stat;
        foreach (PlatformMoveCtr p in InGameManager.GetInstance().findPlatformsByCode(switchCode))
        {
            p.currentStat = stat;
        }
    }
}
