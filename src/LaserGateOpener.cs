/*
 * Drives the three Hovl_LaserV2 beams of a gate as one unit. Switching off shortens each beam's
 * MaxLength to 0.05, switching on restores maxRange, and the LaserCloser is told each change. On
 * the first Update it applies startStat and tints the line renderers and particle systems in
 * laserColor. Requests come through public calls or flag fields that Update reads every frame. A
 * temporary switch-off reopens after switchOnTimer seconds, and an alert on the game controller
 * blocks switching off and forces the lasers on.
 */
using UnityEngine;

public class LaserGateOpener : MonoBehaviour
{
    public Hovl_LaserV2 up;
    public LineRenderer lineRendererUp;
    public ParticleSystem particleSystemUp;
    
    public Hovl_LaserV2 middle;
    public LineRenderer lineRendererMiddle;
    public ParticleSystem particleSystemMiddle;
    
    public Hovl_LaserV2 down;
    public LineRenderer lineRendererDown;
    public ParticleSystem particleSystemDown;

    public LaserSoldiersColor laserColor = LaserSoldiersColor.Blue;

    public float maxRange = 4;
    public float switchOnTimer = 3.5f;
    public bool startStat = true;

    public LaserCloser gateCloser;
    
    private void Start()
    {
        
    }

    /// <summary>
    /// Setup runs from the first Update rather than Start, so every referenced beam has already run
    /// its own Start.
    /// </summary>
    private bool init = false;
    

    void initState()
    {
        if(startStat)
        {
            SwitchOnLasers();
        }
        else
        {
            SwitchOffLasers();
        }

        // Colors that don't match a case listed here leave the beams white.
        Color newLaserColor = Color.white;
            switch (laserColor)
            {
                case LaserSoldiersColor.Blue:
                    newLaserColor.r = 90f / 255f;
                    newLaserColor.g = 90f / 255f;
                    newLaserColor.b = 1f;
                
                    break;
                case LaserSoldiersColor.Green:
                    newLaserColor.r = 90f / 255f;
                    newLaserColor.g = 1f;
                    newLaserColor.b = 90f / 255f;
                
                    break;
                
                case LaserSoldiersColor.Yellow:
                    newLaserColor.r = 154f / 255f; 
                    newLaserColor.g = 154f / 255f;
                    newLaserColor.b = 56f / 255f;
                
                    break;
                
                case LaserSoldiersColor.Pink:
                    newLaserColor.r = 131f / 255f; 
                    newLaserColor.g = 31f / 255f;
                    newLaserColor.b = 172f / 255f;
                
                    break;
                case LaserSoldiersColor.Orange:
                    newLaserColor.r = 193f / 255f; 
                    newLaserColor.g = 65f / 255f;
                    newLaserColor.b = 0f / 255f;
                    break;
            }
            
            lineRendererUp.startColor = lineRendererMiddle.startColor = lineRendererDown.startColor = newLaserColor;
            lineRendererUp.endColor = lineRendererMiddle.endColor = lineRendererDown.endColor = newLaserColor;
            // Only the down system is checked, so the middle and up systems must be set whenever
            // the down one is.
            if (particleSystemDown != null)
            {
                ParticleSystem.MainModule mainMiddle = particleSystemMiddle.main;
                ParticleSystem.MainModule mainUp = particleSystemUp.main;
                ParticleSystem.MainModule mainDown = particleSystemDown.main;
                mainMiddle.startColor =
                    mainUp.startColor = mainDown.startColor = newLaserColor;
            }
    }

    public bool m_SwitchOffLasersTemporary;
    public bool m_SwitchOnLasersTimerOn = false;
    private float m_SwitchOffLasersTemporaryStart;
    
    // Update is called once per frame
    void Update()
    {
        if (!init)
        {
            init = true;
            initState();
        }
        
        // The flag is cleared here after one switch-off, and the reopen timer is armed.
        if (m_SwitchOffLasersTemporary)
        {
            SwitchOffLasers();
            m_SwitchOnLasersTimerOn = true;
            m_SwitchOffLasersTemporary = false;
        }

        // && binds tighter than ||, so an alert alone calls SwitchOnLasers every frame. Without an
        // alert, the timer reopens the gate once switchOnTimer seconds have passed since
        // SwitchOffLasersTemporary.
        if (m_SwitchOnLasersTimerOn && (Time.fixedTime - m_SwitchOffLasersTemporaryStart > switchOnTimer) || InGameManager.GetInstance().gameControler.alert)
        {
            SwitchOnLasers();
            m_SwitchOnLasersTimerOn = false;
        }

        // These one-shot flags run after the timer check, so a switch-off flag set in the same
        // frame wins over the timer.
        if (switchOnLaserFlip)
        {
            switchOnLaserFlip = false;
            SwitchOnLasers();
        }

        if (switchOffLaserFlip)
        {
            switchOffLaserFlip = false;
            SwitchOffLasers();
            
        }
    }

    public bool switchOnLaserFlip;
    public bool switchOffLaserFlip;
    public void SwitchOffLasers()
    {
        
        // During an alert, switching off does nothing, so the beams keep their current length.
        if (InGameManager.GetInstance().gameControler.alert)
        {
            return;
        }
        // A length of 0.05 leaves only a short stub, and the beams' boxes shrink to their minimum
        // sizes.
        middle.MaxLength = 0.05f;
        down.MaxLength = 0.05f;
        up.MaxLength = 0.05f;
        gateCloser.setClosed();
    }


    public void SwitchOffLasersTemporary()
    {
        if (InGameManager.GetInstance().gameControler.alert)
        {
            return;
        }

        m_SwitchOffLasersTemporary = true;
        m_SwitchOffLasersTemporaryStart = Time.fixedTime;
    }
    /// <summary>
    /// There is no alert check here, so switching on works in any state.
    /// </summary>
    public void SwitchOnLasers()
    {
        middle.MaxLength = maxRange;
        down.MaxLength = maxRange;
        up.MaxLength = maxRange;
        gateCloser.setOpened();
    }
}
