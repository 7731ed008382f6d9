using UnityEngine;
using UnityEngine.UI;

public class LocalizedText : MonoBehaviour {
	
	public string textID;
    
	// Use this for initialization
	void Start () {
		TextManager textManager = TextManager.GetInstance();
		// An empty id leaves the Text component's designer-set text in place.
		if(textID != string.Empty) {
			Text text = this.GetComponent<Text>();
			text.text = textManager.GetText(textID);
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
