/*
 * Tags a clickable object; the click handlers branch on its id string.
 */
using UnityEngine;

public class ButtonId : MonoBehaviour {
	public string who;
	public string id;
	public int idLevel;
}
