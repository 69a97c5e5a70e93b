/* This script is attached to the particle graph GameObject and creates the
 * data lines, gird lines, data point cursor and other options inside the
 * particle graph.
 */

using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Vectrosity;

public class PEGraph : MonoBehaviour
{
    public GameObject dataProcessorObject;
    public DataProcessor DP;
    public GameObject solarEmissionsObject;
    SolarEmissions SE;
    public GameObject alertLevelsObject;
    AlertLevels AL;

    // the available data plots
    [System.NonSerialized]
    public List<double>[] peFullLists = new List<double>[10];
    [System.NonSerialized]
    public List<double>[] pePlotLists = new List<double>[10];

    // corresponding data legends and graph lines in inspector
    public GameObject[] legendEntries = new GameObject[10];
    public GameObject[] lineObjects = new GameObject[10];
    [System.NonSerialized]
    public VectorLine[] lines = new VectorLine[10];

    void Awake()
    {
        for (int i = 0; i < 10; i++)
        {
            pePlotLists[i] = new List<double>();
            peFullLists[i] = new List<double>();
        }
        peActivated = new bool[10];
        // find and store the children game objects of peTogglesParent
        peToggles = peTogglesParent.GetComponentsInChildren<Toggle>();
        // find and store the children game objects of allTogglesParent
        allToggles = allTogglesParent.GetComponentsInChildren<Toggle>();
        // get RectTransform for the graph and particle graph window
        graphWindowRectTransform = graphWindow.GetComponent<RectTransform>();
        peGraphWindowRectTransform = peGraphWindow.GetComponent<RectTransform>();
        // get class on data processor object
        DP = dataProcessorObject.GetComponent<DataProcessor>();
        SE = solarEmissionsObject.GetComponent<SolarEmissions>();
        AL = alertLevelsObject.GetComponent<AlertLevels>();
        // Awaitables are built once and reused by every coroutine run.
        waitForDownload = new WaitUntil(() => DP.textfile.isDone);
        waitBeforeSave = new WaitForEndOfFrame();

        // getting in components in the inspector
        for (int i = 0; i < 10; i++){ lines[i] = lineObjects[i].GetComponent<VectorObject2D>().vectorLine; }
        gridline = gridLineObject.GetComponent<VectorObject2D>().vectorLine;
        xCoordsText = xCoordsParent.GetComponentsInChildren<Text>();
        yCoordsText = yCoordsParent.GetComponentsInChildren<Text>();
        errorText = errorText.GetComponent<Text>();
        titleRangeText = titleRangeText.GetComponent<Text>();
        inputArray = dateInputs.GetComponentsInChildren<InputField>();

        // find attributes for graphArea RectTransform GameObject, find bottom left coordinates of zoomed graph
        GArt = graphArea.transform as RectTransform;
        GAwidth = (int)GArt.rect.width;
        GAheight = (int)GArt.rect.height;
        // The start coordinates assume a centred pivot: the centre minus half the size gives the
        // bottom-left corner.
        GAstartX = (graphArea.transform.position.x - GAwidth / 2);
        GAstartY = (graphArea.transform.position.y - GAheight / 2);

        // find attributes for linesArea RectTransform GameObject, find bottom left coordinates
        LArt = linesArea.transform as RectTransform;
        LAwidth = (int)LArt.rect.width;
        LAheight = (int)LArt.rect.height;
        LAstartX = (linesArea.transform.position.x - LAwidth / 2);
        LAstartY = (linesArea.transform.position.y - LAheight / 2);

        //LimitValues
        LimitValues = new double[2];

        xCoordsTransform = xCoordsParent.GetComponentsInChildren<Transform>();
        yCoordsTransform = yCoordsParent.GetComponentsInChildren<Transform>();

        // attributes for linesArea2 RectTransform GameObject, find bottom left coordinates
        LArt2 = linesArea2.transform as RectTransform;
        LAw2 = (int)LArt2.rect.width;
        LAh2 = (int)LArt2.rect.height;
        // These initial sizes are the baseline that zoom divides by the slider value.
        LAw2Initial = LAw2;
        LAh2Initial = LAh2;
        LAstartx2 = linesArea2.transform.position.x;
        LAstarty2 = linesArea2.transform.position.y;
        LAstartX2Initial = LAstartx2;

        // The grid is drawn at startup whatever state the toggle is in.
        UpdateGrid();
    }

