/*
 * Shows a 2880x1 texture in a RawImage twice its parent's width and scrolls it through uvRect
 * using the two-day fraction of the Julian date. Callers fill the strip either all at once
 * (UpdateFull) or one 720-pixel quarter at a time (ForwardUpdateSegment, BackUpdateSegment). The
 * two segment methods share Step, the start of the current quarter, which takes the values 0,
 * 0.25, 0.5 or 0.75 between calls.
 */
using UnityEngine;

public class OverPassGraph : MonoBehaviour {

    private Texture2D texture;

    private UnityEngine.UI.RawImage image;
    private RectTransform canvas;
    private RectTransform ParentCanvas;
    private Vector2 Size;
    private JulianDate _JD;
    private double ATime;
    private double offset;
    private double LerpValue;
    private Color[] Col = new Color[2880];

    private Rect Pos = new Rect(0f, 0f, 1f, 1f);
    private float Step = 0.75f;

    // Use this for initialization
    void Start () {

        texture = new Texture2D(2880,1,TextureFormat.ARGB32,false);
        _JD = JulianDate.Instance;

        image = GetComponent<UnityEngine.UI.RawImage>();
        canvas = GetComponent<RectTransform>();
        ParentCanvas = transform.parent.GetComponent<RectTransform>();
        Size = canvas.sizeDelta;

        Size.x = ParentCanvas.rect.width * 2f;

        canvas.sizeDelta = Size;

        image.texture = texture;
        ATime = _JD.JulianNumber();
        // offset records the starting phase so that Pos.x begins at 0. For t in [0,1), Lerp(0,1,t)
        // simply returns t.
        offset = Mathd.Lerp(0, 1, (ATime / 2) % 1);

        for (int i = 0; i < 2880; i++)
        {
            // The array starts fully zeroed, so after this step the whole strip is transparent
            // until a caller supplies colours.
            Col[i].a = 0f;
        }
        texture.SetPixels(Col);
        texture.Apply(false);

        Debug.Log("Fast speeds cause error in positioning points");
    }

    public void UpdateFull(Color[] color)
    {
        Step = 0.75f;
        Col = color;
        texture.SetPixels(Col);
        texture.Apply(false);
    }

    public void ForwardUpdateSegment(Color[] color)
    {
        // Step advances before the write and wraps from 0.75 back to 0. The equality tests are
        // reliable because multiples of 0.25 are exact in float. At Step 0.5 the segment writes
        // pixels 1440 through 2159.
        Step += 0.25f;
        if (Step == 1f)
            Step = 0f;
        if (Step == -0.25f)
            Step = 0.75f;
        //Set current pixels
        for (int i = 0; i < 720; i++)
        {
            int k = ((int)(Step * 2880f)) + i;
            texture.SetPixel(k, 1, color[i]);            
        }
        
        texture.Apply(false);
    }

    public void BackUpdateSegment(Color[] color)
    {
        //set current pixels
        for (int i = 0; i < 720; i++)
        {
            int k = ((int)(Step * 2880f)) + i;
            texture.SetPixel(k, 1, color[i]);
        }

        // The backward path writes at the current Step first and then moves back. From 0 it
        // reaches -0.25 and wraps to 0.75.
        Step -= 0.25f;
        if (Step == 1f)
            Step = 0f;
        if (Step == -0.25f)
            Step = 0.75f;

        texture.Apply(false);
    }

    // Update is called once per frame
    void Update () {

        // The value is the fraction of a two-day cycle. The 2880 pixels match the 2880 minutes in
        // two days, one pixel per minute.
        ATime = _JD.JulianNumber()/2 % 1;
        LerpValue = Mathd.Lerp(0,1, ATime) - offset;
        Pos.x = (float) LerpValue;
        image.uvRect = Pos;
    }
}
