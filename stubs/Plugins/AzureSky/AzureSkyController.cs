// Stand-in for the AzureSky plug-in: the sky controller component whose elevation Data.cs drives.
using UnityEngine;

public class AzureSkyController : MonoBehaviour
{
    public float Azure_PrecomputedSkyElevation;
}
