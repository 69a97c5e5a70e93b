/*
 * Builds the space weather section: three groups of channel toggles, DataProcessor, SolarEmissions
 * with four inactive particle streams, the alert levels panel, an error window and three graph
 * windows. Each graph window gets its references by reflection. BuildGraph copies a shared
 * dictionary keyed by field name, adds its own entries and writes each entry whose key matches a
 * public instance field of the graph type. Handlers are bound by method name through Call, so a
 * missing name throws while the scene is built. The toggles are wired last, once the graphs and
 * emissions exist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Vectrosity;

/// <summary>
/// Main scene, space weather: the channel toggles, the X-ray, particle and alpha graph
/// windows, the alert-level badges and bars, DataProcessor and the solar emission particles.
/// Positions are screen pixels, as on the overlay canvas the graphs assume.
/// </summary>
public static partial class SceneSetup
{
    static partial void BuildMainWeather()
    {
        Transform weather = UiNode("SpaceWeather", mainCanvas).transform;
        weather.localPosition = new Vector3(960f, 540f, 0f);
        Transform toggles = UiNode("Toggles", weather).transform;
        // Index 0 is X-ray, 1 is particles and 2 is alphas; channels[g][i] below pairs with the
        // name arrays in the same order, and the wiring loops rely on that.
        Transform[] groups = { UiNode("Xray", toggles).transform, UiNode("Particles", toggles).transform, UiNode("Alphas", toggles).transform };
        string[] xray = { "ShortXray", "LongXray" };
        // The eight P entries come first: the wiring loop sends indices 0 to 7 to the proton
        // stream, and De1 and De4 (indices 8 and 9) to the electron stream.
        string[] pe = { "P1", "P2", "P3", "P4", "P5", "P6", "P7", "P8", "De1", "De4" };
        string[] alpha = { "A1", "A2", "A3", "A4", "A5", "A6", "A7", "A8" };
        // ToArray creates each toggle once, right here, in name order; channels[1] holds ten
        // toggles and channels[2] holds eight.
        Toggle[][] channels = { xray.Select(n => NewToggle(n, groups[0], false)).ToArray(),
            pe.Select(n => NewToggle(n, groups[1], false)).ToArray(), alpha.Select(n => NewToggle(n, groups[2], false)).ToArray() };

        DataProcessor data = new GameObject("DataProcessor").AddComponent<DataProcessor>();
        SolarEmissions emissions = new GameObject("SolarEmissions").AddComponent<SolarEmissions>();
        emissions.xrayTogglesParent = groups[0].gameObject;
        emissions.peTogglesParent = groups[1].gameObject;
        emissions.alphaTogglesParent = groups[2].gameObject;
        // Four streams, made inactive, in the order of the four assignments below.
        GameObject[] streams = new[] { "ShortXray", "LongXray", "Protons", "Electrons" }.Select(n =>
        {
            GameObject stream = Node(n, emissions.transform);
            stream.AddComponent<ParticleSystem>();
            stream.SetActive(false);
            return stream;
        }).ToArray();
        emissions.shortXrayParticleSystemGO = streams[0];
        emissions.longXrayParticleSystemGO = streams[1];
        emissions.protonParticleSystemGO = streams[2];
        emissions.electronParticleSystemGO = streams[3];
        emissions.sun = planets.GetChild(0).gameObject;
        // Child 0 serves as the sun and child 3 as the earth, the same child 3 that the transfer
        // part starts from.
        emissions.earth = planets.GetChild(3).gameObject;

        // Built before the shared dictionary, which stores its GameObject.
        AlertLevels alerts = BuildAlertLevels(weather, data);
        GameObject error = UiNode("Error", weather);
        Text message = NewText("Message", error.transform);
        NewButton("Close", error.transform, () => error.SetActive(false));
        error.SetActive(false);

        GameObject graphs = UiNode("Graphs", weather);
        Ui<Image>("Background", graphs.transform);
        NewText("Title", graphs.transform, "Space weather");
        GameObject loading = NewText("Loading", graphs.transform, "Loading...").gameObject;
        loading.SetActive(false);
        // Keys are field names of the graph types, and a key with no matching field goes unused.
        // This single Texture2D is shared by all three windows, since each copy of the dictionary
        // copies the reference.
        var shared = new Dictionary<string, object>
        {
            ["dataProcessorObject"] = data.gameObject, ["alertLevelsObject"] = alerts.gameObject,
            ["solarEmissionsObject"] = emissions.gameObject, ["loadingCanvas"] = loading, ["errorWindow"] = error,
            ["errorText"] = message, ["graphWindow"] = graphs, ["allTogglesParent"] = toggles.gameObject,
            ["SolarEmissionTogglesParent"] = toggles.gameObject, ["peTogglesParent"] = groups[1].gameObject,
            ["alphaTogglesParent"] = groups[2].gameObject, ["dataPointCursorTexture"] = new Texture2D(16, 16),
        };
        // Each call works on its own copy of shared, so one window's entries do not reach the
        // next.
        Graph xrayGraph = BuildGraph<Graph>("XrayGraph", graphs.transform, xray, shared);
        PEGraph peGraph = BuildGraph<PEGraph>("ParticleGraph", graphs.transform, pe, shared);
        AlphaGraph alphaGraph = BuildGraph<AlphaGraph>("AlphaGraph", graphs.transform, alpha, shared);
        // Hidden only after all three windows are built under it.
        graphs.SetActive(false);
        data.peg = peGraph;
        data.ag = alphaGraph;
        data.al = alerts;

        // Each toggle's On Value Changed: the graph's handler, then the emission it starts.
        Listen(channels[0][0].onValueChanged, xrayGraph.ToggleShortXray, emissions.StartShortXrayParticleSystem);
        Listen(channels[0][1].onValueChanged, xrayGraph.ToggleLongXray, emissions.StartLongXrayParticleSystem);
        // For i = 0 the toggle calls OnP1ToggleClicked and then starts the proton stream; for i =
        // 8 it calls OnDe1ToggleClicked and then the electron stream.
        for (int i = 0; i < pe.Length; i++)
            Listen(channels[1][i].onValueChanged, Call(peGraph, "On" + pe[i] + "ToggleClicked"),
                i < 8 ? emissions.StartProtonParticleSystem : emissions.StartElectronParticleSystem);
        // Alpha toggles only call the graph and start no emission.
        for (int i = 0; i < alpha.Length; i++)
            Listen(channels[2][i].onValueChanged, Call(alphaGraph, "On" + alpha[i] + "ToggleClicked"));
    }

    /// <summary>A value-changed event wired to methods that take no argument.</summary>
    static void Listen<TArg>(UnityEvent<TArg> changed, params UnityAction[] calls)
    {
        // Each listener drops the event's argument and calls its own method, since the foreach
        // variable is captured fresh on each pass.
        foreach (UnityAction call in calls)
            changed.AddListener(arg => call());
    }

    /// <summary>A listener the editor stores as target and method name.</summary>
    static UnityAction Call(object target, string method)
    {
        // Binds an instance method of target by exact, case-sensitive name. The method must take
        // no argument and return void, or CreateDelegate throws ArgumentException.
        return (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), target, method);
    }

    static RectTransform Place(GameObject node, float x, float y, float width, float height)
    {
        // The cast needs a RectTransform on the node and throws InvalidCastException otherwise;
        // the position is local, relative to the parent.
        RectTransform rect = (RectTransform)node.transform;
        rect.localPosition = new Vector3(x, y, 0f);
        rect.sizeDelta = new Vector2(width, height);
        return rect;
    }

    static GameObject NewLine(string name, Transform parent, params Vector2[] points)
    {
        GameObject line = UiNode(name, parent);
        // A 2-pixel line through the given points; called with no points, as for the grids, it
        // starts empty.
        line.AddComponent<VectorObject2D>().vectorLine = new VectorLine(name, points.ToList(), 2f);
        return line;
    }

    /// <summary>
    /// One graph window (Graph, PEGraph or AlphaGraph; they share the field names): lines area
    /// 700x300 with its left edge at x 640 and bottom at y 380, axis labels as wrappers holding a
    /// Text, the range form (open, day/month/year), grid, zoom, data-point readout and save.
    /// </summary>
    static T BuildGraph<T>(string name, Transform graphs, string[] channels, Dictionary<string, object> shared) where T : MonoBehaviour
    {
        GameObject window = UiNode(name, graphs);
        Place(window, 0f, 0f, 900f, 500f);
        T graph = window.AddComponent<T>();
        Transform w = window.transform;
        var f = new Dictionary<string, object>(shared);
        // Each graph type names its window field differently; setting all three names to this
        // window lets whichever field T has receive it.
        f["xrayGraphWindow"] = f["peGraphWindow"] = f["alphaGraphWindow"] = window;
        f["titleRangeText"] = NewText("Title", w, name);
        Transform legend = UiNode("Legend", w).transform;
        GameObject area = UiNode("GraphArea", w);
        Place(area, 0f, -20f, 820f, 400f);
        GameObject lines = UiNode("LinesArea", area.transform);
        Place(lines, 30f, 10f, 700f, 300f);
        GameObject zoomed = UiNode("LinesArea2", lines.transform);
        // With pivot zero, (-350, -150) becomes this rect's lower-left corner; the offset is half
        // the lines area's 700 by 300. Widening it for zoom therefore grows it to the right.
        Place(zoomed, -350f, -150f, 700f, 300f).pivot = Vector2.zero;
        // The pointer over the window or over its lines area (EventTrigger enter and exit).
        OnPointer(window, EventTriggerType.PointerEnter, Call(graph, "SetMouseOverGraphTrue"));
        OnPointer(window, EventTriggerType.PointerExit, Call(graph, "SetMouseOverGraphFalse"));
        // The window's enter and exit set the mouse-over flag; the lines area's enter sets the
        // graph cursor, and its exit calls SetPIGICursor.
        OnPointer(lines, EventTriggerType.PointerEnter, Call(graph, "SetGraphCursor"));
        OnPointer(lines, EventTriggerType.PointerExit, Call(graph, "SetPIGICursor"));
        f["graphArea"] = area;
        f["linesArea"] = lines;
        f["linesArea2"] = zoomed;
        f["gridLineObject"] = NewLine("Grid", lines.transform);
        GameObject dots = UiNode("Dots", zoomed.transform);
        dots.SetActive(false);
        f["dataPointDotsParent"] = dots;
        GameObject vertical = NewLine("VertLine", lines.transform, new Vector2(0f, 0f), new Vector2(0f, 300f));
        vertical.SetActive(false);
        f["dataPointVertLine"] = vertical;
        Transform xAxis = UiNode("XAxis", area.transform).transform, yAxis = UiNode("YAxis", area.transform).transform;
        // Five labels per axis: X labels at x -320, -145, 30, 205 and 380 on y -155, and Y labels
        // on x -345 at y -140, -65, 10, 85 and 160.
        for (int i = 0; i < 5; i++)
        {
            NewText("Text", Place(UiNode("X" + i, xAxis), -320f + 175f * i, -155f, 60f, 20f));
            NewText("Text", Place(UiNode("Y" + i, yAxis), -345f, -140f + 75f * i, 60f, 20f));
        }
        f["xCoordsParent"] = xAxis.gameObject;
        f["yCoordsParent"] = yAxis.gameObject;

        GameObject readout = UiNode("Readout", w);
        Transform boxes = UiNode("Boxes", readout.transform).transform;
        f["dataPointObject"] = readout;
        f["dataPointBoxParent"] = boxes.gameObject;
        f["dataPointUTC"] = NewText("UTC", boxes);
        int n = channels.Length;
        GameObject[] legends = new GameObject[n], lineObjects = new GameObject[n], panels = new GameObject[n], redDots = new GameObject[n];
        Text[] values = new Text[n];
        // The five arrays are all in channel order, so index i in each refers to the same channel;
        // every item starts hidden.
        for (int i = 0; i < n; i++)
        {
            legends[i] = NewText(channels[i], legend, channels[i]).gameObject;
            lineObjects[i] = NewLine(channels[i], zoomed.transform);
            panels[i] = Ui<Image>(channels[i], boxes).gameObject;
            values[i] = NewText("Value", panels[i].transform);
            redDots[i] = Ui<Image>(channels[i], dots.transform).gameObject;
            foreach (GameObject hidden in new[] { legends[i], lineObjects[i], panels[i], redDots[i] })
                hidden.SetActive(false);
        }
        f["legendEntries"] = legends;
        f["lineObjects"] = lineObjects;
        f["dataPointPanels"] = panels;
        f["dataPointRedDots"] = redDots;
        f["dataPointTextboxes"] = values;
        readout.SetActive(false);

        GameObject range = UiNode("RangeOptions", w);
        Transform dates = UiNode("Dates", range.transform).transform;
        foreach (string field in new[] { "Day", "Month", "Year" })
            NewField(field, dates);
        NewButton("Apply", range.transform, Call(graph, "OnRangeChanged"));
        f["rangeOptionsWindow"] = range;
        f["dateInputs"] = dates.gameObject;

        GameObject gridOptions = UiNode("GridOptions", w);
        Toggle gridOn = NewToggle("GridOn", gridOptions.transform, true);
        Slider density = Ui<Slider>("Density", gridOptions.transform);
        density.maxValue = 100f;
        density.minValue = 5f;
        density.wholeNumbers = true;
        // The range is set before the value, because Slider clamps its value to the current range;
        // set first, 25 would end at the default maximum, 1.
        density.value = 25f;
        Listen(gridOn.onValueChanged, Call(graph, "OnGridToggle"));
        Listen(density.onValueChanged, Call(graph, "UpdateGrid"));
        gridOptions.SetActive(false);
        f["gridOptionsWindow"] = gridOptions;
        f["gridOnToggle"] = gridOn;
        f["gridDensitySlider"] = density;

        // Zoom: the lines area's width is its first width divided by the slider (0.1-1).
        GameObject zoomOptions = UiNode("ZoomOptions", w);
        Slider zoom = Ui<Slider>("ZoomSlider", zoomOptions.transform);
        // With a 700-wide area, a slider value of 0.5 gives 1400 and 0.1 gives 7000.
        zoom.minValue = 0.1f;
        zoom.value = 1f;
        Listen(zoom.onValueChanged, Call(graph, "OnZoomSliderValueChanged"));
        zoomOptions.SetActive(false);
        Scrollbar scroll = Ui<Scrollbar>("ZoomScroll", w);
        Listen(scroll.onValueChanged, Call(graph, "OnZoomHorizontalBarValueChanged"));
        scroll.gameObject.SetActive(false);
        f["zoomInOptionsWindow"] = zoomOptions;
        f["zoomHorizontalScrollBar"] = scroll;
        f["zoomScrollBarGO"] = scroll.gameObject;
        f["zoomSlider"] = zoom;

        // For "Range" the method name is OnRangeButtonClicked; all five names must exist on T.
        foreach (string button in new[] { "Range", "GridLines", "ZoomIn", "DataPoint", "Save" })
            NewButton(button, w, Call(graph, "On" + button + "ButtonClicked"));
        // Fields with no key keep their value, and SetValue throws ArgumentException if a value's
        // type does not fit its field.
        foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
            if (f.TryGetValue(field.Name, out object value))
                field.SetValue(graph, value);
        return graph;
    }

    /// <summary>
    /// The badges (geo, solar, radio: an Image with a Value Text each) and three bar graphs of 24
    /// bars 12 px apart, 71 px high, each with its grid and four date labels.
    /// </summary>
    static AlertLevels BuildAlertLevels(Transform weather, DataProcessor data)
    {
        AlertLevels alerts = UiNode("AlertLevels", weather).AddComponent<AlertLevels>();
        Place(alerts.gameObject, -700f, 250f, 340f, 420f);
        alerts.DP = data;
        Transform badges = UiNode("Badges", alerts.transform).transform;
        // One badges object serves as both the panels parent and the textboxes parent.
        alerts.panelsParent = alerts.textboxesParent = badges.gameObject;
        GameObject area = UiNode("GraphArea", alerts.transform);
        Place(area, 0f, -40f, 320f, 300f);
        alerts.graphArea = area;
        OnPointer(area, EventTriggerType.PointerEnter, alerts.SetGraphCursor);
        OnPointer(area, EventTriggerType.PointerExit, alerts.SetPIGICursor);
        // Its own texture, separate from the one the graph windows share.
        alerts.dataPointCursorTexture = new Texture2D(16, 16);
        string[] kinds = { "Geo", "Solar", "Radio" };
        GameObject[][] bars = new GameObject[3][];
        GameObject[] grids = new GameObject[3];
        for (int k = 0; k < 3; k++)
        {
            NewText("Value", Ui<Image>(kinds[k], badges).transform);
            Transform row = UiNode(kinds[k], area.transform).transform;
            GameObject lines = UiNode("LinesArea", row);
            // The rows are 95 apart: the lines areas sit at y 90, -5 and -100.
            Place(lines, 0f, 90f - 95f * k, 288f, 71f);
            // Only the geo row's lines area is stored.
            if (k == 0) alerts.linesArea = lines;
            grids[k] = NewLine("Grid", lines.transform);
            // Bar i sits at x 6 + 12i, the middle of its 12 px slot: 6 for i = 0 and 282 for i =
            // 23, so 24 bars fill 288. Both ends start at y 0, making a zero-length bar.
            bars[k] = Enumerable.Range(0, AlertLevels.numLines).Select(i =>
                NewLine("Bar" + i, lines.transform, new Vector2(6f + 12f * i, 0f), new Vector2(6f + 12f * i, 0f))).ToArray();
            Transform dateLabels = UiNode("Dates", row).transform;
            for (int d = 0; d < 4; d++)
                NewText("D" + d, dateLabels);
            // xCoordsParent must already hold at least three slots; k indexes geo, solar and
            // radio.
            alerts.xCoordsParent[k] = dateLabels.gameObject;
        }
        alerts.geoLinesParent = bars[0];
        alerts.solarLinesParent = bars[1];
        alerts.radioLinesParent = bars[2];
        alerts.geoGridLineObject = grids[0];
        alerts.solarGridLineObject = grids[1];
        alerts.radioGridLineObject = grids[2];
        NewButton("Save", alerts.transform, alerts.OnSaveButtonClicked);
        return alerts;
    }
}
