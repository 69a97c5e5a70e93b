using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Main scene, passes part: the pass strip over the station bars, the period spinners of the
/// pass table, and the folder dialog with its save notice for the CSV export. The core built the
/// controller, the table and their row prefabs; the table's file-name field moves into the dialog,
/// which reads the same field.
/// </summary>
public static partial class SceneSetup
{
    static partial void BuildMainPasses()
    {
        RectTransform strip = UiNode("Strip", overPass.transform).GetComponent<RectTransform>();
        strip.sizeDelta = new Vector2(1440, 10);
        overPass.TestGraph = Ui<RawImage>("Graph", strip).gameObject.AddComponent<OverPassGraph>();

        Transform table = passInfo.transform;
        OverPassDurationSet period = UiNode("Period", table).AddComponent<OverPassDurationSet>();
        period.info = passInfo;
        Wire(period, Spinner, "FromYear", "FromMonth", "FromDay", "FromHour", "FromMinute", "ToDay", "ToHour", "ToMinute");
        NewButton("Confirm", period.transform, period.Confirm);
        passInfo.julianDateMode.onValueChanged.AddListener(on => passInfo.JulianToggleClicked());

        CSVSaveNotification notice = NewText("SavedNotice", mainCanvas).gameObject.AddComponent<CSVSaveNotification>();
        notice.gameObject.SetActive(false);

        GameObject dialog = UiNode("SaveDialog", table), overwrite = UiNode("Overwrite", dialog.transform);
        SelectFolderDialogue folders = UiNode("Folders", dialog.transform).AddComponent<SelectFolderDialogue>();
        folders.currentFolderText = NewText("Folder", folders.transform);
        folders.content = UiNode("Content", folders.transform).transform;
        folders.blankButtonPrefab = ListButton("FolderButton");
        folders.fileButtonPrefab = ListButton("FileButton");
        folders.notificationMessage = notice;
        passInfo.fileNameBox.transform.SetParent(dialog.transform, false);
        folders.fileNameBox = passInfo.fileNameBox;
        folders.overwriteCheck = overwrite;
        NewText("Message", overwrite.transform);
        NewButton("Yes", overwrite.transform, folders.SelectFolder);
        NewButton("No", overwrite.transform, () => overwrite.SetActive(false));
        NewButton("Save", dialog.transform, folders.SelectFolder);
        NewButton("Cancel", dialog.transform, () => dialog.SetActive(false));
        overwrite.SetActive(false);
        dialog.SetActive(false);
        NewButton("SaveAs", table, () => { dialog.SetActive(true); overwrite.SetActive(false); folders.DisplayFolderContent(""); });
    }

    // A spinner of the period panel: child 0 its value, child 1 down, child 2 up.
    static Transform Spinner(string name, Transform parent)
    {
        Transform spinner = UiNode(name, parent).transform;
        NewText("Value", spinner);
        NewButton("Down", spinner);
        NewButton("Up", spinner);
        return spinner;
    }

    static Button ListButton(string name)
    {
        Button button = NewButton(name, mainPrefabs);
        NewText("Name", button.transform);
        return button;
    }
}
