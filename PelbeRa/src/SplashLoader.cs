/*
 * Plays a splash sequence while scene index 1 loads in the background. It fades the logo in and
 * out, fades the black overlay away, waits until loading reaches the ready point, fades the
 * overlay back in and only then activates the next scene. One coroutine, started in Start, drives
 * every step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class SplashLoader : MonoBehaviour {

    //Private properties
    private AsyncOperation async;
    private Image BlackOverlay;
    private RawImage SaberImage;
    private WaitForSeconds Delay = new WaitForSeconds(1f);
    private Color CanvasColor;

	// Use this for initialization
	void Start () {
        // Child order matters: the overlay and the logo must be the fourth and fifth children of
        // this object.
        BlackOverlay = transform.GetChild(3).GetComponent<Image>();
        SaberImage = transform.GetChild(4).GetComponent<RawImage>();
        CanvasColor = SaberImage.color;
        StartCoroutine(SceneLoader());
	}

    private IEnumerator SceneLoader()
    {
        async = SceneManager.LoadSceneAsync(1);
        // Holding activation keeps the scene from switching before the fades finish.
        async.allowSceneActivation = false;
        yield return Delay;
        //Fade in logo
        while(CanvasColor.a < 1)
        {
            CanvasColor.a += Time.deltaTime;
            SaberImage.color = CanvasColor;
            yield return null;
        }
        //Hold logo
        yield return Delay;
        //Fade out logo
        while(CanvasColor.a > 0)
        {
            // Halving deltaTime makes this fade last about two seconds, against one second for the
            // fade-in.
            CanvasColor.a -= Time.deltaTime / 2f;
            SaberImage.color = CanvasColor;
            yield return null;
        }
        //Fade out BlackOverlay
        CanvasColor = BlackOverlay.color;
        while(CanvasColor.a > 0)
        {
            CanvasColor.a -= Time.deltaTime / 2f;
            BlackOverlay.color = CanvasColor;
            yield return null;
        }
        //Prepare to load next scene
        while(!async.isDone)
        {
            // While activation is held, progress stops at 0.9 and isDone stays false, so this
            // check is what ends the wait.
            if(async.progress >= 0.9f)
                break;
            yield return null;
        }
        //Fade in BlackOverlay
        while(CanvasColor.a < 1)
        {
            CanvasColor.a += Time.deltaTime;
            BlackOverlay.color = CanvasColor;
            yield return null;
        }
        //Hold BlackOverlay
        yield return Delay;
        //Load next scene
        async.allowSceneActivation = true;
    }
}
