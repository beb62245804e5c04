using UnityEngine;

public class EndGoal : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Registers with the manager once, on the first frame.
        InGameManager.GetInstance().addEndGoal(this);
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Each Player entering this zone is reported to the manager, which tracks who stands in the
    /// goal.
    /// </summary>
    void OnTriggerEnter(Collider other) {
        Player p = other.gameObject.GetComponent<Player>();
        if(p!=null)
        {
            InGameManager.GetInstance().addPalyerToGoal(p);
        }
    }

    /// <summary>
    /// Leaving the zone withdraws that Player from the goal list.
    /// </summary>
    private void OnTriggerExit(Collider other)
    {
        Player p = other.gameObject.GetComponent<Player>();
        if (p != null)
        {
            InGameManager.GetInstance().removePalyerToGoal(p);
        }
    }

    public  void gameRetry()
    {
    }
}
