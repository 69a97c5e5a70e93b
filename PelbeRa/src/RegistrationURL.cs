/*
 * Opens a fixed sign-up web page in the default browser when urlLinkOrWeb is called.
 */
using UnityEngine;

public class RegistrationURL : MonoBehaviour
{
    string URL = "http://registration.example/account/#/signup";

    public void urlLinkOrWeb()
    {
        Application.OpenURL(URL);
    }
}
