/*
 * Builds the stations part of the main scene: the ground station template and its add form, the
 * favourites star and list, the minimap pointer texts, the scene file panel, the target helper
 * toggles and a Settings object. BuildMainStations runs the builders in a fixed order, and
 * BuildSceneFiles reads the manager that BuildGroundStations stores, so that order must hold. The
 * builders read fields such as addStationToggle, cameraControl, modelPanel and hud, which must
 * already be set when this part runs; BuildMain calls BuildMainCore first. The static fields stay
 * for later parts: the diagnostics part reads favourites and writes the axis control's camera.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Main scene, stations part: ground stations, trash and
/// favourites, the minimap's day/night shade, named scene files, the target helpers and the display
/// settings keys.
/// </summary>
public static partial class SceneSetup
{
    /// <summary>
    /// Set by BuildGroundStations and given to the scene file panel as its GS; it is null until
    /// then.
    /// </summary>
    static GroundStationManager groundStations;
    static Favourites favourites;
    static SaveSceneFile sceneFiles;
    /// <summary>
    /// Built by BuildTargetHelpers; the diagnostics part later stores its camera in
    /// explodedViewCamera, so that part must run after this one.
    /// </summary>
    static AxisControl axisControl;

    static partial void BuildMainStations()
    {
        BuildGroundStations();
        BuildFavourites();
        BuildDayNight();
        BuildSceneFiles();
        BuildTargetHelpers();
        new GameObject("DisplaySettings").AddComponent<Settings>();
    }

    static void BuildGroundStations()
    {
        // A template only: it sits under the prefab holder and goes to the manager as GSTemplate,
        // with the layer, 0.05 scale, propagator and collider set here.
        GameObject station = Part("Station", mainPrefabs, 0, 0, 0);
        station.layer = 10;
        station.transform.localScale = Vector3.one * 0.05f;
        station.AddComponent<GroundstationPropagator>();
        station.AddComponent<SphereCollider>();

        // Inputs in a window opened by the AddStation toggle; the manager stays active for loads.
        GameObject form = UiNode("AddStationMenu", mainCanvas);
        addStationToggle.onValueChanged.AddListener(form.SetActive);
        groundStations = new GameObject("GroundStations").AddComponent<GroundStationManager>();
        groundStations.GSTemplate = station;
        groundStations.planet = planets;
        groundStations.GSName = NewField("Name", form.transform);
        groundStations.Lattext = NewField("Latitude", form.transform);
        groundStations.Longtext = NewField("Longitude", form.transform);
        groundStations.FOVtext = NewField("FOV", form.transform);
        groundStations.AddGS = NewButton("Add", form.transform);
        // The form starts hidden; the AddStation toggle then passes its own value to
        // form.SetActive.
        form.SetActive(false);
    }

    static void BuildFavourites()
    {
        Image star = Tip(Ui<Image>("Favourite", mainCanvas), "Add or remove the target from the favourites", 40, 480);
        star.sprite = BlankSprite("Star");
        favourites = star.gameObject.AddComponent<Favourites>();
        favourites.minusImage = BlankSprite("Minus");
        favourites.Container = UiNode("FavouriteList", mainCanvas).transform;
        Button entry = Ui<Button>("FavButton", mainPrefabs);
        NewText("Name", entry.transform);
        NewButton("Remove", entry.transform);
        favourites.FavButton = entry.gameObject;
        // Clicking the star calls ToggleFavourite, and the same Favourites object is handed to
        // cameraControl.
        star.gameObject.AddComponent<Button>().onClick.AddListener(favourites.ToggleFavourite);
        cameraControl.favourites = favourites;
        trashButton.onClick.AddListener(cameraControl.TrashClicked);
        // Saved satellites come back with the model picked for them (its index in this list).
        satelliteManager.SatelliteModels = modelPanel.existingSat;
    }

    // DayNightMiniMap sits on the minimap picture: child 0 the shade that takes the shadow, then
    // the pointer's latitude and longitude texts and their panel.
    static void BuildDayNight()
    {
        // The shade's parent is the minimap picture, and DayNightMiniMap relies on that picture's
        // child order.
        Transform map = miniMapShade.parent;
        Transform panel = UiNode("PointerPanel", map).transform;
        Text lon = NewText("PointerLong", map), lat = NewText("PointerLat", map);
        // Creation leaves shade, panel, longitude, latitude; with only these four children the
        // three moves give shade, latitude, longitude, panel, as the comment above asks.
        lat.transform.SetSiblingIndex(1);
        lon.transform.SetSiblingIndex(2);
        panel.SetSiblingIndex(3);
        // Added only after the children are in order.
        map.gameObject.AddComponent<DayNightMiniMap>();
    }

    static void BuildSceneFiles()
    {
        Toggle open = Tip(NewToggle("Scenes", mainCanvas, false), "Save, load, clear or delete scenes", 40, 520);
        sceneFiles = open.gameObject.AddComponent<SaveSceneFile>();
        open.gameObject.AddComponent<SaveAndLoad>();
        Transform panel = UiNode("ScenePanel", mainCanvas).transform;
        SaveSceneFile s = sceneFiles;
        s.GS = groundStations;
        s.Sat = satelliteManager;
        s.SceneButton = open;
        s.input = NewField("SceneName", panel);
        s.Save = NewButton("Save", panel);
        s.Load = NewButton("Load", panel);
        s.Clear = NewButton("Clear", panel);
        s.Deleted = NewButton("Delete", panel);
        // Delete starts disabled.
        s.Deleted.interactable = false;
        s.Content = UiNode("Files", panel).transform;
        Button file = Ui<Button>("FileButton", mainPrefabs);
        NewText("Name", file.transform);
        s.NamedFile = file.gameObject;
        open.onValueChanged.AddListener(panel.gameObject.SetActive);
        // Turning the toggle on shows the panel first and then runs FileCheck; turning it off only
        // hides the panel.
        open.onValueChanged.AddListener(on => { if (on) s.FileCheck(); });
        // Hidden to match the toggle's starting value, false.
        panel.gameObject.SetActive(false);
        // Quitting from the main scene keeps the scene in Default.json for the next start.
        hud.Quit.transform.Find("QuitButton").GetComponent<Button>().onClick.AddListener(s.SaveQuit);
    }

    static void BuildTargetHelpers()
    {
        axisControl = new GameObject("Axis").AddComponent<AxisControl>();
        Transform axis = axisControl.transform;
        axisControl.lineX = Node("X", axis).AddComponent<LineRenderer>();
        axisControl.lineY = Node("Y", axis).AddComponent<LineRenderer>();
        axisControl.lineZ = Node("Z", axis).AddComponent<LineRenderer>();
        axisControl.TargettingCanvas = cameraControl.TargetCanvas.transform;
        // explodedViewCamera: the diagnostics part sets its camera there.

        GameObject plane = Part("EquatorialPlane", null, 0, 0, 0);
        plane.AddComponent<EquatorialPlane>();

        Transform helpers = UiNode("Helpers", mainCanvas).transform;
        // Axis, Footprint and Labels start on and Plane starts off; each toggle passes its bool to
        // SetActive or to the listed method.
        NewToggle("Axis", helpers, true).onValueChanged.AddListener(axisControl.Toggle);
        NewToggle("Plane", helpers, false).onValueChanged.AddListener(plane.SetActive);
        NewToggle("Footprint", helpers, true).onValueChanged.AddListener(satFov.gameObject.SetActive);
        NewToggle("Labels", helpers, true).onValueChanged.AddListener(LabelManager.ToggleVisibility);
    }
}
