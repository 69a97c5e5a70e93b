/*
 * Builds the core of the main scene at setup time and keeps the key objects in static fields so
 * that other parts of SceneSetup can reach them; BuildMainAsteroids, for example, uses
 * cameraControl, planets and the AddSatElements form. BuildMainCore adds the camera controller and
 * then runs six builders in a fixed order. Later builders read fields that earlier ones filled:
 * BuildHud passes satFov on to the camera, BuildSatellites hangs the model panel under addSatMenu,
 * and BuildEditWindows puts the Edit button in infoBox. Small helpers give each builder the same
 * shape for windows, tooltips, mesh parts, pass rows and reflective field wiring.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using PelbeRa.Decals;
using Vectrosity;

/// <summary>
/// Main scene, core part: clock, planets with their orbit lines and labels,
/// satellites from TLEs or elements, the camera with its HUD, the pass lists a satellite registers
/// in, and the edit windows. The fields below are the objects later parts wire themselves to.
/// </summary>
public static partial class SceneSetup
{
    static CameraControl cameraControl;
    static HudManager hud;
    static JulianDate julianDate;
    static Transform planets;
    static SatelliteManager satelliteManager;
    static GameObject satelliteTemplate;
    static SatelliteButtonPanel modelPanel;
    static LineManager lineManager;
    static LabelManager labelManager;
    static GroundTrace groundTrace;
    static FOV satFov;
    static OverPassController overPass;
    static OverPassInfo passInfo;
    static EditButton editButton;
    static Toggle addStationToggle;
    static Transform infoBox, miniMapShade, addSatMenu, editStationWindow;
    static Button trashButton, diagnosticsButton;

    /// <summary>
    /// The order matches the planetElements rows. Each planet becomes a child of planets after the
    /// Sun at index 0, so Earth is child 3 and Mars is child 4, which is how BuildSolarSystem and
    /// the path demo find them.
    /// </summary>
    static readonly string[] planetNames = { "Mercury", "Venus", "Earth", "Mars", "Jupiter", "Saturn", "Uranus", "Neptune", "Pluto" };

    // JPL's J2000 mean elements and rates per century (1800-2050): a (AU), e, I, L, long. perihelion,
    // long. node (deg); then radius (km), axial tilt (deg), days between orbit-line samples.
    static readonly double[][] planetElements =
    {
        new[] { 0.38709927, 0.20563593, 7.00497902, 252.25032350, 77.45779628, 48.33076593, 0.00000037, 0.00001906, -0.00594749, 149472.67411175, 0.16047689, -0.12534081, 2440, 0.03, 0.5 },
        new[] { 0.72333566, 0.00677672, 3.39467605, 181.97909950, 131.60246718, 76.67984255, 0.00000390, -0.00004107, -0.00078890, 58517.81538729, 0.00268329, -0.27769418, 6052, 177.4, 1 },
        new[] { 1.00000261, 0.01671123, -0.00001531, 100.46457166, 102.93768193, 0.0, 0.00000562, -0.00004392, -0.01294668, 35999.37244981, 0.32327364, 0.0, 6378, 23.44, 2 },
        new[] { 1.52371034, 0.09339410, 1.84969142, -4.55343205, -23.94362959, 49.55953891, 0.00001847, 0.00007882, -0.00813131, 19140.30268499, 0.44441088, -0.29257343, 3396, 25.19, 4 },
        new[] { 5.20288700, 0.04838624, 1.30439695, 34.39644051, 14.72847983, 100.47390909, -0.00011607, -0.00013253, -0.00183714, 3034.74612775, 0.21252668, 0.20469106, 71492, 3.13, 20 },
        new[] { 9.53667594, 0.05386179, 2.48599187, 49.95424423, 92.59887831, 113.66242448, -0.00125060, -0.00050991, 0.00193609, 1222.49362201, -0.41897216, -0.28867794, 60268, 26.73, 50 },
        new[] { 19.18916464, 0.04725744, 0.77263783, 313.23810451, 170.95427630, 74.01692503, -0.00196176, -0.00004397, -0.00242939, 428.48202785, 0.40805281, 0.04240589, 25559, 97.77, 150 },
        new[] { 30.06992276, 0.00859048, 1.77004347, -55.12002969, 44.96476227, 131.78422574, 0.00026291, 0.00005105, 0.00035372, 218.45945325, -0.32241464, -0.00508664, 24764, 28.32, 300 },
        new[] { 39.48211675, 0.24882730, 17.14001206, 238.92903833, 224.06891629, 110.30393684, -0.00031596, 0.00005170, 0.00004818, 145.20780515, -0.04062942, -0.01183482, 1188, 122.53, 450 },
    };

    /// <summary>
    /// The order matters. cameraControl must exist before BuildSolarSystem sets its target.
    /// BuildSolarSystem creates satFov before BuildHud hands it to the camera. BuildHud creates
    /// hud, addSatMenu and infoBox, which BuildSatellites and BuildEditWindows then use as parents
    /// and managers.
    /// </summary>
    static partial void BuildMainCore()
    {
        cameraControl = mainCamera.gameObject.AddComponent<CameraControl>();
        BuildClock();
        BuildSolarSystem();
        BuildPasses();
        BuildHud();
        BuildSatellites();
        BuildEditWindows();
    }

    /// <summary>
    /// Each call makes a new Material, so every part gets its own instance. The clouds rely on
    /// this, because their material is also handed to CloudAnimation.
    /// </summary>
    static Material Blank() => new Material(Shader.Find("Standard"));

    // Makes one UI object per name under the component and sets the component's field of that name.
    static void Wire<T>(Component c, Func<string, Transform, T> make, params string[] names)
    {
        // Each name is both the new child's name and the public field it is stored in, and the
        // child goes under the component's transform. For example, "FromTimeText" makes a Text
        // named FromTimeText and assigns it to passInfo.FromTimeText. If no public field has that
        // name, GetField returns null and SetValue throws; a field whose type cannot hold T also
        // throws.
        foreach (string name in names) c.GetType().GetField(name).SetValue(c, make(name, c.transform));
    }

    // A window of the HUD with its Close button, hidden until opened.
    static T Window<T>(string name) where T : Component
    {
        GameObject window = UiNode(name, mainCanvas);
        NewButton("Close", window.transform, () => window.SetActive(false));
        // The window is made inactive before T is added, so T's Awake and OnEnable wait until the
        // window is first opened.
        window.SetActive(false);
        // Two references are wired before the component exists: the Close button's lambda, which
        // captures the window object, and the new T returned here.
        return window.AddComponent<T>();
    }

    static T Tip<T>(T c, string text, float x, float y) where T : Component
    {
        // Returns the same component so it can be used inline, as in BuildClock. The component
        // must have a RectTransform, or GetComponent returns null and setting the position throws.
        c.gameObject.AddComponent<Tooltip>().toolTipText = text;
        c.GetComponent<RectTransform>().anchoredPosition = new Vector2(x, y);
        return c;
    }

    static void BuildClock()
    {
        Text clockText = Tip(NewText("Clock", mainCanvas), "Simulated date and time (UTC)", 960, 1050);
        Transform clock = clockText.transform;
        julianDate = clock.gameObject.AddComponent<JulianDate>();
        julianDate.LiveStatus = NewText("Status", clock, "LIVE");
        julianDate.timeMultiplier = NewText("Multiplier", clock);
        julianDate.graphTime = NewText("GraphTime", clock);
        julianDate.bar = Ui<Scrollbar>("SpeedBar", clock);
        // Starts the speed bar at the midpoint of its 0–1 range.
        julianDate.bar.value = 0.5f;
        // The button callbacks capture this local, so every one of them targets the same
        // JulianDate instance.
        JulianDate jd = julianDate;
        NewButton("Live", clock, jd.LivePressed);
        NewButton("Pause", clock, jd.PausePressed);
        // Makes six buttons: AddDay, AddMonth and AddYear with a step of 1, and BackDay, BackMonth
        // and BackYear with -1. Each iteration has its own step variable, so the Back lambdas
        // really pass -1.
        foreach (int step in new[] { 1, -1 })
        {
            string way = step > 0 ? "Add" : "Back";
            NewButton(way + "Day", clock, () => jd.AddDay(step));
            NewButton(way + "Month", clock, () => jd.AddMonth(step));
            NewButton(way + "Year", clock, () => jd.AddYear(step));
        }
    }

    static void BuildSolarSystem()
    {
        labelManager = Ui<Canvas>("Labels", mainCanvas).gameObject.AddComponent<LabelManager>();
        GameObject label = UiNode("Label", mainPrefabs);
        label.AddComponent<Text>();
        label.AddComponent<Button>();
        label.AddComponent<TextLabel>();
        // The label prefab gets its Text, Button and TextLabel before it is handed to the
        // LabelManager, which receives it as the object to copy for labels.
        labelManager.TextLabel = label;

        lineManager = new GameObject("Orbits").AddComponent<LineManager>();
        GameObject line = Node("OrbitLine", mainPrefabs);
        line.AddComponent<MeshFilter>();
        line.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Particles/VertexColor"));
        lineManager.DrawLine = line;

        // The Sun is added first so that it takes child index 0 and the planets follow at 1 to 9.
        planets = new GameObject("Planets").transform;
        GameObject sun = Node("Sun", planets);
        sun.transform.localScale = Vector3.one * 10f;
        sun.AddComponent<MeshFilter>().sharedMesh = new Mesh();
        sun.AddComponent<MeshRenderer>().sharedMaterial = Blank();
        sun.AddComponent<CreateTextLabel>();
        for (int n = 0; n < planetNames.Length; n++)
        {
            // Row layout: 0–5 are the elements, 6–11 their rates in the same order, 12 the radius
            // in km, 13 the tilt and 14 the orbit-line step in days. The radius sets the scale;
            // for example, Earth's 6378 gives 0.6378 and Jupiter's 71492 gives 7.1492, against the
            // Sun's fixed 10.
            double[] el = planetElements[n];
            GameObject body = Node(planetNames[n], planets);
            // Planets use layer 8 and the satellite template uses layer 9, which keeps the two
            // kinds of object on separate layers.
            body.layer = 8;
            body.transform.localScale = Vector3.one * (float)(el[12] / 10000);
            body.AddComponent<MeshFilter>().sharedMesh = new Mesh();
            body.AddComponent<MeshRenderer>().sharedMaterial = Blank();
            body.AddComponent<SphereCollider>();
            body.AddComponent<Tooltip>().toolTipText = planetNames[n];
            PlanetPropagation p = body.AddComponent<PlanetPropagation>();
            // The planet number is one-based: Mercury is 1 and Pluto is 9.
            p.PlanetNumber = n + 1;
            p.Tex = new Texture2D(2, 1);
            p.a = el[0]; p.e = el[1]; p.I = el[2]; p.L = el[3]; p.long_peri = el[4]; p.long_node = el[5];
            p.a_dot = el[6]; p.e_dot = el[7]; p.I_dot = el[8]; p.L_dot = el[9]; p.long_peri_dot = el[10]; p.long_node_dot = el[11];
            p.Tilt = (float)el[13];
            p.OrbitSteps = (float)el[14];
        }
        // Child 3 is Earth, because the Sun sits at index 0. The 1.01 scale makes the cloud shell
        // a little larger than the planet it is parented to.
        GameObject clouds = Node("Clouds", planets.GetChild(3));
        clouds.transform.localScale = Vector3.one * 1.01f;
        Material cloudMaterial = Blank();
        clouds.AddComponent<MeshRenderer>().sharedMaterial = cloudMaterial;
        clouds.AddComponent<CloudAnimation>().Clouds = cloudMaterial;
        clouds.AddComponent<FakePlanetRotation>();
        cameraControl.target = planets.GetChild(3);

        new GameObject("CameraLight").AddComponent<FollowTarget>().pos = mainCamera.gameObject;
        // A null parent places the field-of-view decal at the scene root, outside the planet
        // hierarchy.
        satFov = Node("FovDecal", null).AddComponent<ProjectionRenderer>().gameObject.AddComponent<FOV>();
    }

    static void BuildPasses()
    {
        Transform passes = UiNode("Passes", mainCanvas).transform;
        overPass = passes.gameObject.AddComponent<OverPassController>();
        RawImage timeImage = Ui<RawImage>("TimeLine", passes);
        // The timeline and the pass bar prefab below share the same 1440 width, so the bars span
        // the same length as the timeline.
        timeImage.rectTransform.sizeDelta = new Vector2(1440, 20);
        timeImage.gameObject.AddComponent<TimeLine>().TickTime = NewText("Tick", mainPrefabs, "00:00");
        overPass.GSHolder = UiNode("StationRows", passes);
        overPass.SatHolder = UiNode("SatelliteRows", passes);
        overPass.OverPassHolder = UiNode("Bars", passes);
        overPass.SatButton = PassRow("SatelliteRow", true);
        Button station = Ui<Button>("StationRow", mainPrefabs);
        NewText("Name", station.transform);
        overPass.GsButton = station.gameObject;
        Image bar = Ui<Image>("Bar", mainPrefabs);
        bar.rectTransform.sizeDelta = new Vector2(1440, 27);
        overPass.OverPassBar = bar.gameObject;
        Image point = Ui<Image>("Pass", mainPrefabs);
        point.gameObject.AddComponent<OverPassPoint>();
        overPass.OverPassPoint = point.gameObject;

        Transform table = UiNode("PassTable", mainCanvas).transform;
        // A chained assignment stores one OverPassInfo both in the static field and in the
        // controller's PassInfo.
        passInfo = overPass.PassInfo = table.gameObject.AddComponent<OverPassInfo>();
        passInfo.SatList = UiNode("SatelliteList", table);
        passInfo.GsList = UiNode("StationList", table);
        passInfo.Button = PassRow("CheckRow", true);
        passInfo.CalculateButton = NewButton("Calculate", table);
        passInfo.CSV = NewButton("Export", table);
        // Wire fills the seven text fields by name, each as a Text child of the table.
        Wire(passInfo, (n, p) => NewText(n, p), "FromTimeText", "ToTimeText", "SatText", "AOStext", "LOStext", "GSText", "DurationText");
        passInfo.scroll = Ui<Scrollbar>("Scroll", table);
        passInfo.julianDateMode = NewToggle("JulianDates", table, false);
        passInfo.fileNameBox = NewField("FileName", table);
    }

    // A row of a pass list: a Toggle whose child 2 is the name; a satellite row's child 0 focuses
    // the camera on it.
    static GameObject PassRow(string name, bool isOn)
    {
        // The prefab row goes under mainPrefabs and starts with the given toggle state.
        Toggle row = NewToggle(name, mainPrefabs, isOn);
        // The row name picks the first added child: "SatelliteRow" gets a Focus button, and any
        // other name, here "CheckRow", gets a Check image.
        if (name == "SatelliteRow") NewButton("Focus", row.transform); else Ui<Image>("Check", row.transform);
        Ui<Image>("Legend", row.transform);
        NewText("Name", row.transform);
        return row.gameObject;
    }

    static void BuildHud()
    {
        hud = mainCanvas.gameObject.AddComponent<HudManager>();
        // Info, AddSatellite and AddStation share this group, so at most one of them is on at a
        // time. allowSwitchOff also lets all three be off together.
        ToggleGroup group = mainCanvas.gameObject.AddComponent<ToggleGroup>();
        group.allowSwitchOff = true;

        infoBox = UiNode("InfoBox", mainCanvas).transform;
        NewText("Name", infoBox);
        NewText("Elements", infoBox);
        NewText("Values", infoBox);
        infoBox.gameObject.SetActive(false);
        hud.InfoBox = infoBox;
        hud.Info = NewToggle("Info", mainCanvas, false);
        hud.Info.group = group;
        // Turning Info on or off shows or hides the info box directly, and the box starts hidden
        // to match the toggle's off state.
        hud.Info.onValueChanged.AddListener(infoBox.gameObject.SetActive);

        hud.tooltipBox = Ui<Image>("TooltipBox", mainCanvas);
        hud.tooltipTextField = NewText("TooltipText", mainCanvas);
        hud.tooltipTextField.font = new Font("Arial");
        hud.tooltipBox.gameObject.SetActive(false);
        hud.tooltipTextField.gameObject.SetActive(false);

        // The quit panel starts hidden. HudManager gets it as Quit, and its Cancel button simply
        // hides it again.
        Transform quit = UiNode("QuitPanel", mainCanvas).transform;
        QuitFunction quitFunction = quit.gameObject.AddComponent<QuitFunction>();
        NewText("Message", quit, "Quit the program?");
        NewButton("QuitButton", quit, quitFunction.CloseApp);
        NewButton("Cancel", quit, () => quit.gameObject.SetActive(false));
        quit.gameObject.SetActive(false);
        hud.Quit = quit.gameObject;

        // The AddSatellite toggle opens addSatMenu. AddStation sits 40 units lower at (40, 560)
        // and has no listener here.
        Toggle addSat = Tip(NewToggle("AddSatellite", mainCanvas, false), "Add a satellite to the selected planet", 40, 600);
        addSat.group = group;
        addSatMenu = UiNode("AddSatelliteMenu", mainCanvas).transform;
        addSat.onValueChanged.AddListener(addSatMenu.gameObject.SetActive);
        addSatMenu.gameObject.SetActive(false);
        addStationToggle = Tip(NewToggle("AddStation", mainCanvas, false), "Add a ground station to the selected planet", 40, 560);
        addStationToggle.group = group;

        // Trash and Diagnostics start hidden and are handed to the camera controller as TrashCan
        // and satDiagnosticsB.
        trashButton = NewButton("Trash", mainCanvas);
        trashButton.gameObject.SetActive(false);
        diagnosticsButton = NewButton("Diagnostics", mainCanvas);
        diagnosticsButton.gameObject.SetActive(false);

        Transform miniMap = UiNode("MiniMap", mainCanvas).transform;
        RawImage map = Ui<RawImage>("Map", miniMap);
        map.rectTransform.sizeDelta = new Vector2(360, 180);
        // The shade is a child of the map image, so it moves with the map.
        miniMapShade = Ui<RawImage>("Shade", map.transform).transform;
        // Outside the minimap, which the camera hides at its start, so that its Start runs.
        GameObject trace = UiNode("GroundTrace", mainCanvas);
        trace.AddComponent<VectorObject2D>();
        groundTrace = trace.AddComponent<GroundTrace>();
        groundTrace.SatPosimage = Ui<Image>("SatellitePosition", map.transform);

        // Hands the camera controller the HUD objects it works with: the target canvas, minimap
        // shade, both add toggles, the hidden buttons, the HudManager and the FOV decal.
        cameraControl.TargetCanvas = UiNode("TargetCanvas", mainCanvas);
        cameraControl.MiniMapShade = miniMapShade.gameObject;
        cameraControl.SatButton = addSat;
        cameraControl.GSButton = addStationToggle;
        cameraControl.satDiagnosticsB = diagnosticsButton.gameObject;
        cameraControl.TrashCan = trashButton;
        cameraControl.hudm = hud;
        cameraControl.SatFov = satFov;
    }

    static GameObject Part(string name, Transform parent, float x, float y, float z)
    {
        // Every part gets its own empty Mesh and its own material from Blank, placed at the given
        // local position under its parent.
        GameObject part = Node(name, parent);
        part.transform.localPosition = new Vector3(x, y, z);
        part.AddComponent<MeshFilter>().sharedMesh = new Mesh();
        part.AddComponent<MeshRenderer>().sharedMaterial = Blank();
        return part;
    }

    static void BuildSatellites()
    {
        // The two model prefabs built here are listed in modelPanel.existingSat in this order: the
        // cube satellite, then the station.
        GameObject cubeSat = Node("CubeSat", mainPrefabs);
        Part("Body", cubeSat.transform, 0, 0, 0);
        Part("SolarPanelLeft", cubeSat.transform, -1, 0, 0);
        Part("SolarPanelRight", cubeSat.transform, 1, 0, 0);
        Part("Antenna", cubeSat.transform, 0, 1, 0);
        GameObject station = Node("StationSat", mainPrefabs);
        Part("Truss", station.transform, 0, 0, 0);
        Part("HabModule", station.transform, 0, 0, 1);
        Part("SolarArray", station.transform, 2, 0, 0).AddComponent<ISSPanelRotator>();
        Part("Radiator", station.transform, 0, -1, 0);

        satelliteTemplate = Node("Satellite", mainPrefabs);
        satelliteTemplate.layer = 9;
        // Each satellite copied from this template is 0.05 scale and on layer 9.
        satelliteTemplate.transform.localScale = Vector3.one * 0.05f;
        SatellitePropagator sp = satelliteTemplate.AddComponent<SatellitePropagator>();
        GameObject holder = Node("Model", satelliteTemplate.transform);
        Renderer placeholder = Part("Placeholder", holder.transform, 0, 0, 0).GetComponent<Renderer>();
        sp.Icon = Node("Icon", satelliteTemplate.transform).AddComponent<ParticleSystem>();
        sp.explodedViewObject = cubeSat;
        LODGroup lod = satelliteTemplate.AddComponent<LODGroup>();
        LOD[] lods = lod.GetLODs();
        // Only the first LOD level is given the placeholder's renderer. The edited array is then
        // handed back through SetLODs so that the group uses it.
        lods[0].renderers = new[] { placeholder };
        lod.SetLODs(lods);
        satelliteTemplate.AddComponent<BoxCollider>();

        satelliteManager = new GameObject("Satellites").AddComponent<SatelliteManager>();
        satelliteManager.template = satelliteTemplate;
        satelliteManager.planet = planets;

        Button modelButton = Ui<Button>("ModelButton", mainPrefabs);
        NewText("Name", modelButton.transform);
        modelPanel = UiNode("Models", addSatMenu).AddComponent<SatelliteButtonPanel>();
        modelPanel.blankButtonPrefab = modelButton;
        // Models are offered in this order: the cube satellite, then the station.
        modelPanel.existingSat = new[] { cubeSat, station };

        AddSatTLE addTle = Window<AddSatTLE>("AddSatTLE");
        // The TLE form gets Name, FovInput, TLE1 and TLE2 as input fields, plus an Add button and
        // an error Text.
        Wire(addTle, NewField, "Name", "FovInput", "TLE1", "TLE2");
        addTle.AddSat = NewButton("Add", addTle.transform);
        addTle.Error = NewText("Error", addTle.transform);
        addTle.Manager = satelliteManager;
        addTle.buttonPanel = modelPanel;

        // A chained assignment makes this form the panel's satelliteCreator. Because the window
        // starts inactive, code that searches the canvas for it, such as BuildMainAsteroids, has
        // to include inactive objects.
        AddSatElements addElements = modelPanel.satelliteCreator = Window<AddSatElements>("AddSatElements");
        Wire(addElements, NewField, "Name", "SemiMajor", "Ecc", "Inc", "RAAN", "ArgP", "MeanAnom", "FovInput");
        // The element form's Add button runs modelPanel.CreateSatellite.
        addElements.AddSat = NewButton("Add", addElements.transform, modelPanel.CreateSatellite);
        addElements.SatMan = satelliteManager;

        // Locals hold the two forms so the menu buttons' lambdas can open them. The same pair goes
        // to HudManager as AddEntityCanvas.
        GameObject tleForm = addTle.gameObject, elementForm = addElements.gameObject;
        NewButton("FromTLE", addSatMenu, () => tleForm.SetActive(true));
        NewButton("FromElements", addSatMenu, () => elementForm.SetActive(true));
        hud.AddEntityCanvas = new[] { tleForm, elementForm };
    }

    static void BuildEditWindows()
    {
        EditSatElements editSat = Window<EditSatElements>("EditSatellite");
        // The satellite edit form uses TrueAnom where the add form has MeanAnom; these names must
        // match the public fields of EditSatElements.
        Wire(editSat, NewField, "Name", "SemiMajor", "Ecc", "Inc", "RAAN", "ArgP", "TrueAnom", "FovInput");
        editSat.AddSat = NewButton("Save", editSat.transform);
        editSat.Manager = hud;

        EditGroundStation editGs = Window<EditGroundStation>("EditStation");
        editStationWindow = editGs.transform;
        // These lowercase names are the field names of EditGroundStation, since Wire looks each
        // one up exactly as written.
        Wire(editGs, NewField, "nameField", "latitudeField", "longitudeField", "FOVField");
        editGs.saveButton = NewButton("Save", editGs.transform);
        editGs.Manager = hud;

        // The Edit control is placed inside infoBox, so it is only visible while the info box is
        // shown.
        editButton = Ui<EditButton>("Edit", infoBox);
        editButton.satelliteEditWindow = editSat.gameObject;
        editButton.groundStationEditWindow = editGs.gameObject;
        // The click handler is attached to a Button added here, and OpenAppropriateWindow receives
        // both edit windows through the two fields set above.
        editButton.gameObject.AddComponent<Button>().onClick.AddListener(editButton.OpenAppropriateWindow);
    }
}
