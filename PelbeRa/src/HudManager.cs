/*
 * Runs the HUD: Escape toggles the quit panel, the info box shows either orbital elements or
 * ground coordinates, and hover tooltips appear once the cursor rests. Start must run before
 * SetInfo or UpdateInfo, because it fetches the info box's Text children. Update counts how long
 * the cursor stays still. After a second it raycasts once, trying UI first and physics only when
 * no UI is hit, and CreateTooltip places and sizes the box. Moving the cursor hides the tooltip
 * and re-arms the raycast.
 */
using System.Collections.Generic;
using OrbitTools;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HudManager : MonoBehaviour
{
    public Canvas[] canvas;
    public GameObject[] AddEntityCanvas;

    public Toggle Info;
    public Text tooltipTextField;
    public Image tooltipBox;
    public Button trashButton;
    public Transform InfoBox;

    private Text Name;
    private Text Elements;
    private Text Values;
    private string[] ElementString = new string[2];

    public GameObject Quit;
    
    private ToggleGroup allToggles;
    
    private float tooltipTimer;
    private Vector2[] BoxBoundsMin = new Vector2[2];
    private Vector2[] BoxBoundsMax = new Vector2[2];
    private bool rayCasted;

    private CharacterInfo characterInfo = new CharacterInfo();
    private Vector3 previousCursorPosition = Vector3.zero;
    private List<RaycastResult> uiResults = new List<RaycastResult>();


    // Use this for initialization
    void Start()
    {
        allToggles = GetComponent<ToggleGroup>();


        // InfoBox children are read by position: the name text first, then the element labels,
        // then the values.
        Name = InfoBox.GetChild(0).GetComponent<Text>();
        Elements = InfoBox.GetChild(1).GetComponent<Text>();
        Values = InfoBox.GetChild(2).GetComponent<Text>();

        // Index 0 holds the seven orbital element labels and index 1 the three ground labels;
        // SetInfo uses the same index to pick the box bounds.
        ElementString[0] = "Semi Major Axis \n \nInclination  \n \nEccentricity  \n \nArg.Perigee  \n \nRAAN  \n \nTrue Anomoly  \n \nOrbit Period  \n \n";
        ElementString[1] = "Latitude \n \nLongitude \n \nElevation \n \n";

        // Layout 0 is 270 units tall (-360 to -90) and layout 1 is 130 units tall (-220 to -90),
        // matching their seven and three label rows.
        BoxBoundsMin[0] = new Vector2(50, -360);
        BoxBoundsMax[0] = new Vector2(270, -90);
        BoxBoundsMin[1] = new Vector2(50, -220);
        BoxBoundsMax[1] = new Vector2(270, -90);
    }

    public void SetVisible(bool OnOff)
    {
        Info.isOn = OnOff;
        Info.interactable = OnOff;
    }

    /// <summary>
    /// index must be 0 or 1, since it indexes both ElementString and the bounds arrays.
    /// </summary>
    public void SetInfo(string name, int index, string value)
    {
        Name.text = name;
        Values.text = value;
        Elements.text = ElementString[index];

        InfoBox.GetComponent<RectTransform>().offsetMin = BoxBoundsMin[index];
        InfoBox.GetComponent<RectTransform>().offsetMax = BoxBoundsMax[index];
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Quit.SetActive(!Quit.activeSelf);
        }


        // Uses exact position equality, so even a one-pixel move resets the timer.
        if (Input.mousePosition == previousCursorPosition)
        {
            tooltipTimer += Time.deltaTime;
            // rayCasted limits this to one raycast per pause: if the cursor stays still for 3
            // seconds, it casts once at the first frame past 1 second.
            if (tooltipTimer > 1 && rayCasted == false)
            {
                var pointerData = new PointerEventData(EventSystem.current) {position = Input.mousePosition};

                EventSystem.current.RaycastAll(pointerData, uiResults);
                if (uiResults.Count > 0)
                {
                    // Only the topmost UI hit is checked; if it has no Tooltip, no physics raycast
                    // is tried either.
                    if (uiResults[0].gameObject.GetComponent<Tooltip>())
                    {
                        CreateTooltip(uiResults[0].gameObject);
                    }
                }
                else //Cast a spacebased raycast
                {
                    var ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                    RaycastHit hit;
                    if (Physics.Raycast(ray, out hit))
                    {
                        if (hit.transform.gameObject.GetComponent<Tooltip>())
                            CreateTooltip(hit.transform.gameObject);

                    }
                }
                rayCasted = true;
            }
        }
        else
        {
            // Moving the cursor restarts the wait and hides any tooltip that is showing.
            previousCursorPosition = Input.mousePosition;
            tooltipTimer = 0;
            tooltipBox.gameObject.SetActive(false);
            tooltipTextField.gameObject.SetActive(false);
            rayCasted = false;
        }
    }

    public void UpdateInfo(string value)
    {
        Values.text = value;
    }

    public void NewSelection()
    {
        // Turns off every toggle in the group and hides all add-entity canvases.
        allToggles.SetAllTogglesOff();
        for (int i = 0; i < AddEntityCanvas.Length; i++)
        {
            AddEntityCanvas[i].SetActive(false);
        }
    }

    void CreateTooltip(GameObject subject)
    {


        if (!subject.GetComponent<Tooltip>())
        {
            print("The only objects passed into this function should be guarenteed to have a tooltip attached");
            return;
        }

        tooltipBox.gameObject.SetActive(true);
        tooltipTextField.gameObject.SetActive(true);

        tooltipTextField.text = string.Empty;

        // On the left half of the screen, the box sits right of the cursor. On the right half, the
        // text is right-aligned and the box is turned 180 degrees about Y, which mirrors the
        // arrow.
        if (Input.mousePosition.x < Screen.width / 2)
        {
            tooltipTextField.alignment = TextAnchor.UpperLeft;

            var boxPosition = new Vector3(40f, 15f, 0f);
            tooltipBox.transform.rotation = Quaternion.Euler(0, 0, 0);//rotation for arrow
            var directionOffsetValue = 1;

            tooltipTextField.text = subject.GetComponent<Tooltip>().toolTipText;
            tooltipTextField.transform.position = Input.mousePosition + boxPosition;
            // Sets the box 10 units opposite the offset direction: left of the text in this branch
            // and right of it in the other.
            tooltipBox.transform.position = tooltipTextField.transform.position + new Vector3(10 * -directionOffsetValue, 0f, 0f);
            // Width is the measured text width plus 20 units of padding; the height is kept.
            tooltipBox.rectTransform.sizeDelta = new Vector2(CalculateLengthOfTooltip(tooltipTextField.text) + 20, tooltipBox.rectTransform.sizeDelta.y);
        }
        else
        {
            tooltipTextField.alignment = TextAnchor.UpperRight;

            var boxPosition = new Vector3(0f, 15f, 0f);
            tooltipBox.transform.rotation = Quaternion.Euler(0, 180, 0);
            var directionOffsetValue = -1;

            tooltipTextField.text = subject.GetComponent<Tooltip>().toolTipText;
            tooltipTextField.transform.position = Input.mousePosition + boxPosition;
            tooltipBox.transform.position = tooltipTextField.transform.position + new Vector3(10 * -directionOffsetValue, 0f, 0f);
            tooltipBox.rectTransform.sizeDelta = new Vector2(CalculateLengthOfTooltip(tooltipTextField.text) + 20, tooltipBox.rectTransform.sizeDelta.y);
        }
    }

    /// <summary>
    /// Returns the text width by adding each glyph's advance at the text's font size. Glyphs are
    /// requested first so the character info can be read.
    /// </summary>
    int CalculateLengthOfTooltip(string message)
    {
        var totalLength = 0;
        var font = tooltipTextField.font;
        font.RequestCharactersInTexture(message, tooltipTextField.fontSize, FontStyle.Normal);

        var characters = message.ToCharArray();

        for (var i = 0; i < characters.Length; i++)
        {
            // Reuses the characterInfo field for each glyph instead of allocating a new one.
            font.GetCharacterInfo(characters[i], out characterInfo, tooltipTextField.fontSize);
            totalLength += characterInfo.advance;
        }

        return totalLength;
    }

}
