/*
 * Keeps the user name, save path, tokens and remember-me flag on an object that survives scene
 * loads, and writes or reads them as JSON in user.dat under Application.persistentDataPath. Save
 * overwrites the file each time; Load changes the fields only when the file exists and parses to a
 * non-null object.
 */
using System;
using UnityEngine;
using System.IO;

public class PIGISettings : MonoBehaviour
{
    public string userNInput;
    public string savePath;
    public string accessToken;
    public string refreshToken;
    public bool rememberMe;

    void Awake()
    {
        // Awake clears the name, path and flag but leaves the token fields as they are.
        userNInput = string.Empty;
        savePath = string.Empty;
        DontDestroyOnLoad(gameObject);
        rememberMe = false;
    }

    public void Save()
    {
        if (!Directory.Exists(Application.persistentDataPath))
        {
            // If directory does not exist, create it
            Directory.CreateDirectory(Application.persistentDataPath);
        }

        SettingsData data = new SettingsData();
        data.savePath = savePath;
        data.userName = userNInput;
        data.accessToken = accessToken;
        data.refreshToken = refreshToken;
        data.rememberMe = rememberMe;

        File.WriteAllText(Application.persistentDataPath + "/user.dat", JsonUtility.ToJson(data));
    }

    public void Load()
    {
        if (File.Exists(Application.persistentDataPath + "/user.dat"))
        {
            SettingsData data;
            try
            {
                data = JsonUtility.FromJson<SettingsData>(File.ReadAllText(Application.persistentDataPath + "/user.dat"));
            }
            catch (ArgumentException)
            {
                // Unreadable JSON leaves the current values untouched.
                return;
            }

            if (data == null)
            {
                return;
            }

            userNInput = data.userName;
            savePath = data.savePath;
            accessToken = data.accessToken;
            refreshToken = data.refreshToken;
            rememberMe = data.rememberMe;
        }
    }
}

/// <summary>
/// Carries the same values as PIGISettings; its field names are the JSON keys Save writes and Load
/// reads back.
/// </summary>
[System.Serializable]
class SettingsData
{
    public string userName;
    public string savePath;
    public string accessToken;
    public string refreshToken;
    public bool rememberMe;
}
