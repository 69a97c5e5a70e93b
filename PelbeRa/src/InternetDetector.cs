/*
 * Pressing keypad minus starts checkInternetConnection. It requests a fixed web address, waits for
 * the reply, reports false on an error and true otherwise, then disposes the request; the callback
 * here prints one of two words.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class InternetDetector : MonoBehaviour
{
	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.KeypadMinus))
		{
			print("You used an EvtenoHyperShortcut™");
			StartCoroutine(checkInternetConnection(isConnected => {
				if (isConnected)
				{
					print("Yarp");
				}
				else
				{
					print("Narp");
				}
			}));
		}
	}

	public IEnumerator checkInternetConnection(Action<bool> action)
	{
		WWW www = new WWW("https://connectivity-check.example/");
		yield return www;
		if (www.error != null)
		{
			action(false);
		}
		else
		{
			action(true);
		}
		www.Dispose();
	}
}
