/*
 * Plain data holders for a map description, read from JSON in MapLoader: version, mode, player
 * count and weapon counts.
 */
using UnityEngine;

public class Map
{

    public int Version { get; set; }
    public int GameMode { get; set; }
    public int Players { get; set; }
    public Weapons weapons { get; set; }

}

public class Weapons
{
    public int m16 { get; set; }
    public int pistol { get; set; }
    public int shotGun { get; set; }
    public int mp5 { get; set; }
}
