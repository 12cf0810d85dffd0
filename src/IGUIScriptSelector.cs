/*
 * Draws a script picker; returns the chosen script and updates the method name by reference.
 */
using UnityEngine;

public interface IGUIScriptSelector
{
	MonoBehaviour DrawScriptSelection( MonoBehaviour script, ref string method );
}
