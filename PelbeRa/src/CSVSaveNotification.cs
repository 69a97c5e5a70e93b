using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class CSVSaveNotification : MonoBehaviour
{
    /// <summary>
    /// Shows the path at full white, then fades out and deactivates itself. The caller has to
    /// activate the object first, because StartCoroutine fails on an inactive object.
    /// </summary>
    public void Display(string dir)
    {
        GetComponent<Text>().text = "Saved to " + dir;
        GetComponent<Text>().color = Color.white;
        // A fade still running for an earlier message is stopped, so it cannot hide this one.
        StopAllCoroutines();
        StartCoroutine(Fadeout());
    }

    /// <summary>
    /// Holds for one second, then fades alpha from 1 to 0 over about one second, measured in frame
    /// time.
    /// </summary>
    IEnumerator Fadeout()
    {
        yield return new WaitForSeconds(1);
        var myText = GetComponent<Text>();
        float t = 0;
        while (t < 1)
        {
            myText.color = Color.Lerp(Color.white, new Color(1, 1, 1, 0), t);
            t += Time.deltaTime;
            yield return null;
        }
        // The fade ends disabled, so the next Display needs SetActive(true) again.
        gameObject.SetActive(false);
    }
}
