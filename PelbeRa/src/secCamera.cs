using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Secondary camera on a satellite model. Clicking a part on layer 15 selects it, recolours it by
/// health, overlays a highlight copy and moves the camera to it. Clicking elsewhere returns to the
/// whole satellite.
/// </summary>
public class secCamera : MonoBehaviour {

    public Transform theSat;
    public Transform CurrentTarget;
    public GameObject partToggle;

    [Header("Colors")]
    public Color okGreen;
    public Color warningYellow;
    public Color alertRed;
    public Color selectionHighlightColor;

    public enum PartHealth { OK, WARNING, ALERT }

    Dictionary<PartHealth, Color> healthToColor = new Dictionary<PartHealth, Color>();

    [Header("Shaders")]
    public Material selectedPartMaterial;
    GameObject selectionHighlight;
    public Shader selectionHighlightShader;
    public Material selectionHighlightMaterial;

    List<GameObject> alertHighlights;
    public Shader alertHighlightShader;
    public Material alertHighlightMaterial;
    bool useSelectionHighlight = true;

    CameraControl camControl;
    Camera myCam;

    [Header("Part Selection")]
    public Transform selPart;
    Text partInfoHeader;
    public GameObject partInfo;

    public SatDiagnostics diagnScript;

    public GameObject partLineDraw;

    bool isExplodedTransitioning;
    public TelemData telemData;

    Transform previouslySelected;
    Dictionary<Transform, PartStyle> originalStyles = new Dictionary<Transform, PartStyle>();
    int clickableLayer = 15;
    int clickableLayermask;
    EventSystem EventSys;
    List<Color> allMyColors = new List<Color>();

    List<Shader> allMyShaders = new List<Shader>();
    void Awake() {
        // Get pointers to important components
        myCam = gameObject.GetComponent<Camera>();
        camControl = Camera.main.GetComponent<CameraControl>();
        partInfoHeader = partInfo.transform.GetChild(0).GetComponent<Text>();
        // 1 << 15 = 32768, so the raycast only hits layer 15.
        clickableLayermask = (1 << clickableLayer);
        alertHighlights = new List<GameObject>();

        // Initialize our dictionary that transforms health into a color
        healthToColor.Add(PartHealth.OK, okGreen);
        healthToColor.Add(PartHealth.WARNING, warningYellow);
        healthToColor.Add(PartHealth.ALERT, alertRed);

        // EventSystem.current must already exist when Awake runs, because Update uses it on every
        // click.
        EventSys = EventSystem.current;
    }

    // Update is called once per frame
    void Update() {
        // Detect whether or not we clicked on a part
        if (Input.GetMouseButtonDown(0) && Cursor.visible && !EventSys.IsPointerOverGameObject()) { //so nothing hits through the UI canvas ever

            // Shoot a ray into the screen to see whether or not we clicked on a part
            Ray selectionRay = myCam.ScreenPointToRay(Input.mousePosition);

            // If the ray hit something...
            RaycastHit hit;

            bool hitTrue = Physics.Raycast(selectionRay, out hit, Mathf.Infinity, clickableLayermask); 

            if (hitTrue && (hit.collider.gameObject.layer == clickableLayer))
                 {
                // If we were not previously inspecting a part, this is easy...
                // Just save the current part as the current selected part
                if (hit.transform == selPart) return;
                SelectPart(hit.transform);
            }
            else if (IsPartInFocus()) {
                // If we clicked away from the part and we are inspecting a part, switch back to the main view
                BackToMainView();
            }
        }

        // Counter-rotates the model against the main camera's rotation.
        theSat.rotation = Quaternion.Inverse(camControl.transform.rotation);
        if (Input.GetAxis("Mouse ScrollWheel") != 0f) {
            // A scroll step of 0.1 narrows the field of view by 2 degrees. It is kept between 10
            // and 60, and ResetZoom returns it to 60.
            myCam.fieldOfView = Mathf.Clamp(myCam.fieldOfView - (Input.GetAxis("Mouse ScrollWheel")) * 20f, 10, 60);
        }
    }

