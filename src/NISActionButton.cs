/*
 * Holds the data behind one button in the action menu: NISActionList fills in the label, action,
 * source and reciever, and reads them back when the button is clicked.
 */
using UnityEngine;

public class NISActionButton : MonoBehaviour {

	public TextMesh label;
	public Renderer background;
	public Renderer buttonDownBackground;
	public NISAction action;
    public NISObject reciever;
    public NISObject source;

}
