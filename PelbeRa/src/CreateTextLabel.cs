using UnityEngine;

/// <summary>
/// At startup, gives the object it is attached to a green "Sun" label.
/// </summary>
public class CreateTextLabel : MonoBehaviour {

	
	void Start () {
		GameObject sun = LabelManager.Instance.Create();
        sun.GetComponent<TextLabel>().SetTarget(transform);
        sun.GetComponent<TextLabel>().SetName("Sun");
        sun.GetComponent<TextLabel>().SetColor(Color.green);
        sun.GetComponent<TextLabel>().SetOffset(1.7f);
        sun.GetComponent<TextLabel>().SetDistance(0f);
	}

}
