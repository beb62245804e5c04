/*
 * Holds the EvilGard linked to the object carrying this component.
 */
using UnityEngine;

public class guardBodyPickup : MonoBehaviour
{
    public EvilGard guard = null;
}
