using UnityEngine;

/// <summary>
/// Smoke cloud: a trigger on the Smoke layer that hides players inside it until it clears after
/// lifeTime seconds.
/// </summary>
public class grenad : MonoBehaviour
{
    public float lifeTime = 10f;
    private float startTime;

    void Awake()
    {
        gameObject.layer = LayerMask.NameToLayer("Smoke");
    }

    void Start()
    {
        startTime = Time.fixedTime;
        InGameManager.GetInstance().gameControler.activeGrenads.Add(this);
    }

    void Update()
    {
        if (Time.fixedTime - startTime < lifeTime)
        {
            return;
        }
        InGameManager.GetInstance().gameControler.activeGrenads.Remove(this);
        InGameManager.GetInstance().removeSmokeGrenadFromAllPlayers(this);
        Destroy(gameObject);
    }
}