    // updates information regarding the data point cursor
    void Update()
    {
        if (Input.GetMouseButtonDown(0) && mouseOverGraph)
        {
            // Clicking the graph puts this window on top of its siblings.
            peGraphWindowRectTransform.SetAsLastSibling();
            if (dataPointBoxParent.activeInHierarchy && mouseInLineArea)
            {
                // Clicking inside the line area freezes or releases the cursor; clicks elsewhere
                // on the graph only bring it to the front.
                moveLine = !moveLine;
            }
        }

        if (dataPointBoxParent.activeInHierarchy && moveLine && !loadingCanvas.activeInHierarchy)
        {
            // find Graph Limit UTC and pixel values, update x and y coordinates on graph
            FindGraphLimits();
            double mousePos = Input.mousePosition.x;
            // The mouse x is clamped to the visible lines area, so the cursor never reads outside
            // the plotted range.
            if (mousePos < xMinPixel)
            {
                mousePos = xMinPixel;
            }
            if (mousePos > xMaxPixel)
            {
                mousePos = xMaxPixel;
            }
            // find time corresponding to mouse position
            DateTime time = FindXCoordinate(mousePos);
            int index = FindIndex(time);
            // A time earlier than the first plotted sample gives a negative estimate, so the
            // cursor is pinned to the first sample.
            if (index < 0){ index = 0; }
            // update data point cursor position
            Vector3 position;
            double dataPointValue = 0;
            double YPixelNumber = 0;
            for (int i = 0; i < 10; i++)
            {
                if (peActivated[i])
                {
                    // The index is clamped to the last entry of each active list, and the clamped
                    // value carries on to the lists checked after it.
                    if (index > pePlotLists[i].Count() - 1)
                    {
                        index = pePlotLists[i].Count() - 1;
                    }
                    // value at selected index
                    dataPointValue = peFullLists[i][index + startCount];

                    // position on y-axis corresponding to line value
                    YPixelNumber = FindYPixelNumber(dataPointValue);

                    // update red dot position
                    position.x = (float)mousePos;
                    position.y = (float)YPixelNumber;
                    position.z = 0;
                    dataPointRedDots[i].transform.position = position;

                    // update text on red dot box
                    if (dataPointValue == 0)
                    {
                        dataPointTextboxes[i].text = "NO DATA";
                    }
                    else
                    {
                        // The "####.##" format prints no leading zero, so 0.5 shows as ".5", and
                        // trailing zeros are dropped.
                        dataPointTextboxes[i].text = dataPointValue.ToString("####.##");
                    }
                }
            }

            // update vertical line position
            position.x = (float)mousePos;
            position.y = dataPointVertLine.transform.position.y;
            position.z = 0;
            dataPointVertLine.transform.position = position;

            // update UTC on text box
            dataPointUTC.text = time.ToString("HH:mm");
            // The cursor time is only passed to AlertLevels while this window sits at sibling
            // index 5.
            if (peGraphWindowRectTransform.GetSiblingIndex() == 5)
            {
                AL.dataPointLineValue = time;
            }

        }
    }

    /***************************************/
    /*      DRAWING THE DATA ON SCREEN     */
    /***************************************/

    // converts the UTC dates and appropriate prototype list to their corresponding pixel values
    void ConvertDataToPixels()
    {
        // used to scale the data to within the pixel range
        double utcTotalMinutes = peUTCPlot.Last().Subtract(peUTCPlot.First()).TotalMinutes;
        utcScale = LAw2 / utcTotalMinutes;

        // converts UTC data into an integer that represents minutes after initial time
        utcScaled = new int[peUTCPlot.Count()];
        for (int i = 0; i < peUTCPlot.Count(); i++)
        {
            // Each x coordinate is minutes since the first plotted timestamp, multiplied by
            // utcScale.
            utcScaled[i] = (int)(peUTCPlot[i].Subtract(peUTCPlot.First()).TotalMinutes * utcScale);
        }

        // goes through each data list and finds the pixel value
        Vector2 point;
        for (int j = 0; j < 10; j++)
        {
            if (peActivated[j])
            {
                // Points are rebuilt from scratch on each draw, so earlier ranges or zoom levels
                // leave nothing behind.
                lines[j].points2.Clear();
                pScaled = new int[pePlotLists[j].Count()];
                // The last two samples of each list are not turned into points.
                for (int i = 0; i < pePlotLists[j].Count() - 2; i++)
                {
                    // Value to pixel height: with LAheight 200 and limits 10..60, a value of 35
                    // maps to 200 / 50 * 25 = 100.
                    pScaled[i] = (int)((((double)LAheight) / (LimitValues[1] - LimitValues[0]) * (pePlotLists[j][i] - LimitValues[0])));
                    point.x = utcScaled[i];
                    point.y = pScaled[i];

                    lines[j].points2.Add(point);
                }
            }
        }
    }

