using UnityEngine;

public class RangeFan : MonoBehaviour
{
    public GameObject rangeFan;
    LineRenderer coneLine;
    GameObject mySpacecraft;

    // Range
    public Transform target;



    // Start is called before the first frame update
    void Start()
    {
        coneLine = gameObject.GetComponent<LineRenderer>();
    }

    void SetRange()
    {
    }

    void SetVisible()
    {
    }

    // Update is called once per frame
    void LateUpdate()
    {
        // Narrow to wide line makes a cone from the start point.
        coneLine.startWidth = 0f;
        coneLine.endWidth = 0.5f;
    }
}
