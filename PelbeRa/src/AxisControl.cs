/*
 * Draws a three-line axis gizmo with text labels on whatever the main camera's CameraControl has
 * targeted. Each LateUpdate, OnItemSelected first copies the new target's scale and rotation and
 * rescales the line widths, then the gizmo moves to the target. If the exploded-view camera is
 * active, the gizmo is parked at world origin instead. A satellite target gets a moving frame
 * built each frame from its velocity and the direction to its planet (setRCIAxis, then UpdateRCI);
 * any other target gets fixed axes (setECIAxis). The three labels are created once in Start
 * through LabelManager and are switched on and off together with the gizmo by Toggle.
 */
using UnityEngine;
using UnityEngine.UI;
public class AxisControl : MonoBehaviour
{
    /// <summary>
    /// Each line runs from the local origin (index 0) to an endpoint (index 1). Start, setECIAxis
    /// and UpdateRCI set that endpoint.
    /// </summary>
    public LineRenderer lineX;
    public LineRenderer lineY;
    public LineRenderer lineZ;

    /// <summary>
    /// The labels are separate objects made by LabelManager, so Toggle and ShowLabel must switch
    /// them on and off explicitly.
    /// </summary>
    private GameObject XLabel;
    private GameObject YLabel;
    private GameObject ZLabel;

    /// <summary>
    /// Cached copy of the camera's target. OnItemSelected compares against it to detect a new
    /// selection; it is null until the first one.
    /// </summary>
    private Transform target;
    /// <summary>
    /// Fixed endpoints 0.7 units along each local axis. Start sets them and setECIAxis restores
    /// them.
    /// </summary>
    private Vector3 endX;
    private Vector3 endY;
    private Vector3 endZ;
    /// <summary>
    /// Base line width. OnItemSelected multiplies it by the target's x scale, so scale 10 gives
    /// 0.03.
    /// </summary>
    private float linWidth = 0.003f;

    private CameraControl myCam;
    /// <summary>
    /// While this object is active, LateUpdate places the gizmo at world origin instead of on the
    /// target.
    /// </summary>
    public GameObject explodedViewCamera;

    private Transform Planet;
    /// <summary>
    /// OnItemSelected turns this on when a satellite is picked; nothing in this class turns it off.
    /// </summary>
    public Transform TargettingCanvas;

    // Use this for initialization
    void Start()
    {
        endX = new Vector3(.7f, 0f, 0f);
        endY = new Vector3(0f, .7f, 0f);
        endZ = new Vector3(0f, 0f, .7f);
        myCam = Camera.main.GetComponent<CameraControl>();

        // Every line starts at the origin, and only index 1 is changed later.
        lineX.SetPosition(0, Vector3.zero);
        lineX.SetPosition(1, endX);
        lineX.startColor = Color.blue;
        lineX.endColor = Color.blue;
        lineX.startWidth = linWidth;
        lineX.endWidth = linWidth;

        lineY.SetPosition(0, Vector3.zero);
        lineY.SetPosition(1, endY);
        lineY.startColor = Color.blue;
        lineY.endColor = Color.blue;
        lineY.startWidth = linWidth;
        lineY.endWidth = linWidth;

        lineZ.SetPosition(0, Vector3.zero);
        lineZ.SetPosition(1, endZ);
        lineZ.startColor = Color.blue;
        lineZ.endColor = Color.blue;
        lineZ.startWidth = linWidth;
        lineZ.endWidth = linWidth;

        // Each label is pinned to this gizmo, not to the target, and starts with the C/I/R names
        // that setRCIAxis also uses. The disabled button and raycastTarget = false keep the labels
        // from catching clicks.
        XLabel = LabelManager.Instance.Create();
        XLabel.GetComponent<TextLabel>().SetTarget(transform);
        XLabel.GetComponent<TextLabel>().SetName("C");
        XLabel.GetComponent<TextLabel>().SetColor(Color.blue);
        XLabel.GetComponent<TextLabel>().SetDistance(8f);
        XLabel.GetComponent<Button>().interactable = false;
        XLabel.GetComponent<Text>().raycastTarget = false;

        YLabel = LabelManager.Instance.Create();
        YLabel.GetComponent<TextLabel>().SetTarget(transform);
        YLabel.GetComponent<TextLabel>().SetName("I");
        YLabel.GetComponent<TextLabel>().SetColor(Color.blue);
        YLabel.GetComponent<TextLabel>().SetDistance(8f);
        YLabel.GetComponent<Button>().interactable = false;
        YLabel.GetComponent<Text>().raycastTarget = false;

        ZLabel = LabelManager.Instance.Create();
        ZLabel.GetComponent<TextLabel>().SetTarget(transform);
        ZLabel.GetComponent<TextLabel>().SetName("R");
        ZLabel.GetComponent<TextLabel>().SetColor(Color.blue);
        ZLabel.GetComponent<TextLabel>().SetDistance(8f);
        ZLabel.GetComponent<Button>().interactable = false;
        ZLabel.GetComponent<Text>().raycastTarget = false;
    }

