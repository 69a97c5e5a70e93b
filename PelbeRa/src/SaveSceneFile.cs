using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scenes are stored as one JSON file each under persistentDataPath/SaveData, named after the input
/// field text. Default.json is written by SaveQuit and reloaded one frame after start.
/// </summary>
public class SaveSceneFile : MonoBehaviour {
    public GroundStationManager GS;
    public SatelliteManager Sat;
    SavedScene SavedFile;
    public GameObject NamedFile; //name of save button prefab
    public Button Save, Load, Deleted, Clear; //save, load buttons
    public InputField input; //input scene name
    public Transform Content; //content of scroll view
    public Toggle SceneButton; //toggle to panel button
    string SavePath, LoadedFile;

    private void Start() {
        if (!Directory.Exists(Application.persistentDataPath + "/SaveData")) //check if savedata exists
        {
            Directory.CreateDirectory(Application.persistentDataPath + "/SaveData"); //make it if it does not 
        }

        Save.onClick.AddListener(() => { SaveScene(); });
        Load.onClick.AddListener(() => { LoadScene(); });
        Clear.onClick.AddListener(() => { ClearScene(); });
        Deleted.onClick.AddListener(() => { DeleteFile(); });

        // Ends in a slash so file names can be appended directly.
        SavePath = Application.persistentDataPath + "/SaveData/";

        SavedFile = new SavedScene();
        StartCoroutine(StartLoad());
    }

    public void FileCheck() {
        // Destroy takes effect at the end of the frame, so childCount and the indices stay fixed
        // while this loop runs.
        for (int i = 0; i < Content.childCount; i++) //destroy all children
        {
            Destroy(Content.GetChild(i).gameObject);
        }

        string[] sceneFiles = Directory.GetFiles(SavePath, "*.json"); //get full path to all .json files

        for (int j = 0; j < sceneFiles.Length; j++) {
            string Name = Path.GetFileNameWithoutExtension(sceneFiles[j]); //get file name without .json appendix or any path
            GameObject child = Instantiate(NamedFile, Content); //make it a child of scroll
            child.transform.GetChild(0).GetComponent<Text>().text = Name;
            Button childSelect = child.GetComponent<Button>();
            // Name is declared inside the loop, so each listener captures its own file name rather
            // than the last one.
            childSelect.onClick.AddListener(() => { SetName(Name); });
        }
    }

    void SetName(string name) {
        input.text = name;

        Deleted.interactable = true; //unlock delete button
    }

    void ClearScene() {
        Sat.Clear();
        GS.Clear();

        SceneButton.isOn = false;

        input.transform.parent.gameObject.SetActive(false);
    }

    void SaveScene() {
        // A scene needs a name, as Load and Delete ask for one.
        if (input.text == string.Empty) {
            return;
        }

        SavedFile.Groundstation = GS.Save();
        SavedFile.Satellite = Sat.Save();

        var json = JsonConvert.SerializeObject(SavedFile); //convert it to JSON file

        Debug.Log(json);

        // File.WriteAllText overwrites any existing scene with the same name without asking.
        File.WriteAllText(SavePath + input.text + ".json", json);

        SceneButton.isOn = false;

        input.transform.parent.gameObject.SetActive(false);
    }

    void LoadScene()
    {
        // A name with no save file leaves the scene as it is.
        if (input.text != string.Empty && !File.Exists(SavePath + input.text + ".json")) {
            return;
        }

        // The scene is cleared before the empty-name check, so Load with no name selected still
        // empties the scene.
        ClearScene();

        if (input.text == string.Empty) {
            return;
        }

        LoadedFile = input.text;

        SavedFile = JsonConvert.DeserializeObject<SavedScene>(File.ReadAllText(SavePath + LoadedFile + ".json"));

        for (int i = 0; i < SavedFile.Satellite.Count; i++) {
            Sat.Load(SavedFile.Satellite[i], Sat.SatelliteModels[SavedFile.Satellite[i].model]);
        }

        for (int j = 0; j < SavedFile.Groundstation.Count; j++) {
            GS.Load(SavedFile.Groundstation[j]);
        }

        SceneButton.isOn = false;

        input.transform.parent.gameObject.SetActive(false);
    }

    IEnumerator StartLoad() {
        yield return null; //give it a frame to make sure everything is ready for loading

        if (File.Exists(SavePath + "Default.json")) {
            SavedFile = JsonConvert.DeserializeObject<SavedScene>(File.ReadAllText(SavePath + "Default.json"));

            for (int i = 0; i < SavedFile.Satellite.Count; i++) {
                Sat.Load(SavedFile.Satellite[i], Sat.SatelliteModels[SavedFile.Satellite[i].model]);
            }

            for (int j = 0; j < SavedFile.Groundstation.Count; j++) {
                GS.Load(SavedFile.Groundstation[j]);
            }
        }
    }

    /// <summary>
    /// Writes Default.json, which StartLoad reads back on the next start.
    /// </summary>
    public void SaveQuit() {
        SavedFile.Groundstation = GS.Save();
        SavedFile.Satellite = Sat.Save();
        var json = JsonConvert.SerializeObject(SavedFile);

        Debug.Log(json);

        File.WriteAllText(SavePath + "Default.json", json);
    }

    void DeleteFile()
    {
        if (input.text == string.Empty) {
            return;
        }

        File.Delete(SavePath + input.text + ".json");
        FileCheck();

        input.text = string.Empty;

        Deleted.interactable = false; //lock this back
    }
}
