/*
 * Draws a scrolling 24-hour timeline: a 1440-pixel strip with one pixel per minute and a 3-pixel
 * tick every hour, scrolled by the day fraction of the Julian date. Start builds the texture and
 * 24 hour labels. Each frame, Update shifts the strip's uvRect, and Ticks moves each label to
 * match the strip.
 */
using UnityEngine;

/// <summary>
/// TimeLine
/// The timeline on the overpass ground tool
/// </summary>
public class TimeLine : MonoBehaviour
{
    private RectTransform RangeWindow;
    private RectTransform[] TickLine = new RectTransform[24];
    private Rect UV = new Rect(0f, 0f, 1f, 1f);
    private Texture2D texture;
    public Canvas myCanvas;
    private UnityEngine.UI.RawImage image;
    public UnityEngine.UI.Text TickTime;
    private double range;

    private Vector3 Pos = Vector3.down*130;
    private double JulianDay;
    private JulianDate _JD;


    void Start()
    {
        texture = new Texture2D(1440,1,TextureFormat.ARGB32,false);
        Color[] Colors = new Color[1440];

        for (int i = 0; i < 1440; i ++)
        {
            Colors[i].a = 0f;
            // On each multiple of 60 the loop paints three pixels and skips ahead by two. The last
            // tick starts at 1380, so i+2 stays in range. All other pixels keep alpha zero and
            // show as transparent.
            if (i % 60 == 0)
            {
                Colors[i] = new Color(0,0.75f,1f);
                Colors[i+ 1] = new Color(0, 0.75f, 1f);
                Colors[i+ 2] = new Color(0, 0.75f, 1f);
                i += 2;
            }
            
        }
        texture.SetPixels(Colors);
        texture.Apply();

        image = GetComponent<UnityEngine.UI.RawImage>();
        image.texture = texture;

        _JD = JulianDate.Instance;
        RangeWindow = this.GetComponent<RectTransform>();
        for (int i = 0; i <24; i++)
        {

            // Each label is a copy of TickTime parented here, with text running from "00:00" to
            // "23:00".
            TickLine[i] = Instantiate(TickTime, transform).GetComponent<RectTransform>();
            TickLine[i].GetComponent<UnityEngine.UI.Text>().text = i.ToString("D2")+":00";
        }
    }

	
	// Update is called once per frame
	void Update ()
	{
	    JulianDay = _JD.JulianNumber();
        Ticks();
	    UV.x = Mathf.Lerp(0, 1, (float)(JulianDay % 1));

        image.uvRect = UV;

        
	}

    void Ticks()
    {
        for (int i = 0; i < 24; i++)
        {
            // As (JulianDay - i/24) % 1 goes from 0 to 1, label i moves from the right edge to the
            // left. For example, at day fraction 0.5, label 6 gets 0.25 and sits a quarter of the
            // way in from the right.
            Pos.x = Mathf.Lerp(RangeWindow.rect.xMax,RangeWindow.rect.xMin,(float)((JulianDay - (((double)i) / 24))%1));
            TickLine[i].localPosition = Pos;   
        }
    }
}
