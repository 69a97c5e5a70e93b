/*
 * Each Escape press flips the active state of this object's first child.
 */
using UnityEngine;
using UnityEngine.UI;

public class SplashQuit : MonoBehaviour
{
    public GameObject swapMe;
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            transform.GetChild(0).gameObject.SetActive(!transform.GetChild(0).gameObject.activeSelf);
        }
    }
}