    // converts data to pixels and draws the points on the screen
    void DrawDataLine()
    {
        FindMinMaxValues();
        
        ConvertDataToPixels();

        SetCoordinateValues();

        for (int i = 0; i < 10; i++)
        {
            if (peActivated[i])
            {
                lines[i].Draw();
                dataPointRedDots[i].SetActive(true);
            }
        }
    }


    /***************************************/
    /*              ANIMATIONS             */
    /***************************************/

    // loads the line and grid graphs for PE data
    public IEnumerator DrawGraphLine()
    {
        // wait for any data that is being read to finish before drawing graphs
        loadingCanvas.SetActive(true);
        // The loading overlay blocks cursor updates, saving and the cursor button until the file
        // has been read.
        yield return DP.ReadFilePE();
        loadingCanvas.SetActive(false);

        // fills the display ready list with the appropriate points and draws it, drawing doesn't appear
        ExtractData(0, 0);
        DrawDataLine();
    }


    /***************************************/
    /*    INTERPRETING AND EXTRACTING DATA */
    /***************************************/

    // extracts information from PE data lists
    void ExtractData(int startIndex, int endIndex)
    {
        peUTCPlot.Clear();
        for (int i = 0; i < 10; i++)
        {
            pePlotLists[i].Clear();
        }

        // interprets the range index provided and decides how many data points of each list will be added to the render lists
        if (endIndex == 0)
        {
            // An end index of 0 means "whole range". The copy starts at entry 1, and because
            // endCount is exclusive, the last full entry is left out.
            startCount = 1;
            endCount = PE_UTCFull.Count() - 1;
        }
        else
        {
            startCount = startIndex;
            endCount = endIndex;
        }
        // All ten lists are copied whether or not they are shown, so every plot list stays
        // index-aligned with peUTCPlot. Each full list must therefore hold at least endCount
        // entries.
        for (int i = startCount; i < endCount; i++)
        {
            peUTCPlot.Add(PE_UTCFull[i]);
            for (int j = 0; j < 10; j++)
            {
                pePlotLists[j].Add(peFullLists[j][i]);
            }
        }
    }

    // finds the minimum and maximum values to be plotted on the graph
    void FindMinMaxValues()
    {
        MinValues.Clear();
        MaxValues.Clear();
        for (int i = 0; i < 10; i++)
        {
            if (peActivated[i])
            {
                MinValues.Add(pePlotLists[i].Min());
                MaxValues.Add(pePlotLists[i].Max());
            }
        }
        // With no active lines, LimitValues keep the values from the previous draw.
        if (MinValues.Count() > 0)
        {
            LimitValues[0] = MinValues.Min();
            LimitValues[1] = MaxValues.Max();
        }
    }



    /***************************************/
    /*    TIMESTAMPING AND XPIXEL POS.     */
    /***************************************/

    // finds the timestamping for a date and returns the appropriate index
    public int FindIndex(DateTime time)
    {
        // the index is estimated from the time step between the first two points
        int index = (int)((time.Ticks - peUTCPlot.Min().Ticks) / (peUTCPlot[1].Ticks - peUTCPlot[0].Ticks));

        return index;
    }

    // finds the whole minimum and maximum values for both UTC and pixel positions
    public void FindGraphLimits()
    {
        xMinValue = peUTCPlot.Min().Ticks;
        xMaxValue = peUTCPlot.Max().Ticks;
        xMinPixel = LAstartx2;
        xMaxPixel = LAstartx2 + LAw2;

        // general UTC values
        SetCoordinateValues();
        // The y limits are read back from the axis label text, so they carry the two-decimal
        // rounding of those labels and are parsed with the current culture. SetCoordinateValues
        // must run first so that the labels are current.
        yMinValue = double.Parse(yCoordsText[0].text);
        yMaxValue = double.Parse(yCoordsText[yCoordsText.Length - 1].text);

        // pixel values
        yMinPixel = yCoordsTransform[2].transform.position.y;
        yMaxPixel = yCoordsTransform[yCoordsTransform.Length - 1].transform.position.y;
    }

