using UnityEngine;

/// <summary>
/// IRadioButton interface.  Implemented by UI elements that want
/// to act as radio buttons.
/// </summary>
public interface IRadioButton
{
	/// <summary>
	/// Get/Set whether or not the radio button is selected.
	/// </summary>
	bool Value { get; set; }
	
	/// <summary>
	/// Get/Set the group name of this radio button.
	/// </summary>
	string name { get; set; }
}
