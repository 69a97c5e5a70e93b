/*
 * Toggles a diagnostics (exploded-view) mode for the satellite the main camera targets. On entry,
 * Diagnostics hides the satellite's model, icon and collider, spawns a copy of its exploded-view
 * prefab through CreatePartsModel, and shows the slider, canvases and second camera. On exit it
 * undoes each step and removes the copy through DestroyPartsModel. The satellite transforms and
 * newModel are captured on entry and reused on exit, so exit relies on an earlier entry.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SatDiagnostics : MonoBehaviour
{
    private Transform satTransf, satModel, satIcon;
    public ExplodedView explodedView;
    public Camera secondCamera;

    public GameObject partInfo, partLineObj, explViewCanvas, backgroundCanvas, graphWindow;
    public List<GameObject> disableInExplodedView;
    public Slider explViewSlider;
    public Scrollbar partsListSl;
    public Toggle orbitalInfoButton, favouritesButton;
    /// <summary>
    /// False outside diagnostics; each branch of Diagnostics sets it at its end, so the next call
    /// takes the other branch.
    /// </summary>
    private bool activeDiagn;
    private GameObject myPartsModel;
    private Transform newModel;
    private void Awake()
    {
        // Only a starting value; Diagnostics reads the camera target again on entry.
        satTransf = Camera.main.GetComponent<CameraControl>().target;
    }
    public void Diagnostics()
    {
        CameraControl MainCameraControll = Camera.main.GetComponent<CameraControl>();
        if (!activeDiagn)
        {
            orbitalInfoButton.isOn = false;
            transform.root.GetComponent<HudManager>().NewSelection();
            favouritesButton.interactable = false;
                       
            satTransf = MainCameraControll.target;
            // Child 0 is the model and child 1 the icon; both are kept so leaving can show the
            // same objects again.
            satModel = satTransf.GetChild(0);
            satIcon = satTransf.GetChild(1);
            myPartsModel = satTransf.GetComponent<SatellitePropagator>().explodedViewObject;
            StartCoroutine(MainCameraControll.ZoomToExplodedView());
            MainCameraControll.ExplodedView = true;
            explViewSlider.value = 0;
            explViewSlider.gameObject.SetActive(true);
            satModel.gameObject.SetActive(false);
            satIcon.gameObject.SetActive(false);
            satTransf.GetComponent<BoxCollider>().enabled = false;
            // Depends on satTransf and myPartsModel, which are set just above.
            CreatePartsModel();

            explViewCanvas.SetActive(true);
            backgroundCanvas.SetActive(true);
            secondCamera.gameObject.SetActive(true);
            secondCamera.GetComponent<secCamera>().ResetZoom();

            explodedView.MeasuringModel();          
            
            for (int i = 0; i < disableInExplodedView.Count; i++)
            {
                disableInExplodedView[i].SetActive(false);
            }

            activeDiagn = true;
        }
        else
        {
            Debug.Log("Leave Diagnostics");
            // Running coroutines are stopped before the graph, parts model and part line they may
            // use are cleared.
            explodedView.StopAllCoroutines();
            secondCamera.GetComponent<secCamera>().LeaveExplodedView();
            favouritesButton.interactable = true;

            graphWindow.GetComponent<GraphDrawing>().ClearGraph();
            secondCamera.GetComponent<secCamera>().BackToMainView();
            StopAllCoroutines();
            MainCameraControll.ExplodedView = false;
            // Puts the camera back on the satellite that was entered with, even if the target
            // moved during diagnostics.
            MainCameraControll.target = satTransf;
            explViewSlider.gameObject.SetActive(false);
            satModel.gameObject.SetActive(true);
            satIcon.gameObject.SetActive(true);
            satTransf.GetComponent<BoxCollider>().enabled = true;            
            DestroyPartsModel();
            partLineObj.GetComponent<PartLine>().DeletePartLine();
            partLineObj.SetActive(false);
            partInfo.SetActive(false);            
            explViewCanvas.SetActive(false);
            backgroundCanvas.SetActive(false);
            secondCamera.gameObject.SetActive(false);
            // Undoes the parenting done in CreatePartsModel.
            explodedView.transform.parent = null;
            explViewSlider.value = 0;

            activeDiagn = false;
            partsListSl.value = 0;
            orbitalInfoButton.isOn = true;
            for (int i = 0; i < disableInExplodedView.Count; i++)
            {
                disableInExplodedView[i].SetActive(true);
            }
        }
    }
    public void CreatePartsModel()
    {
        explodedView.transform.parent = satTransf;
        explodedView.transform.rotation = satTransf.rotation;
        explodedView.orbitalTransform = satTransf;
        newModel = Instantiate(myPartsModel).GetComponent<Transform>();
        
        newModel.position = explodedView.transform.position;
        newModel.rotation = explodedView.transform.rotation;
        // Overrides the previous line, so the copy ends up with the inverse of the main camera's
        // rotation.
        newModel.rotation = Quaternion.Inverse(Camera.main.transform.rotation);
        Transform[] trs = newModel.GetComponentsInChildren<Transform>();
        for (int i = 0; i < trs.Length; i++)
        {
            // GetComponentsInChildren includes the root itself, so the whole copy moves to layer
            // 15.
            trs[i].gameObject.layer = 15;
        }
        explodedView.theSat = newModel;
        secondCamera.GetComponent<secCamera>().theSat = newModel.transform;
        secondCamera.GetComponent<secCamera>().CurrentTarget = newModel.transform;
    }
    public void DestroyPartsModel()
    {
        // newModel is only set by CreatePartsModel, so this needs a prior entry into diagnostics.
        Destroy(newModel.gameObject);
    }
}