    public void SelectPart(Transform subject, bool showDetailsBox = true) {
        // Remove the current selection highlight
        if (selPart != null) {
            RestoreOriginalStyle();
            DestroyObject(selectionHighlight);
            selectionHighlight = null;
        }

        selPart = subject;
        SetExplodedTarget(subject);

        if (showDetailsBox) {
            // Show the parts information and line draw lines
            partInfo.gameObject.SetActive(true);
            partInfoHeader.text = subject.name;
            telemData.DisplayTelem(subject.name);
            partLineDraw.SetActive(true);
            partLineDraw.GetComponent<PartLine>().ConstantDrawing(subject);
        }

        // Access this component so we can access the parts material
        Renderer subjectRender = subject.GetComponent<Renderer>();

        // A part's style is recorded only the first time it is selected. Renderer.materials holds
        // the renderer's own instances, which the loop below overwrites, so shaders and colours
        // are copied out separately to undo that.
        if (!originalStyles.ContainsKey(subject)) {
            // Save the original style of the selected part so we can go back
            allMyColors.Clear();
            allMyShaders.Clear();
            for (int i = 0; i < subjectRender.materials.Length; i++) {
                allMyColors.Add(subjectRender.materials[i].color);
                allMyShaders.Add(subjectRender.materials[i].shader);
            }
            originalStyles.Add(subject, new PartStyle(subjectRender.materials, new List<Shader>(allMyShaders), new List<Color>(allMyColors)));
        }

        // Change the shader on our selected part to give it a highlight effect
        selectedPartMaterial.color = healthToColor[DeterminePartHealth(subject)];
        for (int i = 0; i < subjectRender.materials.Length; i++) {
            subjectRender.materials[i].shader = selectedPartMaterial.shader;
            subjectRender.materials[i].color = selectedPartMaterial.color;
        }

        // Add effect once for when part is selected
        if (useSelectionHighlight) Highlight(subject, isSelectionHighlight: true);

        previouslySelected = subject;
    }

    /// <summary>
    /// ALERT only when the name matches an entry of telemData.alerts, ignoring case. Otherwise OK;
    /// WARNING is never returned here.
    /// </summary>
    PartHealth DeterminePartHealth(Transform subject) {
        // Determine in what state to leave the part aftervisiting a part
        for (int i = 0; i < telemData.alerts.Length; i++) {
            if (subject.name.Equals(telemData.alerts[i], StringComparison.OrdinalIgnoreCase)) {
                return PartHealth.ALERT;
            }
        }
        return PartHealth.OK;
    }

    public void Highlight(Transform subject, bool isSelectionHighlight = false, bool showDetailsBox = false) {
        if (showDetailsBox) print("Details box does not currently support multiple instances, and is currently reserved for the user's selection");

        // Set the highlight material based on the input
        if (isSelectionHighlight) {
            selectionHighlightMaterial.color = healthToColor[DeterminePartHealth(subject)];
            selectionHighlightMaterial.shader = selectionHighlightShader;
        }
        else {
            alertHighlightMaterial.color = healthToColor[DeterminePartHealth(subject)];
            alertHighlightMaterial.shader = alertHighlightShader;
        }

        // Apply a highlight to the selected part
        Renderer subjectAdded = null;

        if (isSelectionHighlight) {
            // Create the highlight duplicate object
            selectionHighlight = Instantiate(subject.gameObject, subject);

            // Make sure it does't contain any of its parent's children
            for (int i = 0; i < selectionHighlight.transform.childCount; i++) {
                DestroyObject(selectionHighlight.transform.GetChild(i).gameObject);
            }

            // Disable collider so that it doesn't interfere with collision
            selectionHighlight.GetComponent<MeshCollider>().enabled = false;

            selectionHighlight.name = "Selection Highlight";
            selectionHighlight.tag = "Highlight";

            selectionHighlight.transform.localPosition = Vector3.zero;
            selectionHighlight.transform.localRotation = Quaternion.identity;
            selectionHighlight.transform.localScale = Vector3.one;

            // Get access to its renderer and set its material
            subjectAdded = selectionHighlight.GetComponent<Renderer>();
            for (int i = 0; i < subjectAdded.materials.Length; i++) {
                subjectAdded.materials[i].shader = selectionHighlightMaterial.shader;
                subjectAdded.materials[i].color = selectionHighlightMaterial.color;
                subjectAdded.materials[i].SetFloat("_EmissiveIntensity", 1);
                subjectAdded.materials[i].SetFloat("_FresnelStrength", 1);
            }
        }
        else {
            // Create the highlight duplicate object
            alertHighlights.Add(Instantiate(subject.gameObject, subject));

            // Make sure it does't contain any of its parent's children
            for (int i = 0; i < alertHighlights.Last().transform.childCount; i++) {
                DestroyObject(alertHighlights.Last().transform.GetChild(i).gameObject);
            }

            // Disable collider so that it doesn't interfere with collision
            alertHighlights.Last().GetComponent<MeshCollider>().enabled = false;

            alertHighlights.Last().name = "Alert Highlight";
            alertHighlights.Last().tag = "Highlight";

            alertHighlights.Last().transform.localPosition = Vector3.zero;
            alertHighlights.Last().transform.localRotation = Quaternion.identity;
            alertHighlights.Last().transform.localScale = Vector3.one;

            // Get access to its renderer and set its material
            subjectAdded = alertHighlights.Last().GetComponent<Renderer>();
            for (int i = 0; i < subjectAdded.materials.Length; i++) {
                subjectAdded.materials[i].shader = alertHighlightMaterial.shader;
                subjectAdded.materials[i].color = alertHighlightMaterial.color;
            }
        }
    }

