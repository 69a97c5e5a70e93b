/*
 * Holds six named series of double values, each a settable list property, for serialization or
 * JSON deserialization.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[Serializable]
public class LongForm
{
    public List<double> YAxis { get; set; }
    public List<double> Heater { get; set; }
    public List<double> LastSun { get; set; }
    public List<double> ExternalLines { get; set; }
    public List<double> LastSunSub { get; set; }
    public List<double> MagSensor { get; set; }
}
