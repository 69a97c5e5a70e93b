using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Requirements: EventSystem in the scene
/// Pressing the tab key will move you from one selectlable object down to another
/// Use "Holding shift and pressing the tab keys" to go from one selectable up to another
/// Adding objects to order selectable will add them to the selectables created
/// </summary>
public class UITabNavigator : MonoBehaviour
{

    public List<Selectable> m_orderedSelectables = new List<Selectable>();
    private EventSystem Esystem;
    // Use this for initialization

    void Start()
    {
        Esystem = EventSystem.current;
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            HandleHotkeySelect(Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift));
        }
    }

    /// <summary>
    /// Moves focus along m_orderedSelectables, wrapping at both ends.
    /// </summary>
    void HandleHotkeySelect(bool isNavigateBackward)
    {
        GameObject selectedObject = Esystem.currentSelectedGameObject;
        if (selectedObject != null && selectedObject.activeInHierarchy)
        {
            Selectable selectable = selectedObject.GetComponent<Selectable>();
            if (selectable != null)
            {
                // IndexOf gives -1 for a selectable not in the list; going forward that selects
                // the first entry, and going back the last.
                int currentSelectableIndex = m_orderedSelectables.IndexOf(selectable);
                Selectable selectableToSelect = FindNextSelectable(currentSelectableIndex, isNavigateBackward);
                if (selectableToSelect != null)
                {
                    selectableToSelect.Select();
                }
            }
            else
            {
                // Also used when nothing usable is selected, so Tab starts at the top of the list.
                SelectFirstSelectable();
            }
        }
        else
        {
            SelectFirstSelectable();
        }
    }

    void SelectFirstSelectable()
    {
        if (m_orderedSelectables != null && m_orderedSelectables.Count > 0)
        {
            Selectable selectableToSelect = m_orderedSelectables[0];
            selectableToSelect.Select();
        }
    }

    Selectable FindNextSelectable(int currentSelectableIndex, bool isNavigateBackward)
    {
        Selectable nextSelectable = null;
        int numSelectables = m_orderedSelectables.Count;
        // With one selectable or none, null is returned and focus stays where it is.
        if (numSelectables > 1)
        {
            if (isNavigateBackward)
            {
                // Index zero, or -1 when the item is not found, wraps round to the last entry.
                if (currentSelectableIndex <= 0)
                {
                    nextSelectable = m_orderedSelectables[numSelectables - 1];
                }
                else
                {
                    nextSelectable = m_orderedSelectables[currentSelectableIndex - 1];
                }
            }
            else
            {
                if (currentSelectableIndex == numSelectables - 1)
                {
                    nextSelectable = m_orderedSelectables[0];
                }
                else
                {
                    nextSelectable = m_orderedSelectables[currentSelectableIndex + 1];
                }
            }
        }

        return nextSelectable;
    }
}
