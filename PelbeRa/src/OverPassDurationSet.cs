/*
 * Keeps a query start date and a day, hour and minute length, and hands both ends to OverPassInfo
 * only when Confirm runs. Start must run before any button is pressed: it finds each field's label
 * and buttons by child index and wires every button to a stepping method. The start steppers all
 * shift one shared DateTime and redraw all five labels. The length steppers change one part of a
 * Duration and redraw only that part's label.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Vectrosity;
/// <summary>
/// Panel that edits a start date and a duration for a pass query. Confirm passes From and
/// From+duration to OverPassInfo.
/// </summary>
public class OverPassDurationSet : MonoBehaviour
{

    /// <summary>
    /// Receives both ends only in Confirm, so edits made without confirming never reach it.
    /// </summary>
    public OverPassInfo info;
    /// <summary>
    /// Each of these transforms must hold its label at child 0, the down button at child 1 and the
    /// up button at child 2, because Start reads them by index.
    /// </summary>
    public Transform FromYear;
    public Transform FromMonth;
    public Transform FromDay;
    public Transform FromHour;
    public Transform FromMinute;

    public Transform ToDay;
    public Transform ToHour;
    public Transform ToMinute;

    Text FromYearText;
    Text FromMonthText;
    Text FromDayText;
    Text FromHourText;
    Text FromMinuteText;

    Button FromYearUp;
    Button FromMonthUp;
    Button FromDayUp;
    Button FromHourUp;
    Button FromMinuteUp;

    Button FromYearDown;
    Button FromMonthDown;
    Button FromDayDown;
    Button FromHourDown;
    Button FromMinuteDown;

    Text ToDayText;
    Text ToHourText;
    Text ToMinuteText;

    Button ToDayUp;
    Button ToHourUp;
    Button ToMinuteUp;

    Button ToDayDown;
    Button ToHourDown;
    Button ToMinuteDown;

    /// <summary>
    /// Keeps the seconds and fractions taken from UtcNow in Start, since no label shows or resets
    /// them, so Confirm sends them on.
    /// </summary>
    DateTime FromDate;
    /// <summary>
    /// Defaults to 1 minute, so an unedited query is never zero length.
    /// </summary>
    Duration duration = new Duration(0, 0, 1);
    // Use this for initialization
    void Start()
    {
        // Starts at the real UTC clock, not the simulation time.
        FromDate = DateTime.UtcNow;

        // A prefab with its children in another order would bind the up and down steps to the
        // wrong buttons, or fail to find a Text.
        FromYearText = FromYear.GetChild(0).GetComponent<Text>();
        FromYearUp = FromYear.GetChild(2).GetComponent<Button>();
        FromYearDown = FromYear.GetChild(1).GetComponent<Button>();

        // Each listener holds its own step sign, so one stepping method serves both buttons.
        FromYearUp.onClick.AddListener(delegate () { AddFromYear(1); });
        FromYearDown.onClick.AddListener(delegate () { AddFromYear(-1); });

        FromMonthText = FromMonth.GetChild(0).GetComponent<Text>();
        FromMonthUp = FromMonth.GetChild(2).GetComponent<Button>();
        FromMonthDown = FromMonth.GetChild(1).GetComponent<Button>();

        FromMonthUp.onClick.AddListener(delegate () { AddFromMonth(1); });
        FromMonthDown.onClick.AddListener(delegate () { AddFromMonth(-1); });

        FromDayText = FromDay.GetChild(0).GetComponent<Text>();
        FromDayUp = FromDay.GetChild(2).GetComponent<Button>();
        FromDayDown = FromDay.GetChild(1).GetComponent<Button>();

        FromDayUp.onClick.AddListener(delegate () { AddFromDay(1); });
        FromDayDown.onClick.AddListener(delegate () { AddFromDay(-1); });

        FromHourText = FromHour.GetChild(0).GetComponent<Text>();
        FromHourUp = FromHour.GetChild(2).GetComponent<Button>();
        FromHourDown = FromHour.GetChild(1).GetComponent<Button>();

        FromHourUp.onClick.AddListener(delegate () { AddFromHour(1); });
        FromHourDown.onClick.AddListener(delegate () { AddFromHour(-1); });

        FromMinuteText = FromMinute.GetChild(0).GetComponent<Text>();
        FromMinuteUp = FromMinute.GetChild(2).GetComponent<Button>();
        FromMinuteDown = FromMinute.GetChild(1).GetComponent<Button>();

        FromMinuteUp.onClick.AddListener(delegate () { AddFromMinute(1); });
        FromMinuteDown.onClick.AddListener(delegate () { AddFromMinute(-1); });



        // Labels show plain integers with no zero padding, so 09:05 appears as 9 and 5.
        FromYearText.text = FromDate.Year.ToString();
        FromMonthText.text = FromDate.Month.ToString();
        FromDayText.text = FromDate.Day.ToString();
        FromHourText.text = FromDate.Hour.ToString();
        FromMinuteText.text = FromDate.Minute.ToString();


        ToDayText = ToDay.GetChild(0).GetComponent<Text>();
        ToDayUp = ToDay.GetChild(2).GetComponent<Button>();
        ToDayDown = ToDay.GetChild(1).GetComponent<Button>();

        ToDayUp.onClick.AddListener(delegate () { AddSetDay(1); });
        ToDayDown.onClick.AddListener(delegate () { AddSetDay(-1); });

        ToHourText = ToHour.GetChild(0).GetComponent<Text>();
        ToHourUp = ToHour.GetChild(2).GetComponent<Button>();
        ToHourDown = ToHour.GetChild(1).GetComponent<Button>();

        ToHourUp.onClick.AddListener(delegate () { AddSetHour(1); });
        ToHourDown.onClick.AddListener(delegate () { AddSetHour(-1); });

        ToMinuteText = ToMinute.GetChild(0).GetComponent<Text>();
        ToMinuteUp = ToMinute.GetChild(2).GetComponent<Button>();
        ToMinuteDown = ToMinute.GetChild(1).GetComponent<Button>();

        ToMinuteUp.onClick.AddListener(delegate () { AddSetMinute(1); });
        ToMinuteDown.onClick.AddListener(delegate () { AddSetMinute(-1); });


        // Shows 0, 0 and 1 from the default Duration, matching what Confirm would add.
        ToDayText.text = duration.days.ToString();
        ToHourText.text = duration.hours.ToString();
        ToMinuteText.text = duration.minutes.ToString();
    }


    /// <summary>
    /// Each field steps FromDate as a whole, so rolling over updates the other parts of the date.
    /// Every label is refreshed, so all of them show the date that Confirm sends.
    /// </summary>
    void AddFromYear(int value)
    {
        // AddYears moves 29 February to 28 February in a non-leap year, and it throws past year
        // 9999 or before year 1.
        FromDate = FromDate.AddYears(value);
        ShowFromDate();
    }

    void AddFromMonth(int value)
    {
        // AddMonths clamps the day, so 31 January plus one month gives 28 or 29 February, and
        // stepping back then lands on the 28th or 29th, not the 31st.
        FromDate = FromDate.AddMonths(value);
        ShowFromDate();
    }
    void AddFromDay(int value)
    {
        FromDate = FromDate.AddDays(value);
        ShowFromDate();
    }
    void AddFromHour(int value)
    {
        FromDate = FromDate.AddHours(value);
        ShowFromDate();
    }
    void AddFromMinute(int value)
    {
        FromDate = FromDate.AddMinutes(value);
        ShowFromDate();
    }

    void ShowFromDate()
    {
        FromYearText.text = FromDate.Year.ToString();
        FromMonthText.text = FromDate.Month.ToString();
        FromDayText.text = FromDate.Day.ToString();
        FromHourText.text = FromDate.Hour.ToString();
        FromMinuteText.text = FromDate.Minute.ToString();
    }

    void AddSetDay(int value)
    {
        // Decrement stops at 0 when the shown label reads 0, so no part of the duration goes
        // negative. There is no upper cap: hours may pass 23 and minutes may pass 59, and Confirm
        // adds them as given.
        if (value < 0 && int.Parse(ToDayText.text) == 0)
        {

        }
        else
        {
            duration.days += value;
            ToDayText.text = duration.days.ToString();
        }

    }
    void AddSetHour(int value)
    {
        // The guard reads the label, not the field, which works only because both are written
        // together just below.
        if (value < 0 && int.Parse(ToHourText.text) == 0)
        {

        }
        else
        {
            duration.hours += value;
            ToHourText.text = duration.hours.ToString();
        }

    }
    void AddSetMinute(int value)
    {
        if (value < 0 && int.Parse(ToMinuteText.text) == 0)
        {

        }
        else
        {
            // Minutes can climb past 59; 90 minutes adds an hour and a half when Confirm runs.
            duration.minutes += value;
            ToMinuteText.text = duration.minutes.ToString();
        }
        
    }
    public void Confirm()
    {
        // From is sent first, before To is worked out from the same FromDate.
        info.SetFromDate(FromDate);

        print(FromDate);

        // Days, hours and minutes are added one after another. For example, 1 day, 25 hours and 0
        // minutes ends 49 hours after From.
        DateTime To = FromDate;
        To = To.AddDays(duration.days);
        To = To.AddHours(duration.hours);
        To = To.AddMinutes(duration.minutes);

        print(To);
        info.SetToDate(To);
    }

    /// <summary>
    /// Held as a value type in a field, so the += steps in the setters change the stored value in
    /// place.
    /// </summary>
    struct Duration
    {
        public int days;
        public int hours;
        public int minutes;
        public Duration(int days, int hours, int minutes)
        {
            this.days = days;
            this.hours = hours;
            this.minutes = minutes;
        }

    }
}
