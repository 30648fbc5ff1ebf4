/*
 * Each time the attached grid repositions, its cell height becomes screen height divided by its
 * transform count, itself included.
 */
using UnityEngine;

public class PriviNexSB : MonoBehaviour {

	void Awake () {
		UIGrid grid = GetComponent<UIGrid>();
		grid.onReposition += () => {
			int count = GetComponentsInChildren<Transform>().Length;
			Debug.LogError("----> " + Screen.height + " <> " + count);
			grid.cellHeight = Screen.height / count;
			grid.repositionNow = true;
		};
	}
	
}// End of class: PriviNexSB
