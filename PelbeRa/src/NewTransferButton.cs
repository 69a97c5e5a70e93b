/*
 * Holds one transfer's texts, dates and state vectors; a click passes the dates and vectors to
 * script.DrawOrbit.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class NewTransferButton : MonoBehaviour
{
    public Text Departure;
    public Text Arrival;
    public Text StartDeltaV;
    public Text EndDeltaV;
    public DateTime Depart;
    public DateTime Arrive;
    public Hohmann script;
    public Vector3d Pos;
    public Vector3d Vel;

    public void Clicked()
    {
        script.DrawOrbit(Depart, Arrive, Pos, Vel);
    }
}
