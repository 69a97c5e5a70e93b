using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Main scene, services: the satellite catalogue panel and the catalogue download key,
/// the space-weather scales, the connectivity checks and the patcher key.
/// </summary>
public static partial class SceneSetup
{
    static partial void BuildMainServices()
    {
        // One button per catalogue entry (a Button with its name Text as child 0).
        Button entry = Ui<Button>("CatalogEntry", mainPrefabs);
        NewText("Text", entry.transform);

        AddSatCatalog catalog = UiNode("Catalog", mainCanvas).AddComponent<AddSatCatalog>();
        Transform panel = catalog.transform;
        catalog.SatButton = entry.gameObject;
        InputField search = NewField("Search", panel);
        search.onValueChanged.AddListener(catalog.SearchCat);
        Transform list = UiNode("List", panel).transform;
        catalog.SatCatContainer = UiNode("Content", list).transform;
        catalog.SatScroll = Ui<Scrollbar>("Scrollbar", list);
        catalog.SatScroll.value = 1f;
        catalog.Name = NewText("Name", panel);
        NewText("Labels", panel, "Age\nLine 1\nLine 2\n\nEpoch\n\nDrag (B*)\n\nInclination\n\nEccentricity\n\nRAAN\n\nArg. of perigee\n\nMean motion");
        catalog.Info = NewText("Info", panel);
        catalog.Message = NewText("Message", panel);
        catalog.AllMessage = NewText("AllMessage", panel);
        catalog.AddSatButton = NewButton("AddButton", panel);
        catalog.UpdateTleButton = NewButton("UpdateTleButton", panel);
        catalog.UpdateAllButton = NewButton("UpdateAllButton", panel);
        catalog.Manager = satelliteManager;
        catalog.buttonPanel = modelPanel;
        // A third form of the add-satellite menu, beside the TLE and elements forms.
        NewButton("Close", panel, () => panel.gameObject.SetActive(false));
        NewButton("FromCatalog", addSatMenu, () => panel.gameObject.SetActive(true));
        hud.AddEntityCanvas = hud.AddEntityCanvas.Append(panel.gameObject).ToArray();
        panel.gameObject.SetActive(false);

        // Key B downloads the payload, rocket body and debris catalogues.
        new GameObject("CatalogDownload").AddComponent<ApiSat>();

        // The R, S and G scales, coloured by hazard index 0 (none) to 6 (extreme).
        ApiWeatherScales scales = UiNode("WeatherScales", mainCanvas).AddComponent<ApiWeatherScales>();
        Transform scalesPanel = scales.transform;
        scales.RCurrent = NewText("R", scalesPanel, "R");
        scales.RMax = NewText("RMax", scalesPanel, "R");
        scales.SCurrent = NewText("S", scalesPanel, "S");
        scales.SMax = NewText("SMax", scalesPanel, "S");
        scales.GCurrent = NewText("G", scalesPanel, "G");
        scales.GMax = NewText("GMax", scalesPanel, "G");
        scales.HazardScaleColors = new[] { Color.grey, Color.green, Color.yellow, new Color(1f, 0.65f, 0f), Color.red, new Color(0.6f, 0f, 0f), Color.magenta };

        // The status icon polling the service, the keypad-minus check, the local login test.
        SaberConnectionTest status = NewText("ServerStatus", mainCanvas).gameObject.AddComponent<SaberConnectionTest>();
        status.Connection = "https://connectivity-check.example/";
        status.saberGood = "Server online";
        status.saberBad = "Server offline";
        status.saberGoodSprite = BlankSprite("Good");
        status.saberBadSprite = BlankSprite("Bad");
        Image icon = Ui<Image>("Icon", status.transform);
        Ui<Image>("Warning", icon.transform).gameObject.SetActive(false);
        new GameObject("InternetDetector").AddComponent<InternetDetector>();
        TestConnection loginTest = UiNode("LoginTest", mainCanvas).AddComponent<TestConnection>();
        NewButton("TestButton", loginTest.transform, loginTest.Engage);

        // Key R starts the patcher beside the program's folder and ends the program.
        new GameObject("Patcher").AddComponent<LaunchPatcher>();
    }

}