    // finds the UTC value between the xPixel range corresponding to 'position'
    public DateTime FindXCoordinate(double position)
    {
        FindGraphLimits();
        // Linear pixel-to-time mapping. With xMinPixel 100, a width of 400 and a position of 300,
        // the result lies halfway between the first and last plotted tick.
        DateTime time = new DateTime((long)(((xMaxValue - xMinValue) / (xMaxPixel - xMinPixel) * (position - xMinPixel)) + xMinValue));
        return time;
    }

    // finds the UTC value between the yPixel range corresponding to 'position'
    public double FindYCoordinate(double position)
    {
        FindGraphLimits();
        double value = (((yMaxValue - yMinValue) / (yMaxPixel - yMinPixel)) * (position - yMinPixel) + yMinValue);
        return value;
    }

    // find y pixel number corresponding to given value
    public double FindYPixelNumber(double value)
    {
        FindGraphLimits();
        // This is the inverse of FindYCoordinate: it maps a value back onto the y pixel range
        // taken from the axis label positions.
        double YPixelNumber = (((yMaxPixel - yMinPixel) / (yMaxValue - yMinValue)) * (value - yMinValue) + yMinPixel);
        return (YPixelNumber);
    }


    /***************************************/
    /*                Graphs               */
    /***************************************/

    // open and close pi gi graph window
    public void OpenGraphWindow()
    {
        try
        {
            // This local only records whether any toggle is on; the peActivated field is left
            // untouched.
            bool anyToggleOn = false;
            for (int i = 0; i < allToggles.Length; i++)
            {
                if (anyToggleOn){ break; }
                if (allToggles[i].isOn)
                {
                    anyToggleOn = true;
                }
            }
            if (anyToggleOn)
            {
                graphWindow.SetActive(true);
            }
            else
            {
                graphWindow.SetActive(false);
            }
        }
        catch (NullReferenceException)
        {
            graphWindow.SetActive(true);
        }
    }

    // initializes the scale for the graph axes
    public void SetCoordinateValues()
    {
        long minUTC = peUTCPlot[0].Ticks;
        long maxUTC = peUTCPlot[peUTCPlot.Count() - 1].Ticks;
        LAstartx2 = linesArea2.transform.position.x;

        long labelTicks;
        // update the x-axis UTC times according to the zoom settings
        for (int i = 0; i < xCoordsText.Length; i++)
        {
            // Label times are measured from linesArea2's current left edge, so they follow the
            // zoom and scroll. Ticks per pixel = (max - min) / LAw2.
            labelTicks = (long)((((maxUTC - minUTC) / (double)LAw2) * (xCoordsTransform[(i * 2) + 2].position.x - LAstartx2)) + minUTC);
            xCoordsText[i].text = new DateTime(labelTicks).ToString("HH:mm");
        }

        // update the y-axis values accordingly
        yCoordsText[0].text = LimitValues[0].ToString("####.00");
        yCoordsText[yCoordsText.Length - 1].text = LimitValues[1].ToString("####.00");
        // Step between y labels. For example, limits of 0..100 with 5 labels give a step of 25.
        double changeMag = (LimitValues[1] - LimitValues[0]) / (yCoordsText.Length - 1);
        for (int i = 0; i < yCoordsText.Length; i++)
        {
            // This loop rewrites every label, including the first and last.
            yCoordsText[i].text = (changeMag * i + LimitValues[0]).ToString("####.00");
        }
    }

    // go back to homepage and display error message
    public void SetError(string errorString)
    {
        errorWindow.SetActive(true);
        errorText.text = errorString;
    }

    // keeps track of the mouse position in relevance to the particle graph
    public void SetMouseOverGraphTrue(){ mouseOverGraph = true; }
    public void SetMouseOverGraphFalse(){ mouseOverGraph = false; }

