// Stand-in for the UI library's controls: buttons and text fields that receive pointer input through OnInput.
using UnityEngine;

public interface IUIObject
{
}

public interface IKeyFocusable
{
}

public interface IEZDragDrop
{
}

// Named by src's drag-and-drop delegate; nothing reads its contents.
public struct EZDragDropParams
{
}

public class AutoSpriteControlBase : AutoSpriteBase, IUIObject
{
	// The library's input manager calls this with PRESS, then RELEASE and TAP for a tap.
	public virtual void OnInput(ref POINTER_INFO ptr)
	{
	}
}

public class UIButton : AutoSpriteControlBase
{
	protected virtual void OnDisable()
	{
	}
}

public class UITextField : AutoSpriteControlBase, IKeyFocusable
{
	private string text = "";

	public string Text
	{
		get { return text; }
		set { text = value ?? ""; }
	}
}
