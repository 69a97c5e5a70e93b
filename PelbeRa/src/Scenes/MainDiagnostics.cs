using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Vectrosity;

/// <summary>
/// Main scene, diagnostics part: the Diagnostics button opens the selected satellite's
/// exploded parts view on the second camera, with the parts list, the part's telemetry and its graph.
/// </summary>
public static partial class SceneSetup
{
    static SatDiagnostics diagnostics;

    static partial void BuildMainDiagnostics()
    {
        // The exploded view: parented to the satellite while open; child 0 is pinned and turned to
        // the planet. Active only while open (the Diagnostics and Close buttons set it), since
        // unparented its Update would report the missing satellite every frame.
        GameObject exploded = new GameObject("ExplodedView");
        Node("PlanetPointer", exploded.transform);
        exploded.SetActive(false);
        ExplodedView ev = exploded.AddComponent<ExplodedView>();

        Camera camera = NewCamera("DiagnosticsCamera", null, "Untagged");
        // Ten units in front of the parts model, which opens where the exploded view stands.
        camera.transform.position = new Vector3(0f, 0f, -10f);
        camera.cullingMask = 1 << 15;
        camera.gameObject.SetActive(false);
        secCamera sc = camera.gameObject.AddComponent<secCamera>();
        axisControl.explodedViewCamera = camera.gameObject;

        Image background = Ui<Image>("DiagnosticsBackground", mainCanvas);
        background.gameObject.SetActive(false);
        Transform view = UiNode("DiagnosticsView", mainCanvas).transform;
        view.gameObject.SetActive(false);
        TelemData telem = view.gameObject.AddComponent<TelemData>();

        Slider slider = Ui<Slider>("Explosion", view);
        Transform list = UiNode("PartsList", view).transform;
        ev.partsListContent = UiNode("Content", list).GetComponent<RectTransform>();
        ev.partsListScroll = Ui<Scrollbar>("Scroll", list);
        ev.pLiAlCount = NewText("AlertCount", list);
        Button part = Ui<Button>("PartButton", mainPrefabs);
        part.gameObject.AddComponent<Image>();
        NewText("Name", part.transform);
        Ui<Image>("Alert", part.transform).gameObject.SetActive(false);
        ev.satPartButPrefab = part.gameObject;
        ev.explosionSlider = slider;
        ev.telemData = telem;
        ev.theSecCamera = sc;
        ev.startupExplosionPercentage = 0.35f;
        ev.startupExplosionSpeed = 1f;

        // The part's box: child 0 its name, then up to three metrics, or more in a scroll view.
        RectTransform info = UiNode("PartInfo", view).GetComponent<RectTransform>();
        NewText("Header", info);
        telem.telemPanel = UiNode("Telemetry", info);
        telem.telemScrView = UiNode("TelemetryScroll", info);
        telem.telemScrCont = UiNode("Content", telem.telemScrView.transform);
        telem.telemPanel.GetComponent<RectTransform>().sizeDelta = telem.telemScrCont.GetComponent<RectTransform>().sizeDelta = new Vector2(450, 150);
        info.gameObject.SetActive(false);
        Button entry = Ui<Button>("TelemEntry", mainPrefabs);
        foreach (string n in new[] { "Name", "Value", "Unit" }) NewText(n, entry.transform);
        Ui<Image>("Alert", entry.transform).gameObject.SetActive(false);
        telem.telemEntry = entry.gameObject;

        GameObject line = UiNode("PartLine", view);
        line.AddComponent<VectorObject2D>();
        PartLine partLine = line.AddComponent<PartLine>();
        partLine.secCamera = camera;
        partLine.infoBox = info;
        line.SetActive(false);

        sc.okGreen = Color.green;
        sc.warningYellow = Color.yellow;
        sc.alertRed = sc.selectionHighlightColor = Color.red;
        sc.selectedPartMaterial = Blank();
        sc.selectionHighlightMaterial = Blank();
        sc.alertHighlightMaterial = Blank();
        sc.selectionHighlightShader = sc.alertHighlightShader = Shader.Find("PelbeRa/Highlight");
        sc.partInfo = info.gameObject;
        sc.partLineDraw = line;
        sc.telemData = telem;

        GraphDrawing graph = BuildGraph(view, telem);

        // On the canvas, which holds the HUD and stays active while the zoom coroutine runs.
        SatDiagnostics sd = diagnostics = mainCanvas.gameObject.AddComponent<SatDiagnostics>();
        sd.explodedView = ev;
        sd.secondCamera = camera;
        sd.partInfo = info.gameObject;
        sd.partLineObj = line;
        sd.explViewCanvas = view.gameObject;
        sd.backgroundCanvas = background.gameObject;
        sd.graphWindow = graph.gameObject;
        sd.explViewSlider = slider;
        sd.partsListSl = ev.partsListScroll;
        sd.orbitalInfoButton = hud.Info;
        Toggle favouriteList = NewToggle("ShowFavourites", mainCanvas, true);
        favouriteList.onValueChanged.AddListener(favourites.Container.gameObject.SetActive);
        sd.favouritesButton = favouriteList;
        sd.disableInExplodedView = new List<GameObject>();
        foreach (string n in new[] { "Diagnostics", "Trash", "AddSatellite", "AddStation", "Favourite", "Scenes", "Helpers", "Passes" })
            if (mainCanvas.Find(n) != null) sd.disableInExplodedView.Add(mainCanvas.Find(n).gameObject);
        diagnosticsButton.onClick.AddListener(() => exploded.SetActive(true));
        diagnosticsButton.onClick.AddListener(sd.Diagnostics);
        NewButton("Close", view, sd.Diagnostics, () => exploded.SetActive(false));

        // PageUp/PageDown (with Home: all at once) spread the parts of a model.
        foreach (GameObject model in modelPanel.existingSat)
            model.AddComponent<SatelliteExploder>().satellite = model.transform;
    }

