using UnityEngine;
using UnityEngine.UI;

public class PigiVersion : MonoBehaviour
{
    Text contentArea;

    // Start is called before the first frame update
    void Start()
    {
        contentArea = GetComponent<Text>();
        // Shows the version from the player settings.
        contentArea.text = Application.version;
    }
}
