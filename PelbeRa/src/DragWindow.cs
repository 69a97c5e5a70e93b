/*
 * Moves this object by the mouse offset since BeginDrag, which must be called first to record the
 * starting positions.
 */
using UnityEngine;

public class DragWindow : MonoBehaviour {
    private Vector3 savedMousePos;
    private Vector3 initialPosition;

    public void BeginDrag() {
        savedMousePos = Input.mousePosition;
        initialPosition = transform.position;
    }

    public void DragTheWindow() {
        // While the pointer is off screen, or within 10 px of the right edge or 50 px of the top,
        // the window stays where it last was.
        if (Input.mousePosition.x > 0f) {
            if (Input.mousePosition.x < Screen.width - 10) {
                if (Input.mousePosition.y > 0f) {
                    if (Input.mousePosition.y < Screen.height - 50) {
                        transform.position = initialPosition + Input.mousePosition - savedMousePos;
                    }
                }
            }
        }
    }
}