    // The telemetry graph: child 0 the drawing area, 1 and 2 the up and down arrows, then its
    // labels, limit lines, cursor, grids and the zoom and live-update buttons.
    static GraphDrawing BuildGraph(Transform view, TelemData telem)
    {
        GameObject window = UiNode("Graph", view);
        Animator animator = window.AddComponent<Animator>();
        GraphDrawing graph = window.AddComponent<GraphDrawing>();
        RectTransform area = UiNode("Area", window.transform).GetComponent<RectTransform>();
        area.pivot = Vector2.zero;
        area.sizeDelta = new Vector2(600, 200);
        graph.drawingArea = area;
        GameObject up = UiNode("UpArrow", window.transform), down = UiNode("DownArrow", window.transform);
        up.AddComponent<Button>().onClick.AddListener(() => { animator.Play("GraphUp"); up.SetActive(false); down.SetActive(true); });
        down.AddComponent<Button>().onClick.AddListener(() => { animator.Play("GraphDown"); down.SetActive(false); up.SetActive(true); });
        down.SetActive(false);
        telem.graphPanel = window;
        telem.upArrow = up;
        telem.downArrow = down;
        telem.telemGraph = graph;

        Wire(graph, (n, p) => NewText(n, p), "header", "maxVal", "minVal", "curValsDispY", "curValsDispT", "timeUnit", "yUnit", "yCursor",
            "val0", "val2", "val4", "val6", "val8", "val10", "val12", "val14", "val16", "val18", "val20");
        Wire(graph, (n, p) => NewText("Value", UiNode(n, p).transform).transform.parent.gameObject, "lowBLine", "uppBLine");
        Wire(graph, (n, p) => UiNode(n, p), "mark", "pleaseSelect", "grid1", "grid2", "grid3");
        Wire(graph, (n, p) => Ui<VectorObject2D>(n, p), "GraphDrScr", "horMarkDrScr", "verMarkDrScr");
        // The plot is one polyline, coloured segment by segment.
        graph.GraphDrScr.vectorLine.lineType = LineType.Continuous;
        graph.curValField = Ui<Image>("curValField", window.transform);
        graph.header.text = "Select Telemetry";
        graph.curValBlue = Color.cyan;
        graph.graphGreen = Color.green;
        graph.graphRed = Color.red;
        NewButton("ZoomIn", window.transform, graph.zoomIn);
        NewButton("ZoomOut", window.transform, graph.zoomOut);
        NewButton("Live", window.transform, graph.StartUpdL);
        NewButton("Pause", window.transform, graph.StopUpdL);
        return graph;
    }
}
