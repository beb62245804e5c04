/*
 * Turns left mouse clicks into game commands and does nothing while the manager reports that the
 * UI is about to take the click. In construction mode, a click on the Buildable layer sends the
 * hit point to the manager. Otherwise a click records the map point, then selects a clicked player
 * or adds the hit point as a waypoint for the manager's current humain.
 */
using UnityEngine;

public class GameClickActions : MonoBehaviour
{
    /// <summary>
    /// Set only on player clicks; waypoints go to the manager's m_currentHumain, not to this field.
    /// </summary>
    public Humain currentHumain;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (InGameManager.GetInstance().UI_AboutToInteract) { return; }
        if (InGameManager.GetInstance().constructionMode)
        {
            inGameConstruction();
        }
        else
        {
            inGamePlaying();
        }
        
    }

    void inGamePlaying()
    {
        if (Input.GetMouseButtonDown(0))
        {
            RaycastHit hit;
            // Rays reach 100 units and only these four layers count. Hits on the path join or
            // handle layers record the click point but trigger nothing else here.
            if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 100, LayerMask.GetMask(new string[] {
                GameConstants.WalkableLayer, 
                GameConstants.PathJoinLayer,
                GameConstants.PathHandleLayer,
                GameConstants.PlayerLayer})))
                {
                    InGameManager.GetInstance().isLastMapClicked = true;
                    InGameManager.GetInstance().lastMapClicked = hit.point;

                    if (hit.transform.gameObject.layer == LayerMask.NameToLayer(GameConstants.PlayerLayer))
                    {
                        currentHumain = hit.transform.gameObject.GetComponent<Humain>();
                        InGameManager.GetInstance().playerSelected(currentHumain);
                    }
                    else if (hit.transform.gameObject.layer == LayerMask.NameToLayer(GameConstants.WalkableLayer))
                    {
                        // Ground clicks made while no humain is selected are ignored.
                        if (InGameManager.GetInstance().m_currentHumain != null)
                        {
                            InGameManager.GetInstance().m_currentHumain.AddWayPoint(hit.point);
                        }                        
                    }
                }
              
        }
    }

    void inGameConstruction()
    {
        if (Input.GetMouseButtonDown(0))
        {
            RaycastHit hit;
            if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 100, LayerMask.GetMask(GameConstants.Buildable)))
            {                
                Vector3 tile = hit.point;
                InGameManager.GetInstance().mouseMapClicked(tile);
            }

        }
    }
}