    // rapidly updates the self-render graph
    public void UpdateGraph()
    {
        ExtractData(0, 0);
        DrawDataLine();
    }
    public void UpdateGraphPositions()
    {
        LAstartX2Initial = linesArea2.transform.position.x;
    }


    /***************************************/
    /*           Data point cursor         */
    /***************************************/

    // opens and closes data point cursor
    public void OnDataPointButtonClicked()
    {
        if (!loadingCanvas.activeInHierarchy)
        {
            if (dataPointBoxParent.activeInHierarchy)
            {
                dataPointObject.SetActive(false);
                dataPointVertLine.SetActive(false);
                dataPointDotsParent.SetActive(false);
            }
            else
            {
                dataPointObject.SetActive(true);
                dataPointVertLine.SetActive(true);
                dataPointDotsParent.SetActive(true);
                moveLine = true;
            }
        }
        else
        {
            SetError("Please wait for the data to load.");
        }
    }

    // sets the cursor to normal, not within the paramters of the point data cursor
    public void SetPIGICursor()
    {
        Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
        mouseInLineArea = false;
    }

    // sets the cursor to the texture specified within inspector
    public void SetGraphCursor()
    {
        hotSpot = new Vector2(dataPointCursorTexture.width / 2, dataPointCursorTexture.height / 2);
        Cursor.SetCursor(dataPointCursorTexture, hotSpot, CursorMode.Auto);
        mouseInLineArea = true;
    }



    /***************************************/
    /*             Grid Lines              */
    /***************************************/

    // update the grid line rendering according to the local variables
    public List<Vector2> CalculateGridLines(int gridPixels)
    {
        // The same list instance is returned on every call, and the grid line holds on to it.
        pointsList.Clear();
        Vector2 point;
        // Each pair of points is one segment: vertical lines every gridPixels across the width,
        // then horizontal ones up the height. gridPixels must be at least 1, or the loops never
        // advance.
        for (int i = 0; i < LAwidth; i += gridPixels)
        {
            point.x = i;
            point.y = 0;
            pointsList.Add(point);
            point.x = i;
            point.y = LAheight;
            pointsList.Add(point);
        }

        for (int i = 0; i < LAheight; i+=gridPixels)
        {
            point.x = 0;
            point.y = i;
            pointsList.Add(point);
            point.x = LAwidth;
            point.y = i;
            pointsList.Add(point);
        }

        return (pointsList);
    }

    // open/close grid density window
    public void OnGridLinesButtonClicked()
    {
        if (gridOptionsWindow.activeInHierarchy)
        {
            gridOptionsWindow.SetActive(false);
        }
        else
        {
            gridOptionsWindow.SetActive(true);
        }
    }

    // used to open/close grid lines
    public void OnGridToggle()
    {
        if (gridOnToggle.isOn)
        {
            gridDensitySlider.interactable = true;
            gridLineObject.SetActive(true);
            UpdateGrid();
        }
        else
        {
            gridDensitySlider.interactable = false;
            gridLineObject.SetActive(false);
            gridOptionsWindow.SetActive(false);
        }
    }

    // sets the new grid lines according to the grid density window
    public void UpdateGrid()
    {
        // The line is re-enabled here because the toggle may have turned it off.
        if (!gridline.active)
        {
            gridline.active = true;
        }
        gridline.points2.Clear();
        gridline.points2 = CalculateGridLines((int)gridDensitySlider.value);
        gridline.Draw();
    }



    /***************************************/
    /*             Screenshots             */
    /***************************************/

    // saves a screenshot to device
    public void OnSaveButtonClicked()
    {
        if (!loadingCanvas.activeInHierarchy)
        {
            StartCoroutine(SaveScreenShot());
            // These values are refreshed after the coroutine is started. It reads them only after
            // the frame ends, so the capture uses the new values.
            GArt = graphArea.transform as RectTransform;
            GAwidth = (int)GArt.rect.width;
            GAheight = (int)GArt.rect.height;
            GAstartX = (graphArea.transform.position.x - GAwidth / 2);
            GAstartY = (graphArea.transform.position.y - GAheight / 2);
        }
        else
        {
            SetError("Please wait for the data to load.");
        }
    }

