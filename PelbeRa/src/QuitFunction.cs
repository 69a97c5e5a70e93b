/*
 * Exposes CloseApp, which ends the application through Application.Quit.
 */
using UnityEngine;

public class QuitFunction : MonoBehaviour
{
    public void SaveApp()
    {
    }

    public void CloseApp()
    {
        Application.Quit();
    }
}
