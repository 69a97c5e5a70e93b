using UnityEngine;

public class ThinkingCircle : MonoBehaviour
{

    private RectTransform rectComponent;
    private float rotateSpeed = 600f;

    // Use this for initialization
    void Start()
    {
        rectComponent = GetComponent<RectTransform>();
    }

    // Update is called once per frame
    void Update()
    {
        // Turns 600 degrees per second whatever the frame rate; the negative angle turns it
        // clockwise on screen.
        rectComponent.Rotate(0f, 0f, -rotateSpeed * Time.deltaTime);
    }
}
