/*
 * Spins this UI element clockwise about its z axis at 150 degrees per second.
 */
using UnityEngine;
 
public class LoadingCircle : MonoBehaviour
{
    private RectTransform rectComponent;
    private float rotateSpeed = 150f;
 
    void Start()
    {
        rectComponent = GetComponent<RectTransform>();
    }
 
    void Update()
    {
        rectComponent.Rotate(0f, 0f, -rotateSpeed * Time.deltaTime);
    }
}
