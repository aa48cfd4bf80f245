/*
 * Holds four toggles assigned in the inspector. Start is empty, so the component adds no behavior
 * of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class MappingPairCheckBox : MonoBehaviour {

    public Toggle m1CheckBox;
    public Toggle m2CheckBox;
    public Toggle m3CheckBox;
    public Toggle m4CheckBox;

	// Use this for initialization
	public void Start () {
		
	}
}
