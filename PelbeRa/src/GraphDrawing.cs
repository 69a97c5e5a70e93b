/*
 * Draws a scrolling line graph of one telemetry array on a UI panel with Vectrosity lines. Drawing
 * stores the array and its optional lower and upper bounds, resets zoom and builds the first
 * curve. LineShaping rebuilds the curve from scratch, placing each entry one spacing further left
 * of the right edge and shifting the whole set left as time passes since Drawing. UpdateLine
 * repeats that every 0.1 s while graphAct is set. Clicks in Update put a crosshair and readout on
 * the nearest point, the zoom methods change spacing and axis labels, and ClearGraph resets
 * everything.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Vectrosity;

public class GraphDrawing : MonoBehaviour {
    /// <summary>
    /// One instance is shared by every pass of UpdateLine's loop.
    /// </summary>
    private WaitForSeconds Wait = new WaitForSeconds(0.1f);
    private double startT;
    /// <summary>
    /// Count of sample steps elapsed since Drawing; LineShaping shifts the curve left by this many
    /// slots.
    /// </summary>
    private int entryStart;
    private float [] myMetrArr;
    private float myLowB;
    private bool myLowBAss;
    private float myUppB;
    private bool myUppBAss;

    public RectTransform drawingArea;
    public Text header;
    public Text maxVal;
    public Text minVal;
    public GameObject lowBLine;
    public GameObject uppBLine;
    public Color curValBlue;
    public Color graphGreen;
    public Color graphRed;
    private float range;
    private float szingFact;
    private float lowVal;
    private float highVal;
    public VectorObject2D GraphDrScr;
    private VectorLine linePGraph;
    public Text curValsDispY;
    public Text curValsDispT;
    public Image curValField;
    public GameObject mark;
    public GameObject pleaseSelect;
    public VectorObject2D horMarkDrScr;
    private VectorLine lineHorMarker;
    public VectorObject2D verMarkDrScr;
    private VectorLine lineVerMarker;
    private List<Vector2> pGraph = new List<Vector2>();
    /// <summary>
    /// Indices into pGraph whose segments are painted red when the lower bound is set; outUppBound
    /// does the same for the upper bound.
    /// </summary>
    private List<int> outBound = new List<int>();
    private List<int> outUppBound = new List<int>();
    private List<Vector2> pHorMarker = new List<Vector2>();
    private List<Vector2> pVerMarker = new List<Vector2>();
    /// <summary>
    /// Ranges from 1 to 6. Higher levels give a smaller spacing, so more entries fit across the
    /// panel.
    /// </summary>
    private int zoomLevel = 1;
    private float spacing;
    public Text timeUnit;
    public Text yUnit;
    public Text yCursor;
    public Text val0;
    public Text val2;
    public Text val4;
    public Text val6;
    public Text val8;
    public Text val10;
    public Text val12;
    public Text val14;
    public Text val16;
    public Text val18;
    public Text val20;
    public GameObject grid1;
    public GameObject grid2;
    public GameObject grid3;
    private bool graphAct;
    private bool paused;
    
    void Awake()
    {
        // Takes the lines from their VectorObject2D holders and starts them with empty point
        // lists.
        lineHorMarker = horMarkDrScr.vectorLine;
        lineVerMarker = verMarkDrScr.vectorLine;
        pHorMarker.Clear();
        pVerMarker.Clear();
        lineHorMarker.points2 = pHorMarker;
        lineVerMarker.points2 = pVerMarker;
        linePGraph = GraphDrScr.vectorLine;
        linePGraph.points2.Clear();
    }

    /// <summary>
    /// Starts a graph for one metric. It must run before LineShaping or UpdateLine, since those
    /// read the stored array. A bound whose flag is false gets no bound line and no red marking.
    /// </summary>
    public void Drawing(string metrName, float [] metrArray, string unit, float lowB, bool lowBAss, float uppB, bool uppBAss) {
        pleaseSelect.SetActive(false);
        graphAct = true;
        lowBLine.SetActive(false);
        uppBLine.SetActive(false);
        mark.SetActive(false);
        zoomLevel = 1;
        timeUnit.text = "[s]";
        float factor = 3;
        // Pixel gap between neighbouring entries at zoom level 1, matching level 1 in Zooming.
        spacing = 6.6666666666666666666666666666667f;
        ZoomingAxis(factor);
        grid1.SetActive(true);
        grid2.SetActive(false);
        grid3.SetActive(false);
        myMetrArr = metrArray;
        myLowB = lowB;
        myLowBAss = lowBAss;
        myUppB = uppB;
        myUppBAss = uppBAss;
        header.text = metrName;
        // Units of nine or more characters are shown as "-".
        if (unit.Length < 9) { yUnit.text = "[" + unit + "]";
            yCursor.text = "y [" + unit + "]";
        } else { Debug.Log("This Unit has too many characters to be displayed");
            yUnit.text = "[-]";
            yCursor.text = "y [-]";
        }
        curValsDispY.text = " 0.0)";
        curValsDispT.text = "( 0.0,";
        curValField.color = curValBlue;
        // Reference time for entryStart: each redraw measures from here how far the curve has
        // scrolled.
        startT = JulianDate.Instance.JulianNumber();

        LineShaping();

    }


    /// <summary>
    /// Runs until graphAct turns false in ClearGraph or StopUpdL stops it by name; StartUpdL starts
    /// it by the same name.
    /// </summary>
    public IEnumerator UpdateLine() {
        while (graphAct) {
            LineShaping();
            yield return Wait;
        }
    }

    public void LineShaping() {

        // The crosshair lines are drawn once more from the points the last click left, then their
        // lists are emptied, so a later redraw erases them; the dot is hidden at once.
        lineHorMarker.points2 = pHorMarker;
        lineHorMarker.Draw();
        lineVerMarker.points2 = pVerMarker;
        lineVerMarker.Draw();
        mark.SetActive(false);
        pGraph.Clear();
        linePGraph.points2 = pGraph;
        // The curve is drawn empty before it is rebuilt below.
        linePGraph.Draw();
        pHorMarker.Clear();
        pVerMarker.Clear();
        outBound.Clear();
        outUppBound.Clear();
        maxVal.text = Mathf.Max(myMetrArr).ToString();
        minVal.text = Mathf.Min(myMetrArr).ToString();
        range = Mathf.Max(myMetrArr) - Mathf.Min(myMetrArr);
        range = Mathf.Abs(range);
        // Scales the data range onto the panel height above a 20 px baseline. With yMax 220 and
        // values from 5 to 15, range is 10 and szingFact is 20, so a value of 10 is plotted at (10
        // - 5) * 20 + 20 = 120.
        szingFact = (drawingArea.rect.yMax - 20) / range;
        lowVal = Mathf.Min(myMetrArr);
        highVal = Mathf.Max(myMetrArr);

        double currentT  = JulianDate.Instance.JulianNumber();
        double deltaT = (currentT - startT);
        // deltaT is in Julian days, and dividing it by the constant gives the whole sample steps
        // since Drawing.
        entryStart = (int)System.Math.Floor(deltaT / 0.000012000000424450263666094748606092);
        int sampleCount;

        // Keeps the curve inside the panel, which holds xMax / spacing slots. With 60 slots,
        // entryStart 10 and 100 entries, sampleCount is 50, so entries 0 to 49 fill slots 10 to
        // 59. Once entryStart reaches the slot count, the loop draws nothing.
        if (myMetrArr.Length + entryStart <= (int)(drawingArea.rect.xMax / spacing)) {
            sampleCount = myMetrArr.Length;
        } else {
            sampleCount = (int)(drawingArea.rect.xMax / spacing) - entryStart;
        }

        // i is the slot counted from the right edge and i - entryStart is the array index. Entry 0
        // therefore sits at the right end of the curve and moves left as entryStart grows.
        for (int i = entryStart; i < sampleCount + entryStart; i++) {
            if (i >= 0) {
                Vector2 point = new Vector2(drawingArea.rect.xMax - (spacing * i), Mathf.Abs(lowVal - myMetrArr[i - entryStart]) * szingFact + 20);
                if(i - 1 - entryStart >= 0) { 
                    // When the curve falls through the lower bound between the previous entry and
                    // this one, a point on the bound line is added before this entry and its index
                    // is marked red, so the red part starts exactly at the crossing.
                    if (myMetrArr[i - entryStart] < myLowB && myMetrArr[i - 1 - entryStart] > myLowB && myLowBAss) { 
                        float prex = drawingArea.rect.xMax - (spacing * i) + spacing;
                        float posx = drawingArea.rect.xMax - (spacing * i);
                        // Linear interpolation between the previous and current positions, one
                        // spacing apart, giving where the value equals the limit.
                        float pointX = prex + (posx - prex) / (myMetrArr[i - entryStart] - myMetrArr[i - 1 - entryStart]) * (myLowB - myMetrArr[i - 1 - entryStart]);
                        Vector2 pointBound = new Vector2(pointX, Mathf.Abs(lowVal - myLowB) * szingFact + 20);
                        pGraph.Add(pointBound);
                        outBound.Add(pGraph.Count - 1);
                    }
                    if (myMetrArr[i- entryStart] > myUppB && myMetrArr[i - entryStart - 1] < myUppB && myUppBAss) {
                        float prex = drawingArea.rect.xMax - (spacing * i) + spacing;
                        float posx = drawingArea.rect.xMax - (spacing * i);
                        // Same interpolation, for rising through the upper bound. With previous
                        // value 8 at x 100, current value 12 at x 93.33 and bound 10, pointX is
                        // 100 + (-6.67 / 4) * 2 = 96.67, halfway between.
                        float pointX = prex + (posx - prex) / (myMetrArr[i - entryStart] - myMetrArr[i - 1 - entryStart]) * (myUppB - myMetrArr[i - 1 - entryStart]);
                        Vector2 pointBound = new Vector2(pointX, Mathf.Abs(lowVal - myUppB) * szingFact + 20);
                        pGraph.Add(pointBound);
                        outUppBound.Add(pGraph.Count - 1);
                    }
                }
                pGraph.Add(point);
                // These checks ignore the Ass flags, but each list is only painted red when its
                // flag is set later.
                if (myMetrArr[i - entryStart] < myLowB) { outBound.Add(pGraph.Count - 1); }
                if (myMetrArr[i - entryStart] > myUppB) { outUppBound.Add(pGraph.Count - 1); }
                // Looks ahead to the next entry, which is skipped for the last one. When the curve
                // comes back inside a bound, this entry is marked red and a crossing point on the
                // bound line is added after it, so the red part ends at the crossing.
                if (i >= 0 && ((i - entryStart)) >= 0 && ((i - entryStart)) + 1 < myMetrArr.Length) {
                    if (myMetrArr[i - entryStart] < myLowB && myMetrArr[i - entryStart + 1] > myLowB && myLowBAss) {
                        outBound.Add(pGraph.Count - 1);
                        float psx = drawingArea.rect.xMax - (spacing * i);
                        float nox = drawingArea.rect.xMax - (spacing * i) - spacing;
                        float pointX = psx + (nox - psx) / (myMetrArr[i - entryStart + 1] - myMetrArr[i - entryStart]) * (myLowB - myMetrArr[i - entryStart]);
                        Vector2 pointBound = new Vector2(pointX, Mathf.Abs(lowVal - myLowB) * szingFact + 20);
                        pGraph.Add(pointBound);
                        
                    }
                    if (myMetrArr[i - entryStart] > myUppB && myMetrArr[i - entryStart + 1] < myUppB && myUppBAss) {
                        outUppBound.Add(pGraph.Count - 1);
                        float psx = drawingArea.rect.xMax - (spacing * i);
                        float nox = drawingArea.rect.xMax - (spacing * i) - spacing;
                        float pointX = psx + (nox - psx) / (myMetrArr[i - entryStart + 1] - myMetrArr[i - entryStart]) * (myUppB - myMetrArr[i - entryStart]);
                        Vector2 pointBound = new Vector2(pointX, Mathf.Abs(lowVal - myUppB) * szingFact + 20);
                        pGraph.Add(pointBound);
                    }
                }
            }
        }

        // The lower bound line is shown only when its flag is set and the bound is above the
        // lowest value; the upper one needs its flag and a bound below the highest value. Both use
        // the same scaling as the points.
        if (myLowBAss && myLowB > lowVal) {
            lowBLine.SetActive(true);
            lowBLine.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, Mathf.Abs(lowVal - myLowB) * szingFact + 20);
            lowBLine.GetComponentInChildren<Text>().text = myLowB.ToString();
        }

        if (myUppBAss && myUppB < highVal) {
            uppBLine.SetActive(true);
            uppBLine.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, Mathf.Abs(lowVal - myUppB) * szingFact + 20);
            uppBLine.GetComponentInChildren<Text>().text = myUppB.ToString();
        }

        linePGraph.points2 = pGraph;
        // Every segment starts green, and the out-of-bound indices are then repainted red, but
        // only for bounds whose flag is set.
        for (int i = 0; i < pGraph.Count; i++) {
            linePGraph.SetColor(graphGreen, i);
        }
        if (myLowBAss) {
            for (int i = 0; i < outBound.Count; i++) {
                linePGraph.SetColor(graphRed, outBound[i]);
            }
        }

        if (myUppBAss) {
            for (int i = 0; i < outUppBound.Count; i++) {
                linePGraph.SetColor(graphRed, outUppBound[i]);
            }
        }

        linePGraph.Draw();
    }

    /// <summary>
    /// A left click inside the drawing area while the graph is active picks the pGraph point with
    /// the closest x, taking the first one on a tie. It draws a crosshair from that point to both
    /// axes and shows its time and value.
    /// </summary>
    void Update() {
        if(Input.GetMouseButtonDown(0) && Cursor.visible == true && graphAct) {
            lineHorMarker = horMarkDrScr.vectorLine;
            pHorMarker.Clear();
            lineVerMarker = verMarkDrScr.vectorLine;
            pVerMarker.Clear();
            // The mouse position is taken relative to the drawing area's transform position, and
            // the checks below keep clicks between that position and the rect's maxima.
            Vector2 mousePos = new Vector2(Input.mousePosition.x - drawingArea.transform.position.x, Input.mousePosition.y - drawingArea.transform.position.y);
            if (mousePos.x <= drawingArea.rect.xMax ) {
                if(mousePos.y <= drawingArea.rect.yMax && mousePos.y > 0 && mousePos.x > 0 && pGraph.Count != 0) {
                    int nearestIndex = 0;
                    float nearestX = pGraph[0].x;
                    float nearestDistance = System.Math.Abs(nearestX - mousePos.x);
                    for(int i = 1; i < pGraph.Count; i++) {
                        float distance = System.Math.Abs(pGraph[i].x - mousePos.x);
                        if (distance < nearestDistance) {
                            nearestDistance = distance;
                            nearestX = pGraph[i].x;
                            nearestIndex = i;
                        }
                    }
                    mark.SetActive(true);
                    mark.GetComponent<RectTransform>().anchoredPosition = new Vector2(nearestX - 0.5f, pGraph[nearestIndex].y);
                    pHorMarker.Add(new Vector2(nearestX, pGraph[nearestIndex].y));
                    pHorMarker.Add(new Vector2(0, pGraph[nearestIndex].y));
                    pVerMarker.Add(new Vector2(nearestX, pGraph[nearestIndex].y));
                    pVerMarker.Add(new Vector2(nearestX, 0));
                    lineHorMarker.points2 = pHorMarker;
                    lineHorMarker.Draw();
                    lineVerMarker.points2 = pVerMarker;
                    lineVerMarker.Draw();
                    // Turns the x offset from the right edge back into seconds. At zoom level 1, a
                    // point 20 px left of the edge gives 20 / 6.67 = 3 s before now.
                    float secondsAgo = (drawingArea.rect.xMax - nearestX) / spacing;
                    // Inverts the y scaling from LineShaping; for an inserted crossing point it
                    // gives the bound value.
                    float val = ((pGraph[nearestIndex].y - 20) / szingFact + lowVal);
                    curValsDispT.text = "(" + JulianDate.Instance.TimeNow().AddSeconds(-secondsAgo).ToString(" HH:mm:ss");
                    // The value text is cut to at most seven characters.
                    curValsDispY.text = val.ToString().Substring(0, System.Math.Min(7, val.ToString().Length)) + ")";
                    if ((val < myLowB && myLowBAss) || (val > myUppB && myUppBAss)) { curValField.color = graphRed; } else { curValField.color = curValBlue; }
                }
            }
        }
    }

    /// <summary>
    /// Stops the graph. Setting graphAct to false ends UpdateLine's loop at its next check and
    /// blocks clicks and zooming. The lists and texts are emptied and the lines are drawn blank.
    /// Zooming resets to level 1, after which grid1 is hidden again.
    /// </summary>
    public void ClearGraph() {
        lineHorMarker = horMarkDrScr.vectorLine;
        lineVerMarker = verMarkDrScr.vectorLine;
        lineHorMarker.points2 = pHorMarker;
        header.text = "Select Telemetry";
        pleaseSelect.SetActive(true);
        graphAct = false;
        mark.SetActive(false);
        pGraph.Clear();
        pHorMarker.Clear();
        pVerMarker.Clear();
        outBound.Clear();
        outUppBound.Clear();
        linePGraph = GraphDrScr.vectorLine;
        linePGraph.points2 = pGraph;
        linePGraph.Draw();
        lineHorMarker.Draw();
        lineVerMarker.points2 = pVerMarker;
        lineVerMarker.Draw();
        curValsDispY.text = " 0.0)";
        curValsDispT.text = "( 0.0,";
        curValField.color = curValBlue;
        maxVal.text = string.Empty;
        minVal.text = string.Empty;
        yUnit.text = string.Empty;
        lowBLine.SetActive(false);
        uppBLine.SetActive(false);
        zoomLevel = 1;
        Zooming();
        grid1.SetActive(false);
        timeUnit.text = "[-]";
        yCursor.text = "y [-]";
        // The panel is moved to a fixed position with its Animator off; the first two children are
        // shown and the third is hidden.
        gameObject.transform.position = new Vector3(260, -132.5f, 0);;
        gameObject.GetComponent<Animator>().enabled = false;
        gameObject.transform.GetChild(0).gameObject.SetActive(true);
        gameObject.transform.GetChild(1).gameObject.SetActive(true);
        gameObject.transform.GetChild(2).gameObject.SetActive(false);
        
    }

    public void zoomOut() {
        if(graphAct == true) {
            // The level is clamped to 1..6. Zooming out at 6 or in at 1 keeps the level but still
            // redraws.
            if (zoomLevel >= 1 && zoomLevel < 6) { zoomLevel = zoomLevel + 1; }
            Zooming();
            LineShaping();
        }
    }

    public void zoomIn() {
        if (graphAct == true) {
            if (zoomLevel > 1 && zoomLevel <= 6) { zoomLevel = zoomLevel - 1; }
            Zooming();
            LineShaping();
        }
    }

    /// <summary>
    /// Sets spacing, time unit, axis labels and one grid for the current level; levels 1-2 label in
    /// seconds and 3-6 in minutes. A level outside 1..6 leaves all grids hidden and spacing
    /// unchanged.
    /// </summary>
    public void Zooming() {
        grid1.SetActive(false);
        grid2.SetActive(false);
        grid3.SetActive(false);
        if(zoomLevel == 1) {
            timeUnit.text = "[s]";
            float factor = 3;
            spacing = 6.6666666666666666666666666666667f;
            ZoomingAxis(factor);
            grid1.SetActive(true);
        }
        if (zoomLevel == 2) {
            timeUnit.text = "[s]";
            float factor = 6;
            spacing = 3.3333333333333333333333333333334f;
            ZoomingAxis(factor);
            grid2.SetActive(true);
        }
        if (zoomLevel == 3) {
            timeUnit.text = "[min]";
            float factor = 0.25f;
            spacing = 1.3333333333333333333333333333334f;
            ZoomingAxis(factor);
            grid3.SetActive(true);
        }
        if (zoomLevel == 4) {
            timeUnit.text = "[min]";
            float factor = 0.50f;
            spacing = 0.66666666666666666666666666666667f;
            ZoomingAxis(factor);
            grid3.SetActive(true);
        }
        if (zoomLevel == 5) {
            timeUnit.text = "[min]";
            float factor = 1.5f;
            spacing = 0.22222222222222222222222222222222f;
            ZoomingAxis(factor);
            grid3.SetActive(true);
        }
        if (zoomLevel == 6) {
            timeUnit.text = "[min]";
            float factor = 3f;
            spacing = 0.11111111111111111111111111111111f;
            ZoomingAxis(factor);
            grid3.SetActive(true);
        }

    }

    /// <summary>
    /// Writes the time-axis labels as negative multiples of factor, from -2 * factor to -20 *
    /// factor. Factor 3 gives -6 to -60, and factor 0.25 gives -0.5 to -5. val0 is left as it is.
    /// </summary>
    private void ZoomingAxis(float factor) {
        val2.text = (2 * factor * -1).ToString();
        val4.text = (4 * factor * -1).ToString();
        val6.text = (6 * factor * -1).ToString();
        val8.text = (8 * factor * -1).ToString();
        val10.text = (10 * factor * -1).ToString();
        val12.text = (12 * factor * -1).ToString();
        val14.text = (14 * factor * -1).ToString();
        val16.text = (16 * factor * -1).ToString();
        val18.text = (18 * factor * -1).ToString();
        val20.text = (20 * factor * -1).ToString();
    }

    public void StopUpdL() {
        if (gameObject.activeInHierarchy == true) {
            paused = true;
            // StopCoroutine with a name stops only coroutines started with that name, which is how
            // StartUpdL starts UpdateLine.
            StopCoroutine("UpdateLine");
        }
    }
    public void StartUpdL() {
        if (gameObject.activeInHierarchy == true) {
            paused = false;
            // Setting graphAct again also re-enables clicks and zooming.
            graphAct = true;
            StartCoroutine("UpdateLine");
        }
    }
}
