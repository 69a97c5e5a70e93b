using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Main scene, transfer part: the transfer window, opened from the selected satellite's
/// info box, searches Earth to Mars departure windows, lists them as rows and hands the chosen one
/// to the satellite.
/// </summary>
public static partial class SceneSetup
{
    static Hohmann transfer;

    static partial void BuildMainTransfer()
    {
        transfer = Window<Hohmann>("Transfer");
        Transform window = transfer.transform;
        transfer.CurrentPlanet = planets.GetChild(3).gameObject;
        transfer.TargetPlanet = planets.GetChild(4).gameObject;
        NewText("Route", window, "Earth to Mars");
        NewButton("Search", window, transfer.CalcTransfer);
        NewText("Columns", window, "Departure | Arrival | Departure dV (km/s) | Arrival dV (km/s)");
        transfer.ContentHolder = UiNode("Windows", window);
        NewButton("Set", window, transfer.TransferSet);

        // A listed window: its four texts, and its button shows that transfer.
        Button row = NewButton("TransferRow", mainPrefabs);
        NewTransferButton option = row.gameObject.AddComponent<NewTransferButton>();
        Wire(option, (n, p) => NewText(n, p), "Departure", "Arrival", "StartDeltaV", "EndDeltaV");
        row.onClick.AddListener(option.Clicked);
        transfer.Button = row.gameObject;

        NewButton("Transfer", infoBox, () => window.gameObject.SetActive(true));
    }
}
