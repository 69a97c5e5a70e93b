/*
 * Drives a dashboard with three categories (geo, solar, radio), each with a coloured badge and a
 * graph of numLines vertical bars, plus gridlines and date labels. Start collects the UI
 * components and waits for DP.ReadFileAL, then fills the badges, bar heights, grid and date axis.
 * Colours come from ValueToColor, which shares its red and green fields across calls. The save
 * button records the graph area's bounds and starts a coroutine that writes it to a PNG at the end
 * of the frame.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Vectrosity;
using UnityEngine.UI;

public class AlertLevels : MonoBehaviour
{
    public DataProcessor DP;

    [NonSerialized]
    public static int numLines = 24;

    public GameObject panelsParent;
    public GameObject textboxesParent;

    Image[] panelImages;
    Text[] textboxes;

    /// <summary>
    /// Latest value per category: index 0 geo, 1 solar, 2 radio.
    /// </summary>
    float[] badgeValues = new float[3];
    /// <summary>
    /// Scratch fields overwritten by every ValueToColor call.
    /// </summary>
    float red, green;

    public GameObject graphArea;
    public Texture2D dataPointCursorTexture;

    /// <summary>
    /// GArt through GAstartY are set by OnSaveButtonClicked and read by SaveScreenShot.
    /// </summary>
    RectTransform GArt;

    int GAwidth, GAheight;
    float GAstartX, GAstartY;
    Vector2 hotSpot = new Vector2();

    public GameObject linesArea;
    RectTransform LArt;

    [NonSerialized]
    public int LAwidth, LAheight;
    

    public GameObject[] xCoordsParent = new GameObject[3];
    Text[] xCoordsTextGeo;
    Text[] xCoordsTextSolar;
    Text[] xCoordsTextRadio;

    public GameObject geoGridLineObject;
    VectorLine geoGridline;

    public GameObject solarGridLineObject;
    VectorLine solarGridline;

    public GameObject radioGridLineObject;
    VectorLine radioGridline;

    List<Vector2> gridPointsList = new List<Vector2>();

    /// <summary>
    /// Cached so each save reuses one yield instruction; ReadPixels needs the frame to be fully
    /// rendered.
    /// </summary>
    WaitForEndOfFrame waitBeforeSave;

    /// <summary>
    /// Four consecutive days used as date-axis labels, filled by GetValue.
    /// </summary>
    DateTime[] graphDates = new DateTime[4];
    public DateTime dataPointLineValue;


    // Geographic magnetic data lines
    public GameObject[] geoLinesParent = new GameObject[numLines];
    VectorLine[] geoLines = new VectorLine[numLines];
    [NonSerialized]
    public float[] geoTimeValues = new float[numLines];
    
    // Solar wind data lines
    public GameObject[] solarLinesParent = new GameObject[numLines];
    VectorLine[] solarLines = new VectorLine[numLines];
    [NonSerialized]
    public float[] solarTimeValues = new float[numLines];

    // Radio frequency grid
    public GameObject[] radioLinesParent = new GameObject[numLines];
    VectorLine[] radioLines = new VectorLine[numLines];
    [NonSerialized]
    public float[] radioTimeValues = new float[numLines];

    // Start is called before the first frame update
    IEnumerator Start()
    {
        xCoordsTextGeo = xCoordsParent[0].GetComponentsInChildren<Text>();
        xCoordsTextSolar = xCoordsParent[1].GetComponentsInChildren<Text>();
        xCoordsTextRadio = xCoordsParent[2].GetComponentsInChildren<Text>();
        
        LArt = (RectTransform)linesArea.transform;
        LAwidth = (int)LArt.rect.width;
        LAheight = (int)LArt.rect.height;

        waitBeforeSave = new WaitForEndOfFrame();

        panelImages = panelsParent.GetComponentsInChildren<Image>();
        textboxes = textboxesParent.GetComponentsInChildren<Text>();      

        // Index i links each parent object to the same slot of its value array; every parent needs
        // a VectorObject2D.
        for (int i = 0; i < numLines; i++)
        {
            geoLines[i] = geoLinesParent[i].GetComponent<VectorObject2D>().vectorLine;
            solarLines[i] = solarLinesParent[i].GetComponent<VectorObject2D>().vectorLine;
            radioLines[i] = radioLinesParent[i].GetComponent<VectorObject2D>().vectorLine;
        }

        geoGridline = geoGridLineObject.GetComponent<VectorObject2D>().vectorLine;
        solarGridline = solarGridLineObject.GetComponent<VectorObject2D>().vectorLine;
        radioGridline = radioGridLineObject.GetComponent<VectorObject2D>().vectorLine;

        // Order matters: the file is read first, and UpdateBadges sets graphDates, so both must run
        // before the bars and the date axis are drawn.
        yield return DP.ReadFileAL();
        UpdateBadges();
        SetYPixelValue();
        SetGridLines();
        SetDateAxis();

    }


    public void UpdateBadges()
    {
        GetValue();

        for (int i = 0; i < 3; i++)
        {
            panelImages[i].color = ValueToColor(badgeValues[i]);
            // One decimal place, so 0.84 shows as "0.8".
            textboxes[i].text = badgeValues[i].ToString("0.0");
        }
    }

    /// <summary>
    /// Maps 0 to red, 0.5 to yellow and 1 to green: 0.25 gives red 1, green 0.5; 0.75 gives red
    /// 0.5, green 1.
    /// </summary>
    public Color ValueToColor(float value)
    {  
        if (value <= .5f)
        {
            red = 1;
            green = (2 * value);           
        }
        else
        {
            red = (2f - (2 * value));
            green = 1;
        }
        return new Color(red, green, 0, 1);
    }

    public List<Vector2> CalculateGridLines()
    {
        gridPointsList.Clear();

        Vector2 gridPoint;

        // Vertical lines every 12 pixels starting at x = 1, each added as a bottom and top point
        // pair; a width of 290 gives x = 1, 13, ..., 289.
        for (int i =1; i < LAwidth; i+=12) 
        {
            gridPoint.x = i;
            gridPoint.y = 0;
            gridPointsList.Add(gridPoint);

            gridPoint.x = i;
            gridPoint.y = LAheight;
            gridPointsList.Add(gridPoint);
        }

        // Horizontal lines every 7 pixels from y = 0, each added as a left and right point pair.
        for (int j = 0; j < LAheight; j+=7)
        {

            gridPoint.x = 0;
            gridPoint.y = j;
            gridPointsList.Add(gridPoint);

            gridPoint.x = LAwidth;
            gridPoint.y = j;
            gridPointsList.Add(gridPoint);           
        }
        
        // A copy is returned, so a later refill does not empty the lists the gridlines hold.
        return new List<Vector2>(gridPointsList);
    }

    public void GetValue()
    {
        // The three value arrays are filled by DP.ReadFileAL, which Start runs first. The badges show
        // the last of the entries.
        badgeValues[0] = geoTimeValues[numLines-1];
        badgeValues[1] = solarTimeValues[numLines - 1];
        badgeValues[2] = radioTimeValues[numLines - 1];
        // Starts from a fixed date, not from the data read.
        graphDates[0] = new DateTime(2018, 3, 5);
        graphDates[1] = graphDates[0].AddDays(1);
        graphDates[2] = graphDates[1].AddDays(1);
        graphDates[3] = graphDates[2].AddDays(1);
    }

    public void SetYPixelValue()
    {
        Vector2 p1;

        for (int i = 0; i < numLines; i++)
        {
            p1 = geoLines[i].points2[1];
            // Only the bar's second point moves: value 1 gives y = 0, value 0.5 gives 35.5, value
            // 0 gives 71.
            p1.y = 71 - ((geoTimeValues[i] * 71));
            geoLines[i].points2[1] = p1;
            geoLines[i].color = ValueToColor(geoTimeValues[i]);
            geoLines[i].Draw();
            
            p1 = solarLines[i].points2[1];
            p1.y = 71 - ((solarTimeValues[i] * 71));
            solarLines[i].points2[1] = p1;
            solarLines[i].color = ValueToColor(solarTimeValues[i]);
            solarLines[i].Draw();

            p1 = radioLines[i].points2[1];
            p1.y = 71 - ((radioTimeValues[i] * 71));
            radioLines[i].points2[1] = p1;
            radioLines[i].color = ValueToColor(radioTimeValues[i]);
            radioLines[i].Draw();
        } 
    }

    public void SetDateAxis()
    {
        for (int i = 0; i < 4; i++)
        {
            // Same four labels on all three graphs, as day number and short month.
            xCoordsTextGeo[i].text = graphDates[i].ToString("dd MMM");
            xCoordsTextSolar[i].text = graphDates[i].ToString("dd MMM");
            xCoordsTextRadio[i].text = graphDates[i].ToString("dd MMM");
        }
    }

    public void SetGridLines()
    {
        // One new list is assigned to all three gridlines, so they share it.
        List<Vector2> gridPoints = CalculateGridLines();

        geoGridline.points2.Clear();
        geoGridline.points2 = gridPoints;
        geoGridline.Draw();

        solarGridline.points2.Clear();
        solarGridline.points2 = gridPoints;
        solarGridline.Draw();

        radioGridline.points2.Clear();
        radioGridline.points2 = gridPoints;
        radioGridline.Draw();
    }

    public void OnSaveButtonClicked()
    {
        GArt = (RectTransform)graphArea.transform;
        GAwidth = (int)GArt.rect.width;
        GAheight = (int)GArt.rect.height;
        // Position less half the size gives the lower-left corner when the pivot is centred;
        // GAwidth / 2 is integer division.
        GAstartX = graphArea.transform.position.x - (GAwidth / 2);
        GAstartY = graphArea.transform.position.y - (GAheight / 2);


        StartCoroutine(SaveScreenShot());
    }

    private IEnumerator SaveScreenShot()
    {
        yield return waitBeforeSave;

        Texture2D tex = new Texture2D(GAwidth, GAheight);
        // Offsets the capture by 2 pixels in x and y and trims 2 pixels from the height.
        Rect captureRect = new Rect(GAstartX + 2, GAstartY + 2, GAwidth, GAheight - 2);

        tex.ReadPixels(captureRect, 0, 0);
        tex.Apply();

        byte[] bytes = tex.EncodeToPNG();
        // The texture is freed once its PNG bytes exist.
        Destroy(tex);

        string path = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        // Fixed file name, so each save replaces the previous screenshot.
        string saveFilePath = Path.Combine(path, "ScreenShot.png");

        // Only ArgumentException is caught; other exceptions from the write, such as IOException,
        // are not handled here.
        try
        {
            File.WriteAllBytes(saveFilePath, bytes);
        }
        catch (ArgumentException)
        {
        }
    }

    public void SetPIGICursor()
    {       
        // A null texture restores the system default cursor.
        Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);       
    }

    public void SetGraphCursor()
    {
        // Centres the hotspot on the texture; odd sizes round down through integer division.
        hotSpot.x = dataPointCursorTexture.width / 2;
        hotSpot.y = dataPointCursorTexture.height / 2;
        Cursor.SetCursor(dataPointCursorTexture, hotSpot, CursorMode.Auto);
    }
}