    // takes a screenshot of the grey graph background and saves it as an image to device
    IEnumerator SaveScreenShot()
    {
        // Waiting for the end of the frame lets ReadPixels copy the fully rendered frame, not a
        // partial one.
        yield return waitBeforeSave;
        Texture2D tex = new Texture2D(GAwidth, GAheight);
        // The capture rectangle is inset by 2 px from the graph area's bottom-left corner and is 2
        // px shorter than the area.
        Rect captureRect = new Rect(GAstartX + 2, GAstartY + 2, GAwidth, GAheight - 2);
        tex.ReadPixels(captureRect, 0, 0);
        tex.Apply();
        byte[] bytes = tex.EncodeToPNG();
        Destroy(tex);

        //create file and write to it
        string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
        // Every save goes to the same file name in the Documents folder and replaces the previous
        // image.
        string saveFilePath = System.IO.Path.Combine(path, ("ScreenShot.png"));
        try
        {
            System.IO.File.WriteAllBytes(saveFilePath, bytes);
        }
        catch (ArgumentException)
        {

        }
    }


    /***************************************/
    /*             Range options           */
    /***************************************/

    // opens/closes range options window
    public void OnRangeButtonClicked()
    {
        if (rangeOptionsWindow.activeInHierarchy)
        {
            rangeOptionsWindow.SetActive(false);
        }
        else
        {
            rangeOptionsWindow.SetActive(true);
        }
    }

    // shows/hides appropriate graph data depending on the inputField time value
    public void OnRangeChanged()
    {
        bool validDate = true;
        DateTime previousDate = startDateTime; // kept again when the new date is refused
        try
        {
            // The input fields are read in day, month, year order.
            startDateTime = new DateTime(Convert.ToInt32(inputArray[2].text), Convert.ToInt32(inputArray[1].text), Convert.ToInt32(inputArray[0].text));
        }
        catch (ArgumentOutOfRangeException)
        {
            validDate = false;
            SetError("Please enter a valid date (DD/MM/YYYY).");

        }
        catch (FormatException)
        {
            validDate = false;
            SetError("Please enter a valid date (DD/MM/YYYY).");
        }
        // These checks also run when parsing failed, and then they test the previous
        // startDateTime.
        if (startDateTime < new DateTime(2015, 1, 21))
        {
            validDate = false;
            SetError("Data is only available from 21/01/2015. Please insert a later start date.");
        }
        if (startDateTime > DateTime.UtcNow)
        {
            validDate = false;
            SetError("Dates must not be in the future.");
        }
        // The file is only re-read when every check has passed.
        if (validDate)
        {
            StopCoroutine("DrawGraphLine");
            StartCoroutine("DrawGraphLine");
            rangeOptionsWindow.SetActive(false);
        }
        else
        {
            startDateTime = previousDate;
        }
    }


    /***************************************/
    /*             ZOOM options            */
    /***************************************/

    // opens/closes zoom in options window
    public void OnZoomInButtonClicked()
    {
        if (zoomInOptionsWindow.activeInHierarchy)
        {
            zoomInOptionsWindow.SetActive(false);
        }
        else
        {
            zoomInOptionsWindow.SetActive(true);
            zoomScrollBarGO.SetActive(true);
            OnZoomSliderValueChanged();
        }
    }

    // called everytime zoom scroll bar is changed
    public void OnZoomHorizontalBarValueChanged()
    {
        //correct updated bounds of linesArea from zoom
        LAw2 = LArt2.sizeDelta.x;
        LAstartX = (linesArea.transform.position.x - LAwidth / 2);
        LAstartY = (linesArea.transform.position.y - LAheight / 2);

        Vector3 currentPos = linesArea2.transform.position;
        // Scroll offset. A value of 0 keeps the left edge at its initial position. A value of 1
        // with LAw2 1000 and LAwidth 400 shifts the area 600 px to the left.
        currentPos.x = LAstartX2Initial - (zoomHorizontalScrollBar.value * (LAw2 - LAwidth));
        linesArea2.transform.position = currentPos;

        // The edge and width are re-read after moving, so SetCoordinateValues labels the new
        // position.
        LAstartx2 = linesArea2.transform.position.x;
        LAw2 = LArt2.sizeDelta.x;
        SetCoordinateValues();
    }

