using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Video;

public static partial class SceneSetup
{
    /// <summary>
    /// The asteroid search window and the star/asteroid toggles; then the remaining
    /// behaviours where a scene would hold them (launch demo window, video cross-fade, UI helpers).
    /// </summary>
    static partial void BuildMainAsteroids()
    {
        if (mainCanvas.GetComponent<GraphicRaycaster>() == null) mainCanvas.gameObject.AddComponent<GraphicRaycaster>();

        // Asteroid search window, opened by its menu toggle; the title bar drags it.
        Transform search = Window("AsteroidSearch", "AsteroidsMenu");
        SearchBManager searcher = search.gameObject.AddComponent<SearchBManager>();
        UiNode("TitleBar", search).AddComponent<Image>().gameObject.AddComponent<DragPanel>();
        searcher.typedSearch = NewField("SearchField", search);
        searcher.ShowSearchButton = NewButton("SearchButton", search);
        searcher.ShowAllButton = NewButton("ShowAllButton", search);
        // Field and buttons in one row, so Tab (InputNavigator) moves right along it.
        searcher.ShowSearchButton.transform.localPosition = new Vector3(150f, 0f, 0f);
        searcher.ShowAllButton.transform.localPosition = new Vector3(300f, 0f, 0f);
        search.gameObject.AddComponent<InputNavigator>();
        Transform list = UiNode("List", search).transform;
        searcher.ContentSearchPanel = UiNode("Content", list).transform;
        searcher.searchScroll = Ui<Scrollbar>("Scrollbar", list);
        Button item = Ui<Button>("AsteroidButton", mainPrefabs);
        NewText("Text", item.transform);
        searcher.ButtonOfAsteroid = item.transform;
        Ui<Image>("Loading", search).gameObject.AddComponent<LoadingCircle>();

        // Tab and Shift+Tab through the core's element form in reading order.
        AddSatElements form = mainCanvas.GetComponentInChildren<AddSatElements>(true);
        form.gameObject.AddComponent<UITabNavigator>().m_orderedSelectables = new List<Selectable>
            { form.Name, form.SemiMajor, form.Ecc, form.Inc, form.RAAN, form.ArgP, form.MeanAnom, form.FovInput, form.AddSat };

        StarsAndAsteroids sky = UiNode("StarsAndAsteroids", mainCanvas).AddComponent<StarsAndAsteroids>();
        sky.asteroidToggle = NewToggle("AsteroidsToggle", sky.transform, true);
        sky.starToggle = NewToggle("StarsToggle", sky.transform, true);
        NewToggle("AsteroidClicks", sky.transform, true).onValueChanged.AddListener(on => cameraControl.AsteroidToggle());

        // Launch demo window: countdown, ascent gauges and a go/no-go check (Data, AzureSky).
        Transform launch = Window("Launch", "LaunchMenu");
        launch.gameObject.AddComponent<Image>().gameObject.AddComponent<UIAlphaMask>();
        // The title bar drags the window (EventTrigger begin drag and drag).
        DragWindow drag = launch.gameObject.AddComponent<DragWindow>();
        GameObject titleBar = Ui<Image>("TitleBar", launch).gameObject;
        OnPointer(titleBar, EventTriggerType.BeginDrag, drag.BeginDrag);
        OnPointer(titleBar, EventTriggerType.Drag, drag.DragTheWindow);
        Data data = launch.gameObject.AddComponent<Data>();
        data.Tminus = NewText("Tminus", launch);
        data.TVelocity = NewText("Velocity", launch);
        data.TAltitude = NewText("Altitude", launch);
        data.SpeedNeedle = Ui<Image>("SpeedNeedle", launch);
        data.AltitudeNeedle = Ui<Image>("AltitudeNeedle", launch);
        Ui<Image>("Thinking", launch).gameObject.AddComponent<ThinkingCircle>();
        data.Craft = new GameObject("Craft");
        data.Engine = Node("Engine", data.Craft.transform);
        data.Engine.SetActive(false);
        data.sky = new GameObject("Sky").AddComponent<AzureSkyController>();
        ChecklistItem check = Ui<Image>("FuelCheck", launch).gameObject.AddComponent<ChecklistItem>();
        NewText("Text", check.transform);
        check.untestedSprite = BlankSprite("Untested");
        check.passedTestSprite = BlankSprite("Passed");
        check.failedTestSprite = BlankSprite("Failed");
        check.gameObject.AddComponent<Toggle>().onValueChanged.AddListener(check.Resolve);

        // Video / simulation cross-fade (Space, P, O): a camera-plane video and two overlays.
        CamSwap swap = new GameObject("CamSwap").AddComponent<CamSwap>();
        swap.gameObject.AddComponent<VideoPlayer>();
        swap.MovieCanvas = Ui<RawImage>("MovieCanvas", mainCanvas);
        swap.SimCanvas = Ui<RawImage>("SimCanvas", mainCanvas);
        swap.MovieCanvas.color = swap.SimCanvas.color = new Color(1f, 1f, 1f, 0f);

        // Icon labels: the manager and its prefab; nothing in the code calls Create.
        Ui<IconManager>("Icons", mainCanvas).IconLabel = UiNode("IconLabel", mainPrefabs).AddComponent<IconLabel>().gameObject;

        // Path demo: a craft held at Earth before 2017-11-16, on a hand-placed two-turn spiral out
        // to Mars until 2020-12-15, then at Mars (70 points; Start drops 15 of them).
        HardCodePath path = new GameObject("PathDemo").AddComponent<HardCodePath>();
        path.CP = planets.GetChild(3).gameObject;
        path.FP = planets.GetChild(4).gameObject;
        for (int k = 0; k < 70; k++)
        {
            float lon = (53.6f + k * 723f / 69f) * Mathf.Deg2Rad, r = 98.9f + k * 49.8f / 69f;
            path.points.Add(new Vector3(r * Mathf.Cos(lon), 0f, r * Mathf.Sin(lon)));
        }

        new GameObject("RangeFan").AddComponent<LineRenderer>().gameObject.AddComponent<RangeFan>();

        // A window under the canvas at the middle of the screen, shown and hidden by a menu toggle beside it.
        static Transform Window(string name, string menu)
        {
            GameObject window = UiNode(name, mainCanvas);
            window.transform.localPosition = new Vector3(960f, 540f, 0f);
            window.SetActive(false);
            NewToggle(menu, mainCanvas, false).onValueChanged.AddListener(window.SetActive);
            return window.transform;
        }
    }
}
