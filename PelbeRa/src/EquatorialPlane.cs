using UnityEngine;

/// <summary>
/// Equatorial ring around the selected satellite, rebuilt whenever the camera target changes.
/// </summary>
public class EquatorialPlane : MonoBehaviour {

    CameraControl myCam;
    public Transform target;

    float scaleVal = 1.15f;

    void Start() {

        myCam = Camera.main.GetComponent<CameraControl>();
        // The plane starts hidden, so LateUpdate runs only after something shows it.
        transform.gameObject.SetActive(false);
    }

    void LateUpdate() {
        OnItemSelected(); /// this is used in order to be refreshed when a new sattelite is selected
        transform.position = target.position;
    }

    void OnItemSelected() {
        if (myCam.target != target) {
            target = myCam.target;
            // Scaled to 1.15 times the target and kept flat in the world XZ plane.
            transform.localScale = target.lossyScale * scaleVal;
            transform.position = target.position;
            transform.rotation = Quaternion.Euler(90, 0, 0);
        }
    }
}
