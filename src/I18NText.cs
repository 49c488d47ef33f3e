/*
 * Sets the attached Text to the string that GameData returns for Key, once at Start.
 */
using UnityEngine;
using UnityEngine.UI;
[RequireComponent(typeof (Text))]
public class I18NText : MonoBehaviour {
    public string Key;
	// Use this for initialization
	void Start () {
        GetComponent<Text>().text = GameData.getText(Key);
    }
}