    void LateUpdate() //since the should move along with the object!
    {
        // Nothing is drawn until the camera has a target. OnItemSelected must run first because it
        // assigns target, which the next line reads.
        if (myCam.target != null)
        {
            OnItemSelected();
            transform.position = target.position;
            // Exploded view overrides both frames: the gizmo moves to world origin and the lines
            // and labels keep their last shape.
            if (explodedViewCamera.activeSelf)
            {
                transform.position = Vector3.zero;
            }
            else if (target.GetComponent<SatellitePropagator>())
            {
                // setRCIAxis only renames the labels; UpdateRCI then redraws all three lines from
                // the satellite's state each frame.
                setRCIAxis();
                UpdateRCI();
            }
            else
            {
                // Resetting to fixed axes also clears any geometry a previous satellite target
                // left in the lines.
                setECIAxis();
            }
        }
    }

    void UpdateECI()
    {
        // Each label sits 0.05 past its line's current endpoint along that axis, with the result
        // scaled by the target's z scale.
        XLabel.GetComponent<TextLabel>().SetPoint((lineX.GetPosition(1) + Vector3.right * 0.05f) * target.lossyScale.z);
        YLabel.GetComponent<TextLabel>().SetPoint((lineY.GetPosition(1) + Vector3.up * 0.05f) * target.lossyScale.z);
        ZLabel.GetComponent<TextLabel>().SetPoint((lineZ.GetPosition(1) + Vector3.forward * 0.05f) * target.lossyScale.z);
    }

    void UpdateRCI()
    {

        /// Computing some data
        //Computing x in its correct form.
        //Computing y in its correct form.

        Planet = target.GetComponent<SatellitePropagator>().Planet;

        SatellitePropagator SC = target.GetComponent<SatellitePropagator>();

        /// Remember Z here is RIGHT/LEFT on the GS, and Y is forwards/backwards

        Vector3 Vel;
        Vel.y = (float)SC.Velocity.z;
        Vel.z = (float)SC.Velocity.y;
        Vel.x = (float)SC.Velocity.x;
        
        Vel = Planet.GetComponent<PlanetPropagation>().Obl * Vel;
        lineY.SetPosition(1, Vel/15f);
        YLabel.GetComponent<TextLabel>().SetPoint((lineY.GetPosition(1) + Vector3.down * -0.05f) * target.lossyScale.z);

        //	Computing z
        lineZ.SetPosition(1, Planet.position - target.position);
        // R is the offset from the satellite to its planet in world positions, so its length
        // follows the orbital distance instead of a fixed size.
        ZLabel.GetComponent<TextLabel>().SetPoint((lineZ.GetPosition(1) + Vector3.forward * 0.05f) * target.lossyScale.z);

        //Computing x, orthogonal to y and Z
        lineX.SetPosition(1, Vector3.Cross(lineZ.GetPosition(1), lineY.GetPosition(1)) * 2f);
        XLabel.GetComponent<TextLabel>().SetPoint((lineX.GetPosition(1) + Vector3.right * 0.05f) * target.lossyScale.z);
    }

