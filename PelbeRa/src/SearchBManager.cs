using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

/// <summary>
/// Lists the children of the AsteroidManager transform as buttons, adding one every 0.02 s, either
/// all of them or only those whose name starts with the search text.
/// </summary>
public class SearchBManager : MonoBehaviour
{
    public Transform ContentSearchPanel;
    public Scrollbar searchScroll; //the overall scroll bar for the content panel
    Transform allAsteroids;
    public Transform ButtonOfAsteroid; //button prefab with text input
    public InputField typedSearch; //the search bar itself
    public Button ShowAllButton;
    public Button ShowSearchButton;

    AsteroidManager Manager;
    /// <summary>
    /// The method that starts a listing sets this to true so any running listing breaks on its next
    /// check. The new coroutine waits 0.1 s, longer than the 0.02 s step, before setting it back to
    /// false.
    /// </summary>
    bool ForceExit; //force the button spooling to stop to start anew

    WaitForSeconds Wait = new WaitForSeconds(0.02f); //pause between adding to the content window
    WaitForSeconds WaitLong = new WaitForSeconds(0.1f); //pause between buttons clicked to allow exit of old coroutine

    // Start is called before the first frame update
    private void  Start()
    {
        Manager = AsteroidManager.Instance;
        allAsteroids = Manager.transform;

        ShowAllButton.onClick.AddListener(() => //listen to buttons here for pulling asteroids out
        {
            ShowIt();
        });

        ShowSearchButton.onClick.AddListener(() =>
        {
            MakeButtons();
        });
    }

    //a coroutine to populate a scrollable content panel steadily over time, useful for after the search cuts down the size of child count to iterate through
    public void MakeButtons() //spool opening the search bar back up with only inputted search terms from input field
    {
        ClearSearchField();

        ForceExit = true; //assert exit of the coroutine for showing all asteroid names in case it is still active
        StopAllCoroutines(); // a spool still waiting to start would otherwise run beside this one
        StartCoroutine(MakeButtonsSteadily()); //abruptly exits the pre-existing show-all ienumerator

    }

    public IEnumerator MakeButtonsSteadily() //spool up a coroutine that iterates through all asteroids and adds them if they contain what the user typed
    {
        yield return WaitLong; //wait for 0.1 seconds to make sure the preveiously opened coroutine actually leaves off, so this always opens
        ForceExit = false;

        // A non-matching child does not yield, so runs of misses are scanned within a single
        // frame.
        for (int i = 0; i < allAsteroids.childCount; i++)
        {
            string theAsteroidsName = allAsteroids.GetChild(i).name;
            if (ForceExit)
            {
                break;
            }
            // Matches a prefix only, not any substring. An empty search text matches every
            // asteroid.
            if (theAsteroidsName.StartsWith(typedSearch.text, System.StringComparison.OrdinalIgnoreCase)) //included the case insenitive command
            {
                AddToList(allAsteroids.GetChild(i));
                yield return Wait; //custom length defined above to give the add step time to move forward a step
            }
        }
    }

    public void ShowIt() //This starts the entire spooling process
    {
        ClearSearchField(); //call in the play - deletes all of the current member objects in the content panel (crucial in clearing up allocated memory after click panel loads and in swithcing between the two modes (by search, or by click))
        ForceExit = true; //its own spool of buttons buildup, aupports interability again by forcing the ending of the previous spool coroutine
        StopAllCoroutines(); // a spool still waiting to start would otherwise run beside this one
        StartCoroutine(ShowAll()); //so two coroutines cannot happen at once, only one accesses the content panel in terms of spooling at once for showing all
    }

    public IEnumerator ShowAll() //a method to show all of the asteroid instances when applicable
    {
        yield return WaitLong;
        ForceExit = false;

        for (int i = 0; i < allAsteroids.childCount; i++)
        {
            if (ForceExit)
            {
                break;
            }

            AddToList(allAsteroids.GetChild(i));
            yield return Wait;
        }
    }


    public void AddToList(Transform child) //universal method to convert a transform to a new button, called from both MakeButtonsSteadily and ShowAll
    {
        // Copied into a local so each listener keeps this asteroid's number. Every child must
        // carry an AsteroidBillboard.
        int index = child.GetComponent<AsteroidBillboard>().myNumber; //get the buttons number
        Transform newButton = Instantiate(ButtonOfAsteroid, ContentSearchPanel).transform; //initialize the asteroid button
        newButton.GetChild(0).GetComponent<Text>().text = child.name; //set the asteroids name to the buttons text

        Button newButtonb = newButton.GetComponent<Button>(); //necessary for buttons
        newButtonb.onClick.AddListener(() => //also allow it to be clickable for the ShowOrDelete method
        {
            Manager.ShowOrDelete(index); //call ShowOrDelete on the manager
        });
    }

    public void ClearSearchField() //clear the button field so it can be filled again
    {
        // Destroy is deferred to the end of the frame, so childCount stays constant during the
        // loop.
        for (int j = 0; j < ContentSearchPanel.childCount; j++) //make sure panel is clear
        {
            Destroy(ContentSearchPanel.GetChild(j).gameObject);
        }

        searchScroll.value = 1; //reset the vertical position of the scrollbar here to the top
    }

}
