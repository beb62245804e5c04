using UnityEngine;

/// <summary>
/// One map grid cell; a new cell holds no water tile.
/// </summary>
public class CellData
{
    public CityWFC.CityMapConstants currentObjCode = CityWFC.CityMapConstants.empty;
    public GameObject gObj;
    public CityWFC.MapGenericConstants gObjType;
}
