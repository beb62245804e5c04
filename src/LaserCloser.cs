/*
 * Blinks a renderer's _BaseColor every blinkTime seconds between full and one-tenth brightness. It
 * uses green while isOn is true and red otherwise, and setClosed and setOpened switch between the
 * two.
 */
using UnityEngine;

public class LaserCloser : MonoBehaviour
{
    public bool isOn = false;
    public Renderer targetRenderer;
    public float lastBlinkg;
    public float blinkTime = 0.25f;
    public bool clorSet;
    public LaserGateOpener LaserGateOpener;
    private void Start()
    {
        lastBlinkg = Time.fixedTime;
    }

    // Update is called once per frame
    void Update()
    {
        // The timer uses Time.fixedTime, so the blink advances with physics time, and each tick
        // flips clorSet before the color is chosen.
        if (Time.fixedTime - lastBlinkg >= blinkTime)
        {
            lastBlinkg = Time.fixedTime;
            clorSet = !clorSet;
            
            
            if (isOn)
            {
                blinkOn();
            }
            else
            {
                blinkOff();
            }
        }
    }

    private void blinkOff()
    {
        Color newColor = Color.red;
        if (!clorSet)
        {
            // Dividing a Color divides alpha as well, so the dim phase is also more transparent.
            newColor /= 10f;
        }

        if (targetRenderer != null)
        {
            targetRenderer.material.SetColor("_BaseColor", newColor);
        }
    }
 
    private void blinkOn()
    {
        Color newColor = Color.green;
        if (!clorSet)
        {
            newColor /= 10f;
        }

        if (targetRenderer != null)
        {
            targetRenderer.material.SetColor("_BaseColor", newColor);
        }
    }

    /// <summary>
    /// Sets isOn, so the blinking turns green.
    /// </summary>
    public void setClosed()
    {
        isOn = true;
    }
    public void setOpened()
    {
        isOn = false;
    }
}
