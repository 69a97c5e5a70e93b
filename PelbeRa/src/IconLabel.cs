/*
 * Each LateUpdate, moves this RectTransform's anchors to the target's viewport position so the
 * label follows a world object.
 */
using UnityEngine;

public class IconLabel : MonoBehaviour
{

    RectTransform canvas;
    public Transform target;
    Vector3 pos;

    void Awake()
    {
        canvas = GetComponent<RectTransform>();// gets the canvas reference
    }

    public void SetTarget(Transform obj)
    {
        target = obj;
        canvas.localPosition = Vector3.zero;
    }

    void LateUpdate()
    {
        // A missing target sends the anchors to (-10,-10), well outside the 0 to 1 viewport.
        if (target == null)
        {
            canvas.anchorMax = new Vector2(-10, -10);
            canvas.anchorMin = new Vector2(-10, -10);
            Debug.Log("No target for label" + gameObject.name);
            return;
        }
        pos = Camera.main.WorldToViewportPoint(target.position);

        // A z of 0 or below means the target is behind the camera, so the label is hidden.
        if (pos.z > 0)
        {
            canvas.anchorMax = pos;// sets the anchors to where the pointer is on the screen
            canvas.anchorMin = pos;
        }
        else
        {
            canvas.anchorMax = new Vector2(-10, -10);
            canvas.anchorMin = new Vector2(-10, -10);
        }

    }

}
