using UnityEngine;
using UnityEngine.UI;

using System;

/// <summary>
/// Timeline marker for one pass that slides across its parent window as time runs and hides outside
/// it.
/// </summary>
public class OverPassPoint : MonoBehaviour
{
    // Start and End times
    public DateTime AOS;
    public DateTime LOS;

    // Julian time class
    JulianDate _JD;

    // UI
    RectTransform RangeWindow;
    RectTransform canvas;

    // PointIcon
    Image Icon;

    // Local Variables
    Vector2 Size = Vector2.zero;
    Vector3 Pos = Vector3.zero;

    // Refresh rate control
    DateTime redrawAfter;
    DateTime redrawBefore;

    // JD AOS or LOS Time
    double ATime;
    double LTime;

    /// <summary>
    /// Offset in days added to the elapsed time, so the marker enters the window half a day before
    /// AOS.
    /// </summary>
    const float leadDays = 0.5f;

    // Colours
    Color col;

    // Start is called before the first frame update
    void Start()
    {
        // Setting up refrences
        _JD = JulianDate.Instance;
        RangeWindow = transform.parent.GetComponent<RectTransform>();
        canvas = GetComponent<RectTransform>();
        Icon = GetComponent<Image>();
        col = Icon.color;

        // Local variables
        ATime = (_JD.TimeNow() - AOS).TotalDays + leadDays;
        LTime = (_JD.TimeNow() - LOS).TotalDays + leadDays;
        Size.y = 27f;
        Size.x = ((float)(LOS - AOS).TotalMinutes + 0.00069444446f) * 1.09375f;

        // Lower resolution end - Arbitrary
        if(Size.x < 2)
        {
            Size.x = 2;
        }

        canvas.sizeDelta = Size;

        // Calculating Time here
        redrawAfter = _JD.TimeNow();
        redrawBefore = _JD.TimeNow();
    }

    void Update()
    {
        // Calculating Time here
        ATime = (_JD.TimeNow() - AOS).TotalDays + leadDays;

        // Moves the marker only when time leaves a ±30 s band around the last move, in either
        // direction, so scrubbing backwards also refreshes.
        if (_JD.TimeNow() > redrawAfter)
        {
            MovePoint();
        }
        else if (_JD.TimeNow() < redrawBefore)
        {
            MovePoint();
        }
    }

    // Moves the Pass AOS & LOS Point left to right
    void MovePoint()
    {
        // Recalculation Time
        redrawAfter = _JD.TimeNow().AddSeconds(30);
        redrawBefore = _JD.TimeNow().AddSeconds(-30);

        // Is Expired?
        if(ATime > 1)
        {
            // [hide]
            col.a = 0;
            Icon.color = col;

            if (ATime > 1.5)
            {
                Destroy(gameObject);
            }
        }
        else if (ATime < 0)
        {
            // [hide]
            col.a = 0;
            Icon.color = col;

            // Destroyed once more than half a day before the window start.
            if (ATime < -leadDays)
            {
                Destroy(gameObject);
            }
        }
        else
        {
            // [show]
            col.a = 1;
            Icon.color = col;
        }

        // Set position
        Pos.x = Mathf.Lerp(RangeWindow.rect.xMax, RangeWindow.rect.xMin, (float)ATime);
        canvas.localPosition = Pos;
    }
}
