/*
 * On start, gets one label from LabelManager and pins it to this object as a green "Sun" label
 * with offset 1.7 and distance 0.
 */
using UnityEngine;

public class CreateTextLabel : MonoBehaviour {

	
	void Start () {
		GameObject label = LabelManager.Instance.Create();
        label.GetComponent<TextLabel>().SetTarget(transform);
        label.GetComponent<TextLabel>().SetName("Sun");
        label.GetComponent<TextLabel>().SetColor(Color.green);
        label.GetComponent<TextLabel>().SetOffset(1.7f);
        label.GetComponent<TextLabel>().SetDistance(0f);
	}

}
