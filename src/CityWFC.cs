/*
 * Picks a tile code for a water cell in a 3D grid from which of its four horizontal neighbours are
 * filled. getGenericFromSpesific collapses a stored code to a generic kind, and
 * getSpecificBlockType sends water to getWaterBlockType, which probes neighbours through
 * isCellFull. updatedNeighbor combines these steps to recompute an existing cell and report
 * whether its code changed. Grid bounds come from MapMakerWFC.maxX, maxY and maxZ.
 */
using System.Collections.Generic;
using UnityEngine;
public class CityWFC
{
    /// <summary>
    /// Specific tile codes kept in CellData.currentObjCode; empty (-1) marks an unfilled cell for
    /// isCellFull.
    /// </summary>
    public enum CityMapConstants
    {
        empty = -1,
        waterBackRight = 0,
        waterFrontRight = 1,
        waterFrontLeft = 2,
        waterBackLeft = 3,
        waterAll = 4,
        waterNone = 5,
    }

    public enum CityMapGenericConstants
    {
        empty = 0,
        waterBlock = 1,
    }

    public enum MapGenericConstants
    {
        empty = 0,
        staticBlock,
        staticRamp
    }


    private static CityMapGenericConstants getGenericFromSpesific(int type)
    {
        // Codes 0 through 15 inclusive count as water; anything else, including empty (-1), maps
        // to the empty kind.
        if (type>= (int)CityMapConstants.waterBackRight && type <= 15)
        {
            return CityMapGenericConstants.waterBlock;
        }
        return CityMapGenericConstants.empty;
    }
    private static List<int> getPossibleObjsForObj(CityMapConstants cell)
    {
        List<int> toReturn = new List<int>();
        toReturn.Add((int)CityMapGenericConstants.empty);
        return toReturn;
    }
    /// <summary>
    /// Offers both generic kinds whatever the map and position; neither argument is read.
    /// </summary>
    public static List<int> listPossibleObj(ref CellData[,,] map, Vector3Int position)
    {
        List<int> toReturn = new List<int>();
        toReturn.Add((int)CityMapGenericConstants.empty);
        toReturn.Add((int)CityMapGenericConstants.waterBlock);
        return toReturn;
    }

    public static int getSpecificBlockType(ref CellData[,,] map, Vector3Int position, CityMapGenericConstants blockType)
    {
        int toReturn = (int)CityMapGenericConstants.empty;

        // Only water has a specific resolver; any other kind returns 0.
        if(blockType == CityMapGenericConstants.waterBlock)
        {
            toReturn = getWaterBlockType(ref map, position);
        }
        return toReturn;
    }

    /// <summary>
    /// Positions outside the grid, null cells and cells holding the empty code all count as not
    /// full, so neighbours at the grid edge can be probed without extra bounds checks.
    /// </summary>
    static bool isCellFull(ref CellData[,,] map, int x, int y, int z)
    {
        if (x < 0 || y < 0 || z < 0)
            return false;
        if (x >= MapMakerWFC.maxX || y >= MapMakerWFC.maxY || z >= MapMakerWFC.maxZ)
            return false;
        //if cell is null 
        if (map[x, y, z] == null) return false;
        //if the code in the list is empty
        if (map[x, y, z].currentObjCode == CityMapConstants.empty)
            return false;
        return true;

    }

    static bool isCellEmpty(ref CellData[,,] map, int x, int y, int z)
    {
        return !isCellFull(ref map, x, y, z);

    }


    static int getWaterBlockType(ref CellData[,,] map, Vector3Int position)
    {
        int toReturn = (int)CityMapGenericConstants.empty;
        int x = position.x;
        int y = position.y;
        int z = position.z;

        bool toLeftCell = false;
        bool toRightCell = false;
        bool fronCell = false;
        bool backCell = false;
        // Only x and z neighbours are read, so cells above or below do not change the result;
        // front is +z and back is -z.
        toLeftCell = isCellFull(ref map, x - 1, y, z);
        toRightCell = isCellFull(ref map, x + 1, y, z);
        fronCell = isCellFull(ref map, x, y, z + 1);
        backCell = isCellFull(ref map, x, y, z - 1);


        if(toLeftCell && toRightCell && fronCell && backCell)
        {
            return (int)CityMapConstants.waterAll;
        }

        if (!toLeftCell && !toRightCell && !fronCell && !backCell)
        {
            return (int)CityMapConstants.waterNone;
        }



        // A corner shape needs exactly two adjacent sides. Example: right and front full with left
        // and back empty gives waterFrontRight (1).
        if (!toLeftCell && toRightCell && fronCell && !backCell)
        {
            return (int)CityMapConstants.waterFrontRight;
        }

        if (toLeftCell && !toRightCell && fronCell && !backCell)
        {
            return (int)CityMapConstants.waterFrontLeft;
        }

        if (!toLeftCell && toRightCell && !fronCell && backCell)
        {
            return (int)CityMapConstants.waterBackRight;
        }

        if (toLeftCell && !toRightCell && !fronCell && backCell)
        {
            return (int)CityMapConstants.waterBackLeft;
        }

        
        // Any other pattern, such as one side, three sides or two opposite sides, returns 0.
        return toReturn;
    }
    public void updateFinalNeighbor(ref CellData[,,] map, Vector3Int position)
    {
        
    }

    /// <summary>
    /// Returns -1 both when no filled cell is there and when the recomputed code equals the stored
    /// one, so -1 means nothing to change. Example: a cell stored as waterNone (5) whose right and
    /// front neighbours are now full resolves to waterFrontRight, and 1 is returned.
    /// </summary>
    public static int updatedNeighbor(ref CellData[,,] map, int x, int y, int z)
    {
        if (x < 0 || y < 0 || z < 0)
            return (int)CityMapConstants.empty;
        if (x >= MapMakerWFC.maxX || y >= MapMakerWFC.maxY || z >= MapMakerWFC.maxZ)
            return (int)CityMapConstants.empty;

        //if cell is null 
        if (map[x, y, z] == null) return (int)CityMapConstants.empty;

        //if the code in the list is empty
        if (map[x, y, z].currentObjCode == CityMapConstants.empty)
            return (int)CityMapConstants.empty;

        int newCode = getSpecificBlockType(ref map, new Vector3Int(x, y, z), getGenericFromSpesific((int)map[x, y, z].currentObjCode));
        if((int)map[x, y, z].currentObjCode == newCode)
        {
            return -1;
        }
        return newCode;
    }
    public void addSideProps(ref CellData[,,] map, Vector3Int position)
    {
        
    }
}