    void setECIAxis()
    {
        // The endpoints are reset on every call, undoing any RCI geometry from an earlier target.
        lineZ.SetPosition(0, Vector3.zero);
        lineZ.SetPosition(1, endZ);
        lineX.SetPosition(0, Vector3.zero);
        lineX.SetPosition(1, endX);
        lineY.SetPosition(0, Vector3.zero);
        lineY.SetPosition(1, endY);
        // The names are rewritten on every call, replacing C/I/R.
        XLabel.GetComponent<TextLabel>().SetName("X");
        YLabel.GetComponent<TextLabel>().SetName("Y");
        ZLabel.GetComponent<TextLabel>().SetName("Z");

        // The label point is the fixed endpoint plus the nudge, rotated by the gizmo's rotation.
        // For example, endX gives (0.75,0,0), which becomes (1.5,0,0) at z scale 2, before
        // rotation.
        XLabel.GetComponent<TextLabel>().SetPoint(transform.rotation * (endX + Vector3.right * 0.05f) * target.lossyScale.z);
        YLabel.GetComponent<TextLabel>().SetPoint(transform.rotation * (endY + Vector3.up * 0.05f) * target.lossyScale.z);
        ZLabel.GetComponent<TextLabel>().SetPoint(transform.rotation * (endZ + Vector3.forward * 0.05f) * target.lossyScale.z);
    }

    void setRCIAxis()
    {

        /// Computing some data
        //Computing x in its correct form.
        //Computing y in its correct form.

        SatellitePropagator SC = target.GetComponent<SatellitePropagator>();

        /// Remember Z here is RIGHT/LEFT on the GS, and Y is forwards/backwards

        Vector3 Vel; 
        Vel.y = (float)SC.Velocity.z;
        Vel.z = (float)SC.Velocity.y;
        Vel.x = (float)SC.Velocity.x;

        // Only the names are set here; UpdateRCI, called right after in LateUpdate, sets the
        // geometry.
        XLabel.GetComponent<TextLabel>().SetName("C");
        YLabel.GetComponent<TextLabel>().SetName("I");
        ZLabel.GetComponent<TextLabel>().SetName("R");
    }

    void OnItemSelected()
    {
        // The setup below runs only when the camera's target differs from the cached one, so the
        // per-frame call is cheap.
        if (myCam.target != target)
        {
            target = myCam.target;

            if (target.GetComponent<SatellitePropagator>()) {
                TargettingCanvas.gameObject.SetActive(true);
            }

            // The target's world scale and rotation are copied once per selection.
            transform.localScale = target.lossyScale;
            transform.rotation = target.rotation;

            // Width tracks the target's x scale, so thickness stays proportional to the selected
            // object's size.
            lineX.startWidth = linWidth * target.lossyScale.x;
            lineX.endWidth = linWidth * target.lossyScale.x;
            lineY.startWidth = linWidth * target.lossyScale.x;
            lineY.endWidth = linWidth * target.lossyScale.x;
            lineZ.startWidth = linWidth * target.lossyScale.x;
            lineZ.endWidth = linWidth * target.lossyScale.x;
            
        }
    }

    void ShowLabel(bool show)
    {
        // Shows or hides only the labels; the lines are left as they are.
        XLabel.SetActive(show);
        YLabel.SetActive(show);
        ZLabel.SetActive(show);
    }

    public void Toggle(bool value)
    {
        // Labels and gizmo are switched together. While the gizmo is inactive, its LateUpdate
        // stops and the lines no longer follow the target.
        XLabel.SetActive(value);
        YLabel.SetActive(value);
        ZLabel.SetActive(value);
        gameObject.SetActive(value);
    }


}
