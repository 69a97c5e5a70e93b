using UnityEngine;
using UnityEngine.UI;

public class UIAlphaMask : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        // reduces the threshold from 1f allowing transparents
        GetComponent<Image>().alphaHitTestMinimumThreshold = 0.1f;
    }
}
