/*
 * Keeps a UI text label over a world-space target. Each UpdatePos call projects the target plus an
 * offset to screen space. The label is parked at Out when the camera is beyond the distance limit
 * or the point lies behind the camera. Setters configure the text, colour, offset and target, and
 * SetTarget wires a click on the label to retarget the main camera's CameraControl.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TextLabel : MonoBehaviour
{
    private RectTransform labelRect;
    public Transform target;
    /// <summary>
    /// Out is the screen position used to hide a label, 100 units below the bottom edge.
    /// </summary>
    private Vector3 offset = Vector3.zero,Out = new Vector3(0,-100,-10);
    private Vector3 pos;
    private Camera cam;
    private Transform camT;
    private Text Label;
    private Button button;
	private bool Followpoint;
    private float distance = 1000f;

	private void Awake () 
    {
        labelRect = GetComponent<RectTransform>();
        Label = GetComponent<Text>();
        button = GetComponent<Button>();
        cam = Camera.main;
        camT = cam.transform;

		if (target!=null) {
			// The label rises by a fraction of the target's height; for example, a y scale of 3.4
			// gives an offset of 2.
			offset.y = (target.lossyScale.y/1.7f);
		}
		
	}
	
    public void SetPoint(Vector3 point)
    {
        offset = point;
        Followpoint = true;
    }

    public void SetColor(Color col)
    {
        Label.color = col;
    }
    public void SetName(string name)
    {
        Label.text = name;
        // Width grows by 10 per character plus one spare, so "Mars" gives a 50x30 rect.
        labelRect.sizeDelta = new Vector2((Label.text.Length+1)*10,30);
        labelRect.localScale = Vector3.one*1f;
    }

    public void SetOffset(float divisor)
    {
        offset.y = (target.lossyScale.y/divisor);
    }

    public void SetDistance(float value)
    {
        distance = value;
    }

    public void SetTarget(Transform obj)
    {

        target = obj;
        offset.y = (obj.lossyScale.y / 1.7f);
        labelRect.localPosition = Vector3.zero;
        // Earlier listeners go, so a click retargets the camera once.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(() =>
        {

            // The lambda reads the target field when the click happens, not when the listener is
            // added.
            cam.GetComponent<CameraControl>().SetTarget(target);

        });
    }

    public void UpdatePos()
    {

		if (target ==null)
        {

            Debug.Log("No target for label" + gameObject.name);
            return;
        }
        if (Followpoint)
        {
            // With Followpoint set, the offset uses world axes. Otherwise it is rotated by the
            // camera, so a y offset always points up on screen.
            pos = cam.WorldToScreenPoint(target.position + offset);
        }
        else
        {
            pos = cam.WorldToScreenPoint(target.position + camT.rotation * offset);
        }

		// A distance of zero or less turns off distance-based hiding.
		if (distance > 0 && Vector3.Distance (camT.position,target.position) > distance)
        {
            labelRect.position = Out;
            return;
        }

		// A negative z means the point is behind the camera, where the projection would otherwise
		// mirror it onto the screen.
		if (pos.z < 0){
            labelRect.position=Out;
        }
        else
        {
            // Setting z to zero keeps the label on the canvas plane.
            pos.z = 0;
            labelRect.position=pos;
        }
	}
}