    // called when the zoom bar value changes
    public void OnZoomSliderValueChanged()
    {
        // update size according to current value
        float newW = LAw2Initial / zoomSlider.value;
   
        LArt2.sizeDelta = new Vector2(newW, LArt2.sizeDelta.y);
        LAw2 = LArt2.sizeDelta.x;
        OnZoomHorizontalBarValueChanged();
        // The data is re-extracted and redrawn after the resize so the lines match the new width.
        UpdateGraph();
    }


    /***************************************/
    /*             PE Toggles              */
    /***************************************/

    // used to toggle IC lines and associated panel
    public void PEToggleFunction(int i)
    {
        Debug.Log("/Users/devuser/bin/pigi_unity/Assets/Resources/_DataFiles/SpaceWeatherCSVs/ace_epam_32s-pt2.csv");

        // set it to on
        bool peActive = true;

        // toggle the on/off status of the toggle
        if (peToggles != null)
        {
            // With no toggles found, the line is treated as switched on.
            peActive = peToggles[i].isOn;
        }

        // open graph window
        OpenGraphWindow();

        // set PE graph window as uppermost
        peGraphWindowRectTransform.SetAsLastSibling();

        // updates legend entry
        legendEntries[i].SetActive(peActive);

        // toggles appropriate graph line
        lineObjects[i].SetActive(peActive);

        // store activated status of graph line
        peActivated[i] = peActive;

        // toggle data points panel
        dataPointPanels[i].SetActive(peActive);
        dataPointRedDots[i].SetActive(peActive);

        // redraw data, or read in PE data if toggle turned on
        if (peActive)
        {
            StopCoroutine("DrawGraphLine");
            StartCoroutine("DrawGraphLine");
        }
        else
        {
            ExtractData(0, 0);
            DrawDataLine();
        }
    }

    // used for toggle clicks, sends the relevant toggle number to PEToggleFunction
    public void OnP1ToggleClicked()
    {
        // iP1 keeps its default of 0.
        PEToggleFunction(iP1);

        // enables or disables the particle emitter
        SE.protonParticleSystemGO.SetActive(peToggles[iP1].isOn);
    }
    public void OnP2ToggleClicked()
    {
        PEToggleFunction(iP2);
    }
    public void OnP3ToggleClicked()
    {
        PEToggleFunction(iP3);
    }
    public void OnP4ToggleClicked()
    {
        PEToggleFunction(iP4);
    }
    public void OnP5ToggleClicked()
    {
        PEToggleFunction(iP5);
    }
    public void OnP6ToggleClicked()
    {
        PEToggleFunction(iP6);
    }
    public void OnP7ToggleClicked()
    {
        PEToggleFunction(iP7);
    }
    public void OnP8ToggleClicked()
    {
        PEToggleFunction(iP8);
    }
    public void OnDe1ToggleClicked()
    {
        // enables or disables the particle emitter
        SE.electronParticleSystemGO.SetActive(peToggles[iDe1].isOn);
        PEToggleFunction(iDe1);
    }
    public void OnDe4ToggleClicked()
    {
        PEToggleFunction(iDe4);
    }


    /***************************************/
    /*             Data Point              */
    /***************************************/

    private List<Vector2> pointsList = new List<Vector2>();

    // renders the small box with the data point values within
    public GameObject dataPointObject;
    public Text[] dataPointTextboxes = new Text[10];
    public GameObject[] dataPointRedDots = new GameObject[10];
    public GameObject[] dataPointPanels = new GameObject[10];

    //x and y scaling values
    private double yMinValue;
    private double yMaxValue;
    private double yMinPixel;
    private double yMaxPixel;
    private long xMinValue;
    private long xMaxValue;
    private double xMinPixel;
    private double xMaxPixel;

    // Positions of the coordinates calculated on x,y axis
    List<double> MinValues = new List<double>();
    List<double> MaxValues = new List<double>();
    double[] LimitValues;

    // parent for data point box
    public GameObject dataPointBoxParent;
    public GameObject dataPointDotsParent;
    public Text dataPointUTC;
    public GameObject dataPointVertLine;
    private Transform[] xCoordsTransform;
    private Transform[] yCoordsTransform;
    private bool mouseInLineArea;



    /***************************************/
    /*               Data Lines            */
    /***************************************/
    // enables user to move data point cursor along the line
    // on click, the user can enable/disable this functionality
    bool moveLine;

    public GameObject graphArea;
    RectTransform GArt;
    int GAwidth;
    int GAheight;
    float GAstartX;
    float GAstartY;

