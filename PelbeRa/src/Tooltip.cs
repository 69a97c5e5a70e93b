/*
 * Holds a tooltip string on an object and has no methods.
 */
using UnityEngine;

public class Tooltip : MonoBehaviour
{
    public string toolTipText;
}
