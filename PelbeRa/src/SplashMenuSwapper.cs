/*
 * Switches between two screens held as the first and second child of this object. Awake hides the
 * second, Swap shows whichever is hidden and hides the other, and isQuickScreenActive reports
 * whether the second is showing.
 */
using UnityEngine;

public class SplashMenuSwapper : MonoBehaviour
{
    private GameObject loginScreen;
    private GameObject quickScreen;

    void Awake()
    {
        loginScreen = gameObject.transform.GetChild(0).gameObject;
        quickScreen = gameObject.transform.GetChild(1).gameObject;
        quickScreen.SetActive(false);
    }


    public void Swap()
    {
        if (quickScreen.activeSelf)
        {
            quickScreen.SetActive(false);
            loginScreen.SetActive(true);
        }

        else
        {
            quickScreen.SetActive(true);
            loginScreen.SetActive(false);
        }
    }

    public bool isQuickScreenActive()
    {
        return quickScreen.activeSelf;
    }
}
