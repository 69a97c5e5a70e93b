/*
 * Opens the edit window that fits the object the main camera's CameraControl is targeting. Both
 * windows are closed first, so at most one stays open.
 */
using UnityEngine;

public class EditButton : MonoBehaviour {

    public GameObject groundStationEditWindow;
    public GameObject satelliteEditWindow;

    public void CloseAllWindows()
    {
        groundStationEditWindow.SetActive(false);
        satelliteEditWindow.SetActive(false);
    }

    public void OpenAppropriateWindow()
    {
        CloseAllWindows();
        int layerInt = Camera.main.GetComponent<CameraControl>().GetTarget().gameObject.layer;
        // Layer 10 opens the ground-station window and layer 9 opens the satellite window; any
        // other layer only prints a message and leaves both closed.
        if (layerInt == 10)
        {
            groundStationEditWindow.SetActive(true);
        }else if(layerInt == 9)
        {
            satelliteEditWindow.SetActive(true);
        }
        else
        {
            print("The edit button should not exist while this object is selected. Its layer is " + layerInt);
        }
    }
}
