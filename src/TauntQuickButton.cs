/*
 * On start, makes this object's button open the store on its Taunts tab.
 */
using UnityEngine;
using UnityEngine.UI;

public class TauntQuickButton : MonoBehaviour {

	// Use this for initialization
	void Start () {
		gameObject.GetComponent<Button> ().onClick.AddListener (() => 
		{ 
			Store.Instance.Show(false, MenuTab.Taunts);
		} );
	}
	
}
