using System.IO;
using UnityEngine;

public class SaveAndLoad : MonoBehaviour
{
    string defaultPath;
    public string setPath;
    // Start is called before the first frame update
    void Start()
    {
        defaultPath = Application.persistentDataPath;
        setPath = defaultPath;
    }

    public void CopySaveData()
    {

    }

    public void LoadScene()
    {
        // Opens and closes the file only; nothing is read.
        if (File.Exists(Application.persistentDataPath + "/saves/scene.dat"))                    // Check if save file directory is present
        {
            FileStream file = File.Open(Application.persistentDataPath + "/saves/scene.dat", FileMode.Open);
            file.Close();
        }
    }

    // Save correct local data so next time the application launches, everything persists
    public void SaveScene()
    {
        // The saves folder is made on demand so File.Create does not fail for a missing folder.
        if (!Directory.Exists(Application.persistentDataPath + "/saves"))
        { Directory.CreateDirectory(Application.persistentDataPath + "/saves"); }             // Make a new directory if we don't already have saves

        // Create overwrites an existing save, and the file is left empty.
        FileStream file = File.Create(Application.persistentDataPath + "/saves/scene.dat");        // Create new save file

        file.Close();
    }
}

// Data to persist between startups
[System.Serializable]
public class SaveData
{
}