    void UnHighlight(Transform subject){
        subject.GetComponent<Renderer>().enabled = true; //enable the real hidden object
        alertHighlights.Remove(subject.gameObject);
        DestroyObject(subject.GetComponentInChildren<MeshRenderer>().gameObject); //destroy object afterwards so only effect is 1 for the hidden object
    }
    void RestoreOriginalStyle() {
        // Restore the original style of the previously selected part
        if (previouslySelected) {
            Renderer prevSelectedRender = previouslySelected.GetComponent<Renderer>();

            // Only OK parts are shown again. A part in any other state is left with its renderer
            // off.
            if (DeterminePartHealth(previouslySelected) == PartHealth.OK) {
                // In the event the satellite is exploded and the user wishes to see the main
                // view again, we want to turn off any offending parts so that user does not get confused
                prevSelectedRender.enabled = true;
            }
            else {
                // Otherwise hide the part
                prevSelectedRender.enabled = false;
            }

            // Assigns the recorded materials, then writes back each recorded shader and colour by
            // index. This relies on the material count being unchanged since the style was
            // recorded.
            prevSelectedRender.materials = originalStyles[previouslySelected].GetMaterials();
            for (int i = 0; i < prevSelectedRender.materials.Length; i++) {
                prevSelectedRender.materials[i].shader = originalStyles[previouslySelected].GetShaders()[i];
                prevSelectedRender.materials[i].color = originalStyles[previouslySelected].GetColors()[i];
            }
        }
    }
    public void BackToMainView() {
        // Get rid of our highlight
        RestoreOriginalStyle();
        DestroyObject(selectionHighlight);
        selectionHighlight = null;

        selPart = null;
        SetExplodedTarget(theSat);

        // Let the part information box go away
        partInfo.gameObject.SetActive(false);
        partLineDraw.SetActive(false);
    }

    bool IsPartInFocus() { return selPart != null; }

    public void ResetZoom() { myCam.fieldOfView = 60; }

    void SetExplodedTarget(Transform targetIN) {
        // Start the exploded view transition; one still running is replaced, keeping the camera's
        // offset from the last target it reached.
        StopAllCoroutines();
        if (isExplodedTransitioning) StartCoroutine(ExplodedViewTransition(CurrentTarget, targetIN));
        else StartCoroutine(ExplodedViewTransition(CurrentTarget, targetIN));
    }

    IEnumerator ExplodedViewTransition(Transform oldTarget, Transform newTarget) {
        isExplodedTransitioning = true;

        // t represents the time ranging from [0, 1] for smoothstep
        float t = 0;

        // Controls the speed of the exploded view transition
        float viewTransitionSpeed = 7f;

        Vector3 oldCameraPosition = this.transform.position;

        // Projects a straight line that goes through both the old target and the current
        // camera position all the way to the new target -- gets updated every frame
        Vector3 newCameraPosition = -(oldTarget.position - oldCameraPosition) + newTarget.position;

        // Loop until we get really close to the new camera position
        while (this.transform.position != (newCameraPosition)) {
            newCameraPosition = -(oldTarget.position - oldCameraPosition) + newTarget.position;
            this.transform.position = Vector3.Lerp(oldCameraPosition, newCameraPosition, Mathf.SmoothStep(0, 1f, t));
            t += Time.deltaTime * viewTransitionSpeed;
            yield return t;
        }

        // Set the target for the camera's focus
        CurrentTarget = newTarget;

        isExplodedTransitioning = false;
    }

    public void LeaveExplodedView() {
        // Also leaves isExplodedTransitioning true if a transition was running.
        StopAllCoroutines();
    }
    /// <summary>
    /// Holds references to the arrays and lists it is given, not copies of them.
    /// </summary>
    struct PartStyle {
        Material[] myMaterials;
        List<Shader> myShaders;
        List<Color> myColors;
        public PartStyle(Material[] materialsIn, List<Shader> shadersIn, List<Color> colorsIn) {
            myMaterials = materialsIn;
            myShaders = shadersIn;
            myColors = colorsIn;
        }
        public Material[] GetMaterials() { return myMaterials; }
        public List<Shader> GetShaders() { return myShaders; }
        public List<Color> GetColors() { return myColors; }
    }
}
