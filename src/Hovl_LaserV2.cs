/*
 * Casts a forward laser each frame and draws it with a LineRenderer from this object to the first
 * hit, or to MaxLength when nothing is hit. The hit effect is placed at the end point, and the
 * texture tiling follows the beam length. When haveCollider is set, Start adds a solid box and a
 * trigger box, and updateCollider resizes both each frame to span the beam. A parent turned a
 * quarter turn swaps the box axes. DisablePrepare hides the beam and stops the raycast part of
 * Update for good.
 */
using UnityEngine;

public class Hovl_LaserV2 : MonoBehaviour
{
    public int damageOverTime = 30;
    public GameObject HitEffect;
    public float HitOffset;
    public bool useLaserRotation;
    public float MaxLength;
    private LineRenderer Laser;
    private bool LaserSaver;
    private bool UpdateSaver;
    private ParticleSystem[] Effects;
    private ParticleSystem[] Hit;
    public float MainTextureLength = 1f;
    public float NoiseTextureLength = 1f;
    /// <summary>
    /// Holds the tiling for _MainTex (x, y) and _Noise (z, w). Update writes x and z from the beam
    /// length, and y and w stay at 1.
    /// </summary>
    private Vector4 Length = new Vector4(1f,1f,1f,1f);

    //Hit Box
    public BoxCollider collider;
    public BoxCollider colliderTrigguer;
    public bool haveCollider;
    public float boxMinSize = 0.1f;
    public float boxTrigguerMinSize = 0.4f;
    public Transform parentRotation;
    public bool flipColliderSizes;

    void Start()
    {
        // Start adds both boxes to this object. Their size and center are set later by
        // updateCollider, so they only match the beam after the first Update.
        if (haveCollider)
        {
            collider = gameObject.AddComponent<BoxCollider>();
            colliderTrigguer = gameObject.AddComponent<BoxCollider>();
            colliderTrigguer.isTrigger = true;
        }
        Laser = GetComponent<LineRenderer>();
        Effects = GetComponentsInChildren<ParticleSystem>();
        Hit = HitEffect.GetComponentsInChildren<ParticleSystem>();

        // Gates turned a quarter turn sideways get their X and Z box sizes swapped. Euler angles
        // come back in 0..360, so -90 is reported as 270.
        if (parentRotation.eulerAngles.y == 90f || parentRotation.eulerAngles.y == 270f)
        {
            flipColliderSizes = true;
        }
    }

    void Update()
    {
        // This applies the Length computed in the previous frame, so the tiling lags the beam by
        // one frame.
        Laser.material.SetTextureScale("_MainTex", new Vector2(Length[0],Length[1]));
        Laser.material.SetTextureScale("_Noise", new Vector2(Length[2], Length[3]));
        
        // DisablePrepare sets UpdateSaver, which freezes the beam, effects and boxes while the
        // texture lines above keep running.
        if (Laser != null && !UpdateSaver)
        {
            Laser.SetPosition(0, transform.position);

            RaycastHit hit;
            LayerMask laserBoxMask = LayerMask.GetMask("LaserBox");

            // The inverted mask casts against every layer except LaserBox.
            if (Physics.Raycast(transform.position, transform.TransformDirection(Vector3.forward), out hit, MaxLength, ~laserBoxMask))
            {
                Laser.SetPosition(1, hit.point);
                updateCollider(hit.point);
                HitEffect.transform.position = hit.point + hit.normal * HitOffset;
                if (useLaserRotation)
                {
                    HitEffect.transform.rotation = transform.rotation;
                }
                else
                {
                    HitEffect.transform.LookAt(hit.point + hit.normal);
                }
                foreach (ParticleSystem effect in Effects)
                {
                    if (!effect.isPlaying)
                    {
                        effect.Play();
                    }
                }

                // Tiling grows with distance. For example, a hit 4 units away with
                // MainTextureLength 1 repeats the main texture 4 times along the beam.
                Length[0] = MainTextureLength * Vector3.Distance(transform.position, hit.point);
                Length[2] = NoiseTextureLength * Vector3.Distance(transform.position, hit.point);
                
            }
            else
            {
                Vector3 endPoint = transform.position + transform.forward * MaxLength;
                Laser.SetPosition(1, endPoint);
                updateCollider(endPoint);
                HitEffect.transform.position = endPoint;
                // With no hit, only the hit particle systems are stopped. The Effects started on a
                // hit keep playing.
                foreach (ParticleSystem effect in Hit)
                {
                    if (effect.isPlaying)
                    {
                        effect.Stop();
                    }
                }

                Length[0] = MainTextureLength * Vector3.Distance(transform.position, endPoint);
                Length[2] = NoiseTextureLength * Vector3.Distance(transform.position, endPoint);
            }
            
            // LaserSaver makes this turn the renderer on only once, so a renderer switched off
            // elsewhere is not re-enabled here.
            if (!Laser.enabled && !LaserSaver)
            {
                LaserSaver = true;
                Laser.enabled = true;
            }
        }
    }

    /// <summary>
    /// Sizes the boxes from the horizontal X and Z distance to the end point and ignores height.
    /// Each axis is raised to a minimum, and the center is set to half the length along local Z so
    /// the box starts at the laser origin. For example, an origin at 0 and an end at (0.5, 0, 3)
    /// give size (0.5, 0.1, 3) and center (0, 0, 1.5).
    /// </summary>
    void updateCollider(Vector3 point)
    {
        if (collider != null)
        {
            float absX = Mathf.Abs(transform.position.x - point.x);
            float absZ = Mathf.Abs(transform.position.z - point.z);
            if (absX < boxMinSize)
            {
                absX = boxMinSize;
            }

            if (absZ < boxMinSize)
            {
                absZ = boxMinSize;
            }

            
            // On a turned gate, world X is the beam's length. An end at (3, 0, 0.02) gives absZ
            // 0.1, so the size is (0.1, 0.1, 3) and the center is (0, 0, 1.5).
            if (flipColliderSizes)
            {
                collider.size = new Vector3(absZ, boxMinSize, absX);
                collider.center = new Vector3(0, 0, absX/2);
            }
            else
            {
                collider.size = new Vector3(absX, boxMinSize, absZ);
                collider.center = new Vector3(0, 0, absZ/2);
            }
        }

        if (colliderTrigguer != null)
        {
            float absX = Mathf.Abs(transform.position.x - point.x);
            float absZ = Mathf.Abs(transform.position.z - point.z);
            // Sizes below boxTrigguerMinSize are raised to it.
            if (absX < boxTrigguerMinSize)
            {
                absX = boxTrigguerMinSize;
            }

            if (absZ < boxTrigguerMinSize )
            {
                absZ = boxTrigguerMinSize;
            }

            
            if (flipColliderSizes)
            {
                colliderTrigguer.size = new Vector3(absZ, boxTrigguerMinSize, absX);
                colliderTrigguer.center = new Vector3(0, 0, absX/2);
            }
            else
            {
                colliderTrigguer.size = new Vector3(absX, boxTrigguerMinSize, absZ);
                colliderTrigguer.center = new Vector3(0, 0, absZ/2);
            }
        }
        
        
    }

    /// <summary>
    /// Nothing shown clears UpdateSaver, so after this call the beam stays hidden and frozen even
    /// if MaxLength changes.
    /// </summary>
    public void DisablePrepare()
    {
        if (Laser != null)
        {
            Laser.enabled = false;
        }
        UpdateSaver = true;
        if (Effects != null)
        {
            foreach (ParticleSystem effect in Effects)
            {
                if (effect.isPlaying)
                {
                    effect.Stop();
                }
            }
        }
    }
}
