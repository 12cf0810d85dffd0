using UnityEngine;

/// <summary>
/// Fires when a UI control changes value.
/// </summary>
public delegate void EZValueChangedDelegate( IUIObject obj );
