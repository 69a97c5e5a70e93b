/*
 * Lets the user browse folders and pick where a CSV export goes. DisplayFolderContent rebuilds the
 * button list for one folder: either a Back button or, at a drive root, one button per drive,
 * followed by one button per subfolder and per .csv file. SelectFolder exports through the
 * OverPassInfo two levels up, stores the folder in PlayerPrefs, shows the save notice and closes
 * the dialogue. If the typed name matches a listed file, the first attempt only shows the
 * overwrite prompt; a second attempt while that prompt is active goes ahead.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class SelectFolderDialogue : MonoBehaviour
{
    public Text currentFolderText;
    private List<Button> existingButtons = new List<Button>();
    public Transform content;
    public Button blankButtonPrefab;
    public Button fileButtonPrefab;
    public CSVSaveNotification notificationMessage;
    public GameObject overwriteCheck;
    public InputField fileNameBox;

    private string directory;

    private void Update()
    {
        if (fileNameBox.isActiveAndEnabled)
        {
            // Return or keypad Enter acts like pressing the select button while the name box is
            // shown.
            if(Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter) )
            {
                SelectFolder();
            }
        }
    }

    public void SelectFolder()
    {
        // An empty file name does nothing.
        if (fileNameBox.text.Length > 0)
        {
            
            if(overwriteCheck.activeSelf || !FileAlreadyExists())
            {
                PlayerPrefs.SetString("PreviousDirectory", directory);
                transform.parent.parent.GetComponent<OverPassInfo>().CsvExport(directory);
                notificationMessage.gameObject.SetActive(true);
                notificationMessage.Display(directory);
                transform.parent.gameObject.SetActive(false);
            }
            else
            {
                overwriteCheck.transform.GetChild(0).GetComponent<Text>().text = "A file named '" + fileNameBox.text + "' already exists in this directory.\n\nOverwrite existing file ? ";
                overwriteCheck.SetActive(true);
            }
            
        }
    }

    public void DisplayFolderContent(string newPath)
    {

        if (newPath == string.Empty)
        {
            // An empty path reopens the folder saved by the last export. If none was saved or that
            // folder no longer exists, the project data folder is used.
            newPath = PlayerPrefs.GetString("PreviousDirectory", Application.dataPath);
            if (!new DirectoryInfo(newPath).Exists)
            {
              newPath = Application.dataPath;
            }
        }
        
        // A folder that cannot be listed (no rights, a drive with no media) is not entered, so the
        // listing and the export folder stay as they were.
        try { Directory.GetFileSystemEntries(newPath); }
        catch (System.Exception e) when (e is IOException || e is System.UnauthorizedAccessException) { return; }
        
        directory = newPath;
        directory = directory.Replace('\\', '/');
        for (int i = 0; i < existingButtons.Count; i++)
        {
            Destroy(existingButtons[i].gameObject);
        }


        currentFolderText.text = "Exporting to " + new DirectoryInfo(directory).Name;

        existingButtons.Clear();


        // A drive root such as "C:/" has length 3, so there the drive list replaces the Back
        // button; "C:/Data" (length 7) gets a Back button instead.
        if (directory.Length > 3)
        {
            existingButtons.Add(Instantiate(blankButtonPrefab, content));
            existingButtons.Last().GetComponentInChildren<Text>().text = "Back...";


            existingButtons
                .Last().onClick
                .AddListener(() =>
                {
                    // directory is read when the button is clicked, which is the folder this
                    // listing shows. Parent's FullName may use backslashes, which the next call
                    // converts.
                    DisplayFolderContent(new DirectoryInfo(directory).Parent.FullName);
                });
        }
        else
        {
            string[] drives = Directory.GetLogicalDrives();
            foreach (string drive in drives)
            {
                existingButtons.Add(Instantiate(blankButtonPrefab, content));
                existingButtons.Last().GetComponentInChildren<Text>().text = drive;
                // Each foreach iteration has its own drive variable, so each button opens its own
                // drive.
                existingButtons.Last().onClick.AddListener(() => { DisplayFolderContent(drive); });
            }
        }

        string[] folders = Directory.GetDirectories(directory);

        foreach (string folder in folders)
        {
            existingButtons.Add(Instantiate(blankButtonPrefab, content));
            existingButtons.Last().GetComponentInChildren<Text>().text = new DirectoryInfo(folder).Name;
            existingButtons.Last().onClick.AddListener(() => { DisplayFolderContent(folder); });
        }


        string[] files = Directory.GetFiles(directory);

        foreach (string filePath in files)
        {
            FileInfo file = new FileInfo(filePath);
            if (file.Extension.ToLower() == ".csv")
            {
                existingButtons.Add(Instantiate(fileButtonPrefab, content));
                // File buttons get no click listener; their labels are what FileAlreadyExists
                // compares against.
                existingButtons.Last().GetComponentInChildren<Text>().text = new FileInfo(file.Name).Name;
            }
        }
    }

    private bool FileAlreadyExists()
    {
        for (int i = 0; i < existingButtons.Count; i++)
        {
            string fileButtonName = existingButtons[i].GetComponentInChildren<Text>().text.ToLower();
            print(fileButtonName);
            print(fileNameBox.text);
            // Case is ignored and ".csv" may be on either side, so typing "Report" matches a
            // button labelled "report.csv". The check uses the listing as last built, not the
            // disk.
            if(fileButtonName + ".csv" == fileNameBox.text.ToLower() || fileButtonName == fileNameBox.text.ToLower() || fileButtonName == fileNameBox.text.ToLower() + ".csv")
            {
                // Only buttons whose object name contains FileButton count. This leaves out
                // folder, drive and Back buttons made from the other prefab, provided their
                // instance names lack that text.
                if (existingButtons[i].name.Contains("FileButton"))
                {
                    return true;
                }
            }
        }

        return false;
    }
}