    // used for grid points, line coordinates, data points, and data line drawing
    [System.NonSerialized]
    public DateTime startDateTime = DateTime.UtcNow.Subtract(new TimeSpan(1,0,0,0));
    [System.NonSerialized]
    public List<DateTime> PE_UTCFull = new List<DateTime>();
    [System.NonSerialized]
    public List<DateTime> peUTCPlot = new List<DateTime>();

    // Line
    public GameObject linesArea;
    [System.NonSerialized]
    public int LAwidth;
    [System.NonSerialized]
    public int LAheight;
    [System.NonSerialized]
    public float LAstartX;
    [System.NonSerialized]
    public float LAstartY;

    RectTransform LArt;


    // data point cursor image
    Vector3 savedMousePos;
    Vector3 initialPosition;
    public Texture2D dataPointCursorTexture;
    Vector2 hotSpot;


    /***************************************/
    /*                 Zoom                */
    /***************************************/

    // zoom in graph area
    public GameObject zoomInOptionsWindow;
    public GameObject linesArea2;
    RectTransform LArt2;
    float LAw2;
    float LAh2;
    float LAw2Initial;
    float LAh2Initial;
    float LAstartx2;
    float LAstarty2;
    
    float LAstartX2Initial;
    public Scrollbar zoomHorizontalScrollBar;
    public GameObject zoomScrollBarGO;
    RectTransform zoomScrollBarGOrt;
    public Slider zoomSlider;


    /***************************************/
    /*                Toggles              */
    /***************************************/

    // checks when data has loaded before drawing to screen
    WaitUntil waitForDownload;
    WaitForEndOfFrame waitBeforeSave;

    // used to open/close graph window depending on how many radio buttons adjusted
    // this is called after all radio buttons have been toggled
    public GameObject peTogglesParent;
    [System.NonSerialized]
    public Toggle[] peToggles;
    public GameObject allTogglesParent;
    Toggle[] allToggles;

    // graph window and particle graph window
    public GameObject graphWindow;
    RectTransform graphWindowRectTransform;
    public GameObject peGraphWindow;
    RectTransform peGraphWindowRectTransform;

    // used to communicate toggle number to PEToggle
    [System.NonSerialized]
    public int iP1;
    [System.NonSerialized]
    public int iP2 = 1;
    [System.NonSerialized]
    public int iP3 = 2;
    [System.NonSerialized]
    public int iP4 = 3;
    [System.NonSerialized]
    public int iP5 = 4;
    [System.NonSerialized]
    public int iP6 = 5;
    [System.NonSerialized]
    public int iP7 = 6;
    [System.NonSerialized]
    public int iP8 = 7;
    [System.NonSerialized]
    public int iDe1 = 8;
    [System.NonSerialized]
    public int iDe4 = 9;


    /***************************************/
    /*            Grid Lines               */
    /***************************************/

    // grid lines
    public GameObject gridLineObject;
    VectorLine gridline;
    int gridPixels;
    public Slider gridDensitySlider;
    public GameObject gridOptionsWindow;
    public Toggle gridOnToggle;


    /***************************************/
    /*                X/Y                  */
    /***************************************/

    // used for drawing text on stuff
    public GameObject xCoordsParent;
    public GameObject yCoordsParent;
    Text[] xCoordsText;
    Text[] yCoordsText;


    /***************************************/
    /*              Labels                 */
    /***************************************/
    public GameObject loadingCanvas;
    // used to set the loading info text above
    public GameObject errorWindow;
    public Text errorText;


    // counts used for start and end ranges
    int startCount = 0;
    int endCount = 0;

    // displays the range of dates displayed on PE graph
    public Text titleRangeText;
    public GameObject rangeOptionsWindow;
    public GameObject dateInputs;
    InputField[] inputArray;


    // used to check whether mouse is over graph to bring it up on top
    [System.NonSerialized]
    bool mouseOverGraph;


    /***************************************/
    /*             Lines/Points            */
    /***************************************/

    // UTC time formatting
    int[] utcScaled;
    int[] pScaled;
    double utcScale;
    double p1Scale;


    /***************************************/
    /*             Bool the entire       */
    /***************************************/

    // denotes whether a graph should be rendered or not
    bool[] peActivated = new bool[10];
}
