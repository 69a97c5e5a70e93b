/*
 * Runs a launch sequence as a state machine stepped each frame. A countdown ends five seconds
 * after Start. An ascent then raises velocity and altitude with frame time and updates the text
 * readouts, needle gauges and sky elevation. Past 90 km a deploy phase also enables the engine
 * object and moves the craft forward. Phase_Two is never assigned here, so it would fall to the
 * default case.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class Data : MonoBehaviour
{
    public double Mass;
    public double G;
    public double Velocity;
    public double Altitude;

    public Text TVelocity;
    public Text TAltitude;
    public Text Tminus;

    public Image SpeedNeedle;
    public Image AltitudeNeedle;

    public GameObject Engine;
    public GameObject Craft;

    /// <summary>
    /// UTC moment the countdown hits zero; both the T- and T+ clocks measure from it.
    /// </summary>
    DateTime LaunchTime;
    TimeSpan mTimeSpan;
    Vector3 rotate;

    public AzureSkyController sky;

    enum State
    {
        CountDown,
        Launch,
        Deploy,
        Phase_Two
    }

    /// <summary>
    /// Never initialised, so it starts at CountDown, the enum's first value.
    /// </summary>
    State Phase;
    // Start is called before the first frame update
    void Start()
    {
        LaunchTime = System.DateTime.UtcNow.AddSeconds(5);
        TVelocity.text = Velocity + "\nKM/H";
        TAltitude.text = Altitude + "\nKM";
    }

    // Update is called once per frame
    void Update()
    {
        switch (Phase)
        {
            case State.CountDown:
                if(LaunchTime < System.DateTime.UtcNow)
                {
                    Phase = State.Launch;

                }
                else
                {
                    mTimeSpan = (LaunchTime - System.DateTime.UtcNow);
                    // The span becomes a DateTime counted from tick zero so it can be formatted;
                    // 3.25 s left shows "T -0:00:03.25".
                    DateTime T = new DateTime(mTimeSpan.Ticks);
                    Tminus.text = "T -" + T.ToString("H:mm:ss.ff");

                }
                break;
                
            case State.Launch:

                Ascend();
                // With altitude starting at 0 and gaining 5 per second, this happens about 18
                // seconds after launch.
                if(Altitude > 90)
                {
                    Phase = State.Deploy;
                }

                              
                break;
                
            case State.Deploy:
                Ascend();
                Engine.SetActive(true);
                // Moves 0.1 units along the craft's local forward axis each frame, not scaled by
                // deltaTime.
                Craft.transform.Translate(Vector3.forward * .1f);
                break;

            default:
                break;
        }
    }

    void Ascend ()
    {
        mTimeSpan = (System.DateTime.UtcNow - LaunchTime);
        DateTime T = new DateTime(mTimeSpan.Ticks);
        Tminus.text = "T +" + T.ToString("H:mm:ss.ff");

        // Velocity gains 50 and altitude 5 per second of frame time.
        Velocity = Velocity + Time.deltaTime * 50f;
        Altitude = Altitude + Time.deltaTime * 5f;
        TVelocity.text = Velocity.ToString("N0") + "\nKM /H";
        TAltitude.text = Altitude.ToString("N1") + "\nKM";

        // Sky elevation tracks altitude as a fraction of 400 and stops changing once altitude
        // reaches 400.
        if((float)(Altitude / 400.0f) < 1f)
            sky.Azure_PrecomputedSkyElevation = (float)(Altitude / 400.0f);

        // Needles sweep from 110 degrees at zero to -105 at full scale (12000 for speed, 1000 for
        // altitude), clamped by Lerp; velocity 6000 gives t 0.5 and z 2.5.
        rotate.z = Mathf.Lerp(110f, -105, (float)Velocity /12000F);
        SpeedNeedle.rectTransform.eulerAngles = rotate;
        rotate.z = Mathf.Lerp(110f, -105, (float)Altitude / 1000);
        AltitudeNeedle.rectTransform.eulerAngles = rotate;
    }
}
