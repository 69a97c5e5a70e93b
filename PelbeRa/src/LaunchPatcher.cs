/*
 * On pressing R, starts Patcher/Patcher.exe from the folder containing the application's data
 * folder, with the exe's own folder as working directory, then kills the running process.
 */
using System.IO;
using System.Diagnostics;
using UnityEngine;

public class LaunchPatcher : MonoBehaviour
{
    private string mainAppDirectory;

    private void Start()
    {
        mainAppDirectory = Path.GetDirectoryName(Application.dataPath);
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.R))
        {
            var fileInfo = new FileInfo(Path.Combine(mainAppDirectory, "Patcher/Patcher.exe"));
            Process.Start(new ProcessStartInfo(fileInfo.FullName) { WorkingDirectory = fileInfo.DirectoryName });
            Process.GetCurrentProcess().Kill();
        }
    }
}
