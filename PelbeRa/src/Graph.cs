/*
 * Downloads one day of two-series X-ray data, plots it as two Vectrosity lines inside a
 * scrollable, zoomable area, and runs the surrounding controls (grid, date range, data-point
 * cursor, screenshot). ReadFileCaller starts the download. WaitForDownload then parses the text
 * into xrayUTC and xrayFullData, and DrawGraphLine copies those into UTC_xray and xrayPlotLists
 * before scaling and drawing. Zoom and scroll handlers change the width and position of linesArea2
 * (LAw2, LAstartx2). The pixel mapping, axis labels and cursor lookup all read those two values,
 * so they must be refreshed before any redraw.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Vectrosity;

public class Graph : MonoBehaviour {
	public GameObject dataProcessorObject;
	DataProcessor DP;
	public GameObject solarEmissionsObject;
	SolarEmissions SE;
	public GameObject alertLevelsObject;
	AlertLevels AL;

	public GameObject loadingCanvas;

	public GameObject errorWindow;
	public Text errorText;

	public GameObject xCoordsParent;
	public GameObject yCoordsParent;
	Text[] xCoordsText;
	Text[] yCoordsText;

	public GameObject graphWindow;
	RectTransform graphWindowRectTransform;
	public GameObject xrayGraphWindow;
	RectTransform xrayGraphWindowRectTransform;
	public GameObject rangeOptionsWindow;
	public Text titleRangeText;
	public GameObject dateInputs;
	InputField[] inputArray;
	public GameObject gridLineObject;
	VectorLine gridline;
	int gridPixels;
	public Slider gridDensitySlider;
	public GameObject gridOptionsWindow;
	public Toggle gridOnToggle;

	public GameObject graphArea;
	RectTransform GArt;
	int GAwidth, GAheight;
	float GAstartX, GAstartY;
	public GameObject linesArea;
	RectTransform LArt;
	[NonSerialized]
	public int LAwidth, LAheight;
	[NonSerialized]
	public float LAstartX, LAstartY;
	Vector3 savedMousePos;
	Vector3 initialPosition;
	public Texture2D dataPointCursorTexture;
	Vector2 hotSpot;
	bool mouseInLineArea;

	public GameObject dataPointObject;
	bool moveLine;
	public GameObject dataPointBoxParent;
	public Text[] dataPointTextboxes = new Text[2];
	public GameObject[] dataPointRedDots = new GameObject[2];
	public GameObject[] dataPointPanels = new GameObject[2];
	public GameObject dataPointDotsParent;
	public Text dataPointUTC;
	public GameObject dataPointVertLine;

	Transform[] xCoordsTransform;
	Transform[] yCoordsTransform;

	double yMinValue, yMaxValue;
	double yMinPixel, yMaxPixel;
	long xMinValue, xMaxValue;
	double xMinPixel, xMaxPixel;

	[NonSerialized]
	public double[,] xrayFullData;
	[NonSerialized]
	public List<DateTime> UTC_xray = new List<DateTime>();
	[NonSerialized]
	public List<double>[] xrayPlotLists = new List<double>[2];
	private List<Vector2> pointsList = new List<Vector2>(); // list of points to be transformed into a vector line
	[NonSerialized]
	public DateTime startDateTime = DateTime.UtcNow.Subtract(new TimeSpan(1, 0, 0, 0));

	[NonSerialized]
	public DateTime[] xrayUTC; // unformatted UTC values
	List<double> MinValues = new List<double>();
	List<double> MaxValues = new List<double>();
	double[] LimitValues;
	/// <summary>
	/// Sentinel for a missing short-series sample; ExtractData stores 0 for both series in its
	/// place, and Update shows 0 as "NO DATA".
	/// </summary>
	double xrayMissingValue;
	double shortScale;
	/// <summary>
	/// Holds the overall minimum (index 0) and maximum (index 1) of the active series, set by
	/// FindMinMaxValues and used for both the y scaling and the y labels.
	/// </summary>
	double longScale;
	double utcXrayScale;
	int[] shortXrayScaled;
	int[] longXrayScaled;
	int[] utcXrayScaled; // scaled version of individual utc xray emission
	public GameObject[] legendEntries = new GameObject[2];
	public GameObject[] lineObjects = new GameObject[2];
	[NonSerialized]
	public VectorLine[] lines = new VectorLine[2];

	public GameObject zoomInOptionsWindow;
	public GameObject linesArea2;
	RectTransform LArt2;
	float LAw2, LAh2;
	float LAw2Initial, LAh2Initial;
	float LAstartx2, LAstarty2;
	float LAstartX2Initial;
	public Scrollbar zoomHorizontalScrollBar;
	public GameObject zoomScrollBarGO;
	RectTransform zoomScrollBarGOrt;
	public Slider zoomSlider;

	private WaitUntil waitForDownload;
	private WaitForEndOfFrame waitBeforeSave;
	private bool mouseOverGraph;

	public GameObject SolarEmissionTogglesParent;
	[NonSerialized]
	public Toggle[] SolarEmissionToggles;
	[NonSerialized]
	public bool[] SolarEmissionsActivated = new bool[9];
	[NonSerialized]
	public int iShortX;
	[NonSerialized]
	public int iLongX = 1;

	void Awake () {
		// Initiate lists
		for(int i = 0; i < 2; i++) {
			xrayPlotLists[i] = new List<double>();
		}
		SolarEmissionToggles = SolarEmissionTogglesParent.GetComponentsInChildren<Toggle>();

		// get rect transforms for the different windows
		graphWindowRectTransform = graphWindow.GetComponent<RectTransform>();
		xrayGraphWindowRectTransform = xrayGraphWindow.GetComponent<RectTransform>();
		zoomScrollBarGOrt = zoomScrollBarGO.GetComponent<RectTransform>();

		// wait for the file to fully download before do anything
		waitForDownload = new WaitUntil(() => DP.textfile.isDone);
		waitBeforeSave = new WaitForEndOfFrame();

		// set the scripts
		SE = solarEmissionsObject.GetComponent<SolarEmissions>();
		DP = dataProcessorObject.GetComponent<DataProcessor>();
		AL = alertLevelsObject.GetComponent<AlertLevels>();

		// set the line objects
		for (int i = 0; i < 2; i++) {
			lines[i] = lineObjects[i].GetComponent<VectorObject2D>().vectorLine;
		}
		gridline = gridLineObject.GetComponent<VectorObject2D>().vectorLine;

		// get coordinate texts
		xCoordsText = xCoordsParent.GetComponentsInChildren<Text>();
		yCoordsText = yCoordsParent.GetComponentsInChildren<Text>();

		// set texts for additional windows
		errorText = errorText.GetComponent<Text>();
		titleRangeText = titleRangeText.GetComponent<Text>();

		// get input array from Range Options
		inputArray = dateInputs.GetComponentsInChildren<InputField>();

		// find the size and start position of the graph area object
		GArt = (RectTransform) graphArea.transform;
		GAwidth = (int) GArt.rect.width;
		GAheight = (int) GArt.rect.height;
		// Treats the transform position as the centre of the rect, so subtracting half the size
		// gives the lower-left corner; the half is integer division.
		GAstartX = graphArea.transform.position.x - GAwidth / 2;
		GAstartY = graphArea.transform.position.y - GAheight / 2;

		// find the size and start position of the lines area
		LArt = (RectTransform) linesArea.transform;
		LAwidth = (int) LArt.rect.width;
		LAheight = (int) LArt.rect.height;
		LAstartX = linesArea.transform.position.x - LAwidth / 2;
		LAstartY = linesArea.transform.position.y - LAheight / 2;

		xrayMissingValue = -100000;
		LimitValues = new double[2];

		xCoordsTransform = xCoordsParent.GetComponentsInChildren<Transform>();
		yCoordsTransform = yCoordsParent.GetComponentsInChildren<Transform>();

		// find the size and start position of the zoom lines area
		LArt2 = (RectTransform) linesArea2.transform;
		LAw2 = (int) LArt2.rect.width;
		LAh2 = (int) LArt2.rect.height;
		LAw2Initial = LAw2;
		LAh2Initial = LAh2;
		LAstartx2 = linesArea2.transform.position.x;
		LAstarty2 = linesArea2.transform.position.y;
		LAstartX2Initial = linesArea2.transform.position.x;

		// create the grid
		UpdateGrid();
	}

	void Update () {
		// left mouse click brings the window to the front
		if (Input.GetMouseButtonDown(0)) {
			if(mouseOverGraph) {
				xrayGraphWindowRectTransform.SetAsLastSibling();

				// left mouse click moves the line within the range
				if (dataPointBoxParent.activeInHierarchy && mouseInLineArea == true) {
					moveLine = !moveLine;
				}
			}
		}
		if (dataPointBoxParent.activeInHierarchy && moveLine && !loadingCanvas.activeInHierarchy) {
			// Reading the limits every frame keeps the cursor mapping right after zooming or
			// scrolling has moved linesArea2.
			FindGraphLimits();
			double mousePosX = Input.mousePosition.x;
			// check if mouse is outside line area
			if (mousePosX < LAstartX) mousePosX = xMinPixel;
			if (mousePosX > (LAstartX + LAwidth)) mousePosX = xMaxPixel;
			DateTime mousePosTime = FindXCoordinate(mousePosX);

			// With 1-minute samples, a cursor 90 minutes after the first sample gives index 90;
			// the lower bound here and the per-series upper bound below keep the index inside the
			// lists.
			int i = FindIndex(mousePosTime);
			if (i < 0) i = 0;
			Vector3 mousePos;
			double value = 0;
			double yPixel = 0;
			for (int j = 0; j < 2; j++) {
				if(SolarEmissionsActivated[j]) {
					if (i > xrayPlotLists[j].Count() - 1) i = xrayPlotLists[j].Count() - 1;
					value = xrayPlotLists[j][i];
					yPixel = FindYPixelNumber(value);
					mousePos.x = (float)mousePosX;
					mousePos.y = (float)yPixel;
					mousePos.z = 0;
					dataPointRedDots[j].transform.position = mousePos;
					// this part is here because the coordinates update at the start
					if(value != 0) {
						dataPointTextboxes[j].text = value.ToString("0.00E00");
					} else {
						dataPointTextboxes[j].text = "NO DATA";
					}
				}
			}

			mousePos.x = (float)mousePosX;
			mousePos.y = dataPointVertLine.transform.position.y;
			mousePos.z = 0;
			dataPointVertLine.transform.position = mousePos;
			dataPointUTC.text = UTC_xray[i].ToString("HH:mm");

			// when data point line value is shown, update value
			if (xrayGraphWindowRectTransform.GetSiblingIndex() == 5) {
				AL.dataPointLineValue = UTC_xray[i];
			}
		}
	}

	void ConvertDataToPixels() {
		// determines overall UT scale factor
		double utcRangeMinutes = UTC_xray.Last().Subtract(UTC_xray.First()).TotalMinutes;
		utcXrayScale = LAw2 / utcRangeMinutes;
		utcXrayScaled = new int[UTC_xray.Count()];
		for (int i = 0; i < UTC_xray.Count(); i++) {
			utcXrayScaled[i] = (int)(UTC_xray[i].Subtract(UTC_xray.First()).TotalMinutes * utcXrayScale);
		}

		for (int i = 0; i < 2; i++) {
			if(SolarEmissionsActivated[i]) {
				lines[i].points2.Clear();
				shortXrayScaled = new int[xrayPlotLists[i].Count()];
				// fills array 0 to i - 2 because last data value is whacked for some reason
				Vector2 point;
				for (int j = 0; j < xrayPlotLists[i].Count - 2; j++) {
					// y scale: with LAh2 = 300 and limits 1e-8 and 4e-8, a value of 2e-8 maps to
					// (300 / 3e-8) × 1e-8 = 100 pixels; the same scratch array is reused for each
					// series.
					shortXrayScaled[j] = (int)((LAh2 / (LimitValues[1] - LimitValues[0])) * (xrayPlotLists[i][j] - LimitValues[0]));
					point.x = utcXrayScaled[j];
					point.y = shortXrayScaled[j];
					lines[i].points2.Add(point);
				}
			}
		}
	}

	/// <summary>
	/// Limits must be found before the pixel conversion, because ConvertDataToPixels divides by
	/// their difference and SetCoordinateValues writes them into the y labels.
	/// </summary>
	void DrawDataLine() {
		FindMinMaxValues();
		ConvertDataToPixels();
		SetCoordinateValues();
		for (int i = 0; i < 2; i++) {
			if(SolarEmissionsActivated[i]) {
				lines[i].Draw();
				dataPointRedDots[i].SetActive(true);
			}
		}
	}

	/// <summary>
	/// Shows the loading canvas until the download finishes, then reads xrayUTC and xrayFullData,
	/// which ProcessXrayGraphData fills from that same download.
	/// </summary>
	public IEnumerator DrawGraphLine() {
		loadingCanvas.SetActive(true);
		yield return waitForDownload;
		loadingCanvas.SetActive(false);
		ExtractData(0, 0);
		DrawDataLine();
	}

	/// <summary>
	/// An endIndex of 0 selects the whole file; in both cases end is exclusive. Every row appends
	/// one entry to UTC_xray and to both series, so all three lists stay aligned by index.
	/// </summary>
	void ExtractData(int startIndex, int endIndex) { // extract data into lists UTC_xray and xray
		UTC_xray.Clear();
		xrayPlotLists[iShortX].Clear();
		xrayPlotLists[iLongX].Clear();
		int start;
		int end;
		if(endIndex == 0) {
			start = 0;
			end = xrayUTC.Length - 1;
		} else {
			start = startIndex;
			end = endIndex;
		}
		for (int i = start; i < end; i++) {
			// Only the short series is tested for the sentinel, and a missing row zeroes both
			// series. Casting through float keeps -100000 exact, so the equality test still
			// matches.
			if (Convert.ToSingle(xrayFullData[iShortX, i]) != xrayMissingValue) {
				UTC_xray.Add(xrayUTC[i]);
				xrayPlotLists[iShortX].Add(Convert.ToSingle(xrayFullData[iShortX, i]));
				xrayPlotLists[iLongX].Add(Convert.ToSingle(xrayFullData[iLongX, i]));
			} else {
				UTC_xray.Add(xrayUTC[i]);
				xrayPlotLists[iShortX].Add(0);
				xrayPlotLists[iLongX].Add(0);
			}
		}

	}

	/// <summary>
	/// Only activated series count toward the limits, so hiding one series rescales the y axis to
	/// the other.
	/// </summary>
	void FindMinMaxValues() {
		MinValues.Clear();
		MaxValues.Clear();
		for (int i = 0; i < 2; i++) {
			if(SolarEmissionsActivated[i]) {
				MinValues.Add(xrayPlotLists[i].Min());
				MaxValues.Add(xrayPlotLists[i].Max());
			}
		}
		LimitValues[0] = MinValues.Min();
		LimitValues[1] = MaxValues.Max();
	}

	public int FindIndex(DateTime time) {
		// Index = time elapsed since the earliest sample ÷ the step between the first two samples,
		// which assumes evenly spaced samples; integer division rounds toward zero.
		return (int)((time.Ticks - UTC_xray.Min().Ticks) / (UTC_xray[1].Ticks - UTC_xray[0].Ticks));
	}

	public void FindGraphLimits() { // maps the graph as finds the x and y coordinate values of the extremes of the window
		// This midnight-of-start value is replaced inside SetCoordinateValues, so the x mapping
		// ends up spanning the earliest to the latest sample.
		xMinValue = startDateTime.Subtract(new TimeSpan(startDateTime.Hour, startDateTime.Minute, startDateTime.Second)).Ticks;
		xMaxValue = UTC_xray.Max().Ticks;
		xMinPixel = LAstartx2;
		xMaxPixel = LAstartx2 + LAw2;
		SetCoordinateValues();
		// The y limits are parsed back from the label texts, which SetCoordinateValues has just
		// written with the ×10^8 scaling.
		yMinValue = Double.Parse(yCoordsText[0].text);
		yMaxValue = Double.Parse(yCoordsText[yCoordsText.Length - 1].text);
		yMinPixel = yCoordsTransform[2].transform.position.y;
		yMaxPixel = yCoordsTransform[yCoordsTransform.Length-1].transform.position.y;
	}

	public DateTime FindXCoordinate(double position) {
		FindGraphLimits();
		// Linear interpolation from pixel to ticks: a position halfway between xMinPixel and
		// xMaxPixel gives the time halfway between xMinValue and xMaxValue.
		return new DateTime((long)(((xMaxValue-xMinValue)/(xMaxPixel-xMinPixel))*(position-xMinPixel)+xMinValue));
	}

	public double FindYCoordinate(double position) {
		FindGraphLimits();
		return ((yMaxValue-yMinValue)/(yMaxPixel-yMinPixel))*(position-yMinPixel)+yMinValue;
	}

	public double FindYPixelNumber(double value) {
		FindGraphLimits();
		// The value is multiplied by 10^8 to match the scaled label units that yMinValue and
		// yMaxValue were parsed from, before being mapped linearly into the pixel range.
		return ((yMaxPixel-yMinPixel)/(yMaxValue-yMinValue))*(value*Mathf.Pow(10,8)-yMinValue)+yMinPixel;
	}

	/// <summary>
	/// Keeps the graph window open while any emission toggle is on; when none is on, it hides the
	/// window and resets the alert-level cursor time to now.
	/// </summary>
	public void OpenGraphWindow() {
		try {
			bool found = false;
			for (int i = 0; i < SolarEmissionToggles.Length; i++) { // only open Graph Window if one toggle is activated
				if (found) { break; }
				if (SolarEmissionToggles[i].isOn == true) {
					found = true;
					break;
				}
			}
			if (found == true) {
				graphWindow.SetActive(true);
			} else {
				graphWindow.SetActive(false);
				AL.dataPointLineValue = DateTime.UtcNow;
			}
		}
		catch (NullReferenceException) { //catch for when it is called for the first time
			graphWindow.SetActive(true);
		}
	}

	public void SetCoordinateValues() { // writes the coordinate values for the x and y axis
		LAstartx2 = linesArea2.transform.position.x;
		xMinValue = UTC_xray.Min().Ticks;
		xMaxValue = UTC_xray.Max().Ticks;
		// Label time = ticks per pixel × the label's distance from the zoomed area's left edge +
		// the first sample time; with 24 hours over 1440 pixels, a label 360 pixels in reads 6
		// hours after the first sample.
		long firstLabelTime = (long)(((xMaxValue-xMinValue)/(double)LAw2)*(xCoordsTransform[2].position.x-LAstartx2)+xMinValue);
		long lastLabelTime = (long)(((xMaxValue-xMinValue)/(double)LAw2)*(xCoordsTransform.Last().position.x-LAstartx2)+xMinValue);
		xCoordsText[0].text = new DateTime(firstLabelTime).ToString("HH:mm");
		xCoordsText[xCoordsText.Count() - 1].text = new DateTime(lastLabelTime).ToString("HH:mm");
		for (int i = 1; i < xCoordsText.Length-1; i++) {
			// The middle labels are placed from the odd-indexed transforms 3, 5, 7 and so on in
			// the children list.
			long labelTime = (long)(((xMaxValue-xMinValue)/(double)LAw2)*(xCoordsTransform[i*2+1].position.x-LAstartx2)+xMinValue);
			xCoordsText[i].text = new DateTime(labelTime).ToString("HH:mm");
		}
		yCoordsText[0].text = LimitValues[0].ToString("###0.00");
		yCoordsText[yCoordsText.Length - 1].text = LimitValues[1].ToString("###0.00");
		 double jumpValue = (LimitValues[1] - LimitValues[0]) / (yCoordsText.Length - 1);
		// This loop overwrites both end labels written just above, so every y label is in ×10^8
		// units; for example, limits 1e-8 and 5e-8 over five labels read 1.00 to 5.00.
		for (int i = 0; i < yCoordsText.Length; i++) {
			yCoordsText[i].text = ((jumpValue*i + LimitValues[0])*Mathf.Pow(10,8)).ToString("###0.00");
		}
	}

	public void SetError(string errorString) {
		errorWindow.SetActive(true);
		errorText.text = errorString;
	}

	public void UpdateGraph() {
		ExtractData(0, 0);
		DrawDataLine();
	}

	/// <summary>
	/// Nothing is downloaded unless at least one of the two series is active. The file name is
	/// built from the day as yyyyMMdd, and the title shows startDateTime rather than GraphDay.
	/// </summary>
	public void ReadFileCaller(DateTime GraphDay) {
		titleRangeText.text = startDateTime.ToString("dd/MM/yyyy");
		// Reads file for xray and starts the Data Extractor to the correct day for the graph
		if(SolarEmissionsActivated[iShortX] || SolarEmissionsActivated[iLongX]) {
			String xrayListsAddress = "ftp://ftp.swpc.noaa.gov/pub/lists/xray/";
			String xraygraphaddress = xrayListsAddress + GraphDay.ToString("yyyyMMdd") + "_Gs_xr_1m.txt";
			Debug.Log("Downloading data from: " + xraygraphaddress);
			DP.ReadFileOnline(xraygraphaddress);
			// Both coroutines yield on the same download condition: one parses the text, the other
			// draws.
			StartCoroutine(WaitForDownload(iShortX));
			StartCoroutine(DrawGraphLine());
		}
	}

	IEnumerator WaitForDownload(int i) { //wait for data to load before drawing the line
		yield return waitForDownload;
		string[] lines = DP.textfile.text.Split("\n"[0]);
		ProcessXrayGraphData(lines);
	}

	void ProcessXrayGraphData(string[] lines) {
		// The first 19 lines of the file are skipped; each remaining line is parsed by
		// DataProcessor into a time and the two series values at the same column index.
		int LinesCount = lines.Length - 19;
		xrayUTC = new DateTime[LinesCount];
		xrayFullData = new double[2,LinesCount];
		DateTime utc;
		double shortX, longX;
		for (int i = 0; i < (lines.Length-20); i++) {
			DP.ProcessXrayData(lines[i+19], out utc, out shortX, out longX);
			xrayUTC[i] = utc;
			xrayFullData[iShortX, i] = shortX;
			xrayFullData[iLongX, i] = longX;
		}
	}

	/// <summary>
	/// Toggles the data-point cursor. Showing it also turns on moveLine, so the line follows the
	/// mouse until the next click inside the lines area.
	/// </summary>
	public void OnDataPointButtonClicked() {
		if (!loadingCanvas.activeInHierarchy) {
			if (dataPointBoxParent.activeInHierarchy) {
				dataPointObject.SetActive(false);
				dataPointVertLine.SetActive(false);
				dataPointDotsParent.SetActive(false);
			} else {
				dataPointObject.SetActive(true);
				dataPointVertLine.SetActive(true);
				dataPointDotsParent.SetActive(true);
				moveLine = true;
			}
		} else {
			SetError("Please wait for the data to load.");
		}
	}

	public void SetMouseOverGraphTrue() {
		mouseOverGraph = true;
	}

	public void SetMouseOverGraphFalse() {
		mouseOverGraph = false;
	}

	public void SetPIGICursor() {
		Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
		mouseInLineArea = false;
	}

	/// <summary>
	/// Centring the hotspot on the texture puts the cursor image's middle on the mouse position.
	/// </summary>
	public void SetGraphCursor() {
		hotSpot = new Vector2(dataPointCursorTexture.width / 2, dataPointCursorTexture.height / 2);
		Cursor.SetCursor(dataPointCursorTexture, hotSpot, CursorMode.Auto);
		mouseInLineArea = true;
	}

	//Grid Lines:
	public List<Vector2> CalculateGridLines(int gridPixels) {
		pointsList.Clear();
		Vector2 posv;
		// fills the list of points to be made into lines:
		// x position
		for (int i = 0; i < LAwidth; i += gridPixels) {
			posv.x = i;
			posv.y = 0;
			pointsList.Add(posv);
			posv.x = i;
			posv.y = LAheight;
			pointsList.Add(posv);
		}
		// y position
		for (int i = 0; i < LAheight; i += gridPixels) {
			posv.x = 0;
			posv.y = i;
			pointsList.Add(posv);
			posv.x = LAwidth;
			posv.y = i;
			pointsList.Add(posv);
		}

		// The shared pointsList itself is returned, so after UpdateGrid the grid line holds this
		// same list and the next call rewrites its points in place.
		return pointsList;
	}

	public void OnGridLinesButtonClicked() {
		if(gridOptionsWindow.activeInHierarchy) gridOptionsWindow.SetActive(false);
		else gridOptionsWindow.SetActive(true);
	}

	public void OnGridToggle() {
		if (gridOnToggle.isOn == true) {
			gridDensitySlider.interactable = true;
			gridLineObject.SetActive(true);
			UpdateGrid();
		} else {
			gridDensitySlider.interactable = false;
			gridLineObject.SetActive(false);
			gridOptionsWindow.SetActive(false);
		}
	}

	public void UpdateGrid() {
		// Re-activates the line before redrawing, because the grid toggle may have hidden it.
		if(!gridline.active) gridline.active = true;
		gridline.points2.Clear();
		gridline.points2 = CalculateGridLines((int)gridDensitySlider.value);
		gridline.Draw();
	}

	// SaveScreenshotButton:
	public void OnSaveButtonClicked() {
		if (!loadingCanvas.activeInHierarchy) {
			// The coroutine waits until the end of the frame, so the size and position refreshed
			// below are already in place when the pixels are read.
			StartCoroutine(SaveScreenShot());
			//update LArt values just in case they have changed
			GArt = (RectTransform) graphArea.transform;
			GAwidth = (int) GArt.rect.width;
			GAheight = (int) GArt.rect.height;
			GAstartX = graphArea.transform.position.x - GAwidth / 2;
			GAstartY = graphArea.transform.position.y - GAheight / 2;
		} else {
			SetError("Please wait for the data to load.");
		}
	}

	IEnumerator SaveScreenShot() {
		yield return waitBeforeSave;
		Texture2D tex = new Texture2D(GAwidth, GAheight);
		// Captures the graph area inset by 2 pixels from its lower-left corner.
		Rect captureRect = new Rect(GAstartX + 2, GAstartY + 2, GAwidth - 2, GAheight - 2);
		tex.ReadPixels(captureRect, 0, 0);
		tex.Apply();
		byte[] bytes = tex.EncodeToPNG();
		Destroy(tex);
		//save to my pictures for ease of sending to other people
		string myPicturesPath = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
		// Every save writes to the same file name, so an earlier screenshot is overwritten.
		string saveFilePath = Path.Combine(myPicturesPath, "ScreenShot.png");
		try {
			File.WriteAllBytes(saveFilePath, bytes);
		} catch (ArgumentException) {
		} //safety for when saving screenshot doesn't work
	}

	public void OnRangeButtonClicked() {
		if (rangeOptionsWindow.activeInHierarchy) {
			rangeOptionsWindow.SetActive(false);
		} else {
			rangeOptionsWindow.SetActive(true);
		}
	}

	public void OnRangeChanged() {
		bool RangeValidity = true;
		DateTime previousDate = startDateTime; // kept again when the new date is refused
		try {
			// The inputs are read as day, month and year from elements 0, 1 and 2; an impossible
			// date or non-numeric text lands in the catches below.
			startDateTime = new DateTime((Convert.ToInt32(inputArray[2].text)), (Convert.ToInt32(inputArray[1].text)), (Convert.ToInt32(inputArray[0].text)));
		} catch (System.ArgumentOutOfRangeException) {
			RangeValidity = false;
			SetError("Please enter a valid date (DD/MM/YYYY).");
		} catch (System.FormatException) {
			RangeValidity = false;
			SetError("Please enter a valid date (DD/MM/YYYY).");
		}
		// Each later check can also refuse the date, and SetError replaces the message, so the
		// last failing check is the one shown.
		if (startDateTime < new DateTime(2015, 1, 21)) {
			RangeValidity = false;
			SetError("Data is only available from 21/01/2015. Please insert a later start date.");
		}
		if (startDateTime > DateTime.UtcNow) {
			RangeValidity = false;
			SetError("Dates must not be in the future.");
		}
		if (RangeValidity) {
			ReadFileCaller(startDateTime);
			rangeOptionsWindow.SetActive(false);
		} else {
			startDateTime = previousDate;
		}
	}

	public void OnZoomInButtonClicked() {
		if (zoomInOptionsWindow.activeInHierarchy) {
			zoomInOptionsWindow.SetActive(false);
		} else {
			zoomInOptionsWindow.SetActive(true);
			zoomScrollBarGO.SetActive(true);
			OnZoomSliderValueChanged();
		}
	}

	/// <summary>
	/// Scroll offset = bar value × how far the zoomed area is wider than the visible area; with
	/// widths 1200 and 600, a value of 0.5 moves it 300 pixels left of its initial position.
	/// </summary>
	public void OnZoomHorizontalBarValueChanged() {
		LAw2 = LArt2.sizeDelta.x;
		LAstartX = linesArea.transform.position.x - LAwidth / 2;
		LAstartY = linesArea.transform.position.y - LAheight / 2;
		Vector3 newPos = linesArea2.transform.position;
		newPos.x = LAstartX2Initial - zoomHorizontalScrollBar.value * (LAw2 - LAwidth);
		linesArea2.transform.position = newPos;
		LAstartx2 = linesArea2.transform.position.x;
		LAw2 = LArt2.sizeDelta.x;
		SetCoordinateValues();
	}
	
	public void OnZoomSliderValueChanged() {
		// Width = initial width ÷ slider value: a slider value of 0.5 doubles the width, and 1
		// restores it.
		float LAw2New = LAw2Initial / zoomSlider.value; // As the Flare gets bigger on the screen
		LArt2.sizeDelta = new Vector2(LAw2New, LArt2.sizeDelta.y);
		LAw2 = LArt2.sizeDelta.x;
		// Re-positions the area before redrawing, so that ConvertDataToPixels and the labels use
		// the new width and left edge.
		OnZoomHorizontalBarValueChanged();
		UpdateGraph();
	}

	/// <summary>
	/// Shows or hides every UI part of series i, clears its line and data, and downloads the data
	/// again when the series is turned on; with no toggle array yet, the series counts as on.
	/// </summary>
	public void ToggleFunction(int i) {
		bool found;
		if (SolarEmissionToggles == null) {
			found = true; //if nullreferenceerror, then this is called the first time, and must be turned on by default
		} else {
			found = SolarEmissionToggles[i].isOn;
		}
		OpenGraphWindow(); // open Graph Window
		xrayGraphWindowRectTransform.SetAsLastSibling(); // bring to front
		legendEntries[i].SetActive(found);
		lineObjects[i].SetActive(found);
		SolarEmissionsActivated[i] = found;
		dataPointPanels[i].SetActive(found);
		dataPointRedDots[i].SetActive(found);

		if(xrayPlotLists[i] != null) {
			lines[i].points2.Clear();
			xrayPlotLists[i].Clear();
		}
		if (found == true) {
			ReadFileCaller(startDateTime);
		}
	}

	public void ToggleShortXray() {
		// Without the toggle array, only ToggleFunction runs and the particle system is left as it
		// is; otherwise the particle system follows the toggle state.
		solarEmissionsObject.SetActive(true); // turn on particle systems
		bool found = true;
		if (SolarEmissionToggles != null) {
			found = SolarEmissionToggles[iShortX].isOn;
			SE.shortXrayParticleSystemGO.SetActive(found);
		}
		ToggleFunction(iShortX);
	}

	public void ToggleLongXray() {
		// Mirrors ToggleShortXray for the long series and its own particle system.
		solarEmissionsObject.SetActive(true); // turn on particle systems
		bool found = true;
		if (SolarEmissionToggles != null) {
			found = SolarEmissionToggles[iLongX].isOn;
			SE.longXrayParticleSystemGO.SetActive(found);
		}
		ToggleFunction(iLongX);
	}
}
