/*
 * Toggles three views with keyboard keys: Space fades the VideoPlayer's camera alpha, P fades the
 * movie RawImage and O fades the simulation RawImage. Each key flips its own flag and starts a
 * 0.8-second iTween value tween in the matching direction. iTween then calls one of the three
 * alpha setters below by name with each interpolated value.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class CamSwap : MonoBehaviour
{
    private VideoPlayer Movie;
    public RawImage MovieCanvas;
    public RawImage SimCanvas;
    /// <summary>
    /// Starts true, so the first Space press sets it false and fades the video from 1 to 0.
    /// </summary>
    private bool MainActive = true;
    /// <summary>
    /// Both view flags start false, so the first P or O press fades that canvas in from 0 to 1.
    /// </summary>
    private bool VideoView;
    private bool SimView;

    // Start is called before the first frame update
    void Start()
    {
        Movie = GetComponent<VideoPlayer>();
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            MainActive = !MainActive;
            if (MainActive == false)
            {
                // The onupdate string must match the name of a method on this GameObject, which
                // iTween calls with each value between from and to.
                iTween.ValueTo(gameObject, iTween.Hash("from",  1f, "to", 0f, "time", .8f, "onupdate", "VideoAlpha"));
            }
            else
            {
                iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", 1f, "time", .8f, "onupdate", "VideoAlpha"));
            }       
        }

        if (Input.GetKeyDown(KeyCode.P))
        {
            VideoView = !VideoView;
            if (VideoView == false)
            {
                iTween.ValueTo(gameObject, iTween.Hash("from", 1f, "to", 0f, "time", .8f, "onupdate", "VideoCanvas"));
            }
            else
            {
                iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", 1f, "time", .8f, "onupdate", "VideoCanvas"));
            }
        }

        if (Input.GetKeyDown(KeyCode.O))
        {
            SimView = !SimView;
            if (SimView == false)
            {
                iTween.ValueTo(gameObject, iTween.Hash("from", 1f, "to", 0f, "time", .8f, "onupdate", "SimulationCanvas"));
            }
            else
            {
                iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", 1f, "time", .8f, "onupdate", "SimulationCanvas"));
            }
        }
    }

    void SimulationCanvas (float alpha)
    {
        // Only alpha changes; RGB stays white so the RawImage texture is shown untinted.
        Color fadeColor = Color.white;
        fadeColor.a = alpha;
        SimCanvas.color = fadeColor;
    }

    void VideoCanvas(float alpha)
    {
        Color fadeColor = Color.white;
        fadeColor.a = alpha;
        MovieCanvas.color = fadeColor;
    }

    void VideoAlpha (float alpha)
    {
        Movie.targetCameraAlpha = alpha;
    }
}
