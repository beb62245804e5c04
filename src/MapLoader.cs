/*
 * Spawns player characters, their field-of-view objects and UI list entries from a map description
 * when the scene starts. Awake registers the loader with InGameManager so later selection calls
 * can read its players array, and Start selects the first player once all of them exist.
 */
using UnityEngine;
using Newtonsoft.Json;

public class MapLoader : MonoBehaviour
{

    public Transform uiPlayerListHolder;
    public GameObject uiPlayerListPrefab;
    public GameObject fieldOfViewPrefab;
    public GameObject[] playersPrefab;
    public GameObject[] swatsTruck;

    public Humain[] players { get; set; }
    public GameObject[] fieldOfViews;
    private Map map;

    private void Awake()
    {
        InGameManager.GetInstance().m_MapLoader = this;
    }
    private void Start()
    {
        
        string mapJson = "{\r\n  \"Version\": 1,\r\n  \"GameMode\": 1,\r\n  \"Players\": 6,\r\n  \"weapons\":{\r\n      \"m16\": 2,\r\n      \"pistol\": 1,\r\n      \"shotGun\": 0,\r\n      \"mp5\": 0\r\n  }\r\n}";
        // The embedded JSON sets Players to 6, which sizes both arrays below.
        map = JsonConvert.DeserializeObject<Map>(mapJson);
        int playersCount = map.Players;
        players = new Humain[playersCount];
        fieldOfViews = new GameObject[playersCount];
        var startPos = swatsTruck[0].transform.position;
        // Every player starts at this fixed point; players 1 and 2 are then moved and turned to
        // their own spots.
        startPos = new Vector3(50f, 0f, 50f);

        for (int i = 0; i < playersCount; i++)
        {

            players[i] = Instantiate(playersPrefab[0]).GetComponent<Humain>();
            players[i].transform.position = startPos;
            if (i == 1)
            {
                players[i].transform.localPosition = new Vector3(57.1f, 0f, 52.1f);
                players[i].transform.localEulerAngles = new Vector3(0f, -88f, 0f);
            }
            else if (i == 2)
            {
                players[i].transform.localPosition = new Vector3(55f, 0f, 50f);
                players[i].transform.localEulerAngles = new Vector3(0f, 7.27f, 0f);
            }
            fieldOfViews[i] = Instantiate(fieldOfViewPrefab);
            fieldOfViews[i].GetComponent<FieldOfView>().playerToFollowViewPoint = players[i].transform.Find("viewPoint");

            // UI entries are made for indices 0 to 4 only, so at most five appear.
            if (i <= 4)
            {
                GameObject ui = Instantiate(uiPlayerListPrefab);
                ui.name = i.ToString();
                ui.transform.localScale = new Vector3(1f, 1f, 1f);
                ui.transform.SetParent(uiPlayerListHolder);
                // Scale is set again after SetParent because keeping the world transform while
                // reparenting can change the local scale.
                ui.transform.localScale = new Vector3(1f, 1f, 1f);
                ui.SetActive(true);
            }

        }
        InGameManager.GetInstance().playerSelected(0);

    }

    // Update is called once per frame
    void Update()
    {

    }
}
