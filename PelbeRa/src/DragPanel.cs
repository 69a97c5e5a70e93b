/*
 * Lets a UI panel be dragged by this handle. On each left-button press, Update raycasts the canvas
 * and arms the drag only if this exact object was hit. OnPointerDown then brings the panel to the
 * front and records where on it the press landed, and OnDrag keeps that point under the clamped
 * pointer. Unless the override fields are set, the handle's parent is the panel and its
 * grandparent is the canvas.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using UnityEngine.UI;

public class DragPanel : MonoBehaviour, IPointerDownHandler, IDragHandler {

    private Vector2 pointerOffset;

    public RectTransform canvasRectTransformOverride;
    private RectTransform canvasRectTransform;
    public RectTransform panelRectTransformOverride;
    private RectTransform panelRectTransform;

    /// <summary>
    /// True when the last press missed this object, which blocks both pointer handlers.
    /// </summary>
    private bool ignore;

    private EventSystem theEventSystem;
    private PointerEventData data;
    List<RaycastResult> results = new List<RaycastResult>();

    void Start() {
        theEventSystem = EventSystem.current;

        data = new PointerEventData(theEventSystem);

        if (canvasRectTransformOverride) {
            canvasRectTransform = canvasRectTransformOverride;
        } else {
            canvasRectTransform = transform.parent.parent.GetComponent<RectTransform>();
        }

        if (panelRectTransformOverride) {
            panelRectTransform = panelRectTransformOverride;
        } else {
            panelRectTransform = transform.parent.GetComponent<RectTransform>();
        }
    }

    void Update() {
        if (Input.GetMouseButtonDown(0)) {
            data.position = Input.mousePosition;
            // Raycast adds to results without clearing it, so the hits of earlier presses are
            // cleared first.
            results.Clear();
            // Needs a GraphicRaycaster on the canvas object. Only this object itself counts as a
            // hit, not its children.
            canvasRectTransform.GetComponent<GraphicRaycaster>().Raycast(data, results);

            ignore = true;
            for (int x = 0; x < results.Count; x++) {
                if (results[x].gameObject == gameObject) {
                    ignore = false;
                    break;
                }
            }
        }

        // Cleared on release so that later pointer events are not blocked.
        if (Input.GetMouseButtonUp(0) && ignore == true) {
            ignore = false;
        }
    }

    public void OnPointerDown(PointerEventData data) {
        if (ignore == false) {
            panelRectTransform.SetAsLastSibling();
            // Offset of the press from the panel pivot, in panel space. OnDrag subtracts it so the
            // panel does not jump to the pointer.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(panelRectTransform, data.position, data.pressEventCamera, out pointerOffset);
        }
    }

    public void OnDrag(PointerEventData data) {
        if (panelRectTransform == null || ignore == true) {
            return;
        }

        Vector2 pointerPosition = ClampToWindow(data);
        Vector2 localPointerPosition;
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRectTransform, pointerPosition, data.pressEventCamera, out localPointerPosition)) {
            panelRectTransform.localPosition = localPointerPosition - pointerOffset;
        }
    }

    private Vector2 ClampVector;
    Vector2 ClampToWindow(PointerEventData data) {
        // Keeps the pointer at least 30 pixels inside each screen edge so the panel stays
        // reachable, e.g. x = 1910 on a 1920-wide screen becomes 1890.
        ClampVector.x = Mathf.Clamp(data.position.x, 30, Screen.width - 30);
        ClampVector.y = Mathf.Clamp(data.position.y, 30, Screen.height - 30);

        return ClampVector;
    }
}
