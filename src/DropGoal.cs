/*
 * When a collider whose object has a Player component enters this trigger, that player's
 * addBodyToGoal is called; other colliders are ignored.
 */
using UnityEngine;

public class DropGoal : MonoBehaviour
{
    // Update is called once per frame
    void Update()
    {
        
    }

    void OnTriggerEnter(Collider other) {
      Player p = other.gameObject.GetComponent<Player>();
       if (p!=null)
       {
         p.addBodyToGoal();
       } 
      
        
    }

    private void OnTriggerExit(Collider other)
    {

    }

}
