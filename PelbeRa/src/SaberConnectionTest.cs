/*
 * Polls the Connection URL every three seconds and shows the outcome in this object's Text and in
 * the Image on its first child. On a request error it shows the bad message and sprite and enables
 * all of the image's children, otherwise the good ones with those children disabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SaberConnectionTest : MonoBehaviour {

    Image IconImage;

    public Sprite saberGoodSprite;
    public Sprite saberBadSprite;
    public string saberGood;
    public string saberBad;
    private Text contentArea;

    public string Connection;
  


    private void Start()
    {
        contentArea = GetComponent<Text>();
        IconImage = transform.GetChild(0).GetComponent<Image>();
        StartCoroutine(checkInternetConnection());

    }

    /// <summary>
    /// One WaitForSeconds is reused for every wait.
    /// </summary>
    private WaitForSeconds checkdelay = new WaitForSeconds(3f);
    IEnumerator checkInternetConnection()
    {
        WWW www = new WWW(Connection);
        yield return www;
        if (www.error != null)
        {
            contentArea.text = saberBad;
            IconImage.sprite = saberBadSprite;
            for (int i = 0; i < IconImage.transform.childCount; i++)
            {
                IconImage.transform.GetChild(i).gameObject.SetActive(true);
            }
        }
        else
        {
            contentArea.text = saberGood;
            IconImage.sprite = saberGoodSprite;
            for (int i = 0; i < IconImage.transform.childCount; i++)
            {
                IconImage.transform.GetChild(i).gameObject.SetActive(false);
            }
        }
        www.Dispose();
        yield return checkdelay;

        // Each run starts a fresh coroutine and then ends, so polls never overlap.
        StartCoroutine(checkInternetConnection());
    }

}
