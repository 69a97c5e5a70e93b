/*
 * Shows a test step as a named checklist entry. On Start the child label takes the object's name,
 * and Resolve or Reset swap the Image sprite between the passed, failed and untested sprites.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChecklistItem : MonoBehaviour
{
    public Sprite untestedSprite;
    public Sprite passedTestSprite;
    public Sprite failedTestSprite;

    private void Start()
    {
        GetComponentInChildren<Text>().text = gameObject.name;
    }

    public void Resolve(bool success)
    {
        if (success)
        {
            GetComponent<Image>().sprite = passedTestSprite;

        }
        else
        {
            GetComponent<Image>().sprite = failedTestSprite;
        }
    }

    public void Reset()
    {
        GetComponent<Image>().sprite = untestedSprite;
    }
}
