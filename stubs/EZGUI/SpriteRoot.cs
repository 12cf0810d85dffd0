// Stand-in for the UI library's sprite base: colour, hiding and the anchor kinds of a sprite.
using UnityEngine;

public class SpriteRoot : MonoBehaviour
{
	public enum ANCHOR_METHOD
	{
		UPPER_LEFT, UPPER_CENTER, UPPER_RIGHT,
		MIDDLE_LEFT, MIDDLE_CENTER, MIDDLE_RIGHT,
		BOTTOM_LEFT, BOTTOM_CENTER, BOTTOM_RIGHT,
		TEXTURE_OFFSET
	}

	// The sprite's tint (the library keeps it in the mesh's vertex colours).
	public Color color = Color.white;

	protected bool m_hidden;

	public Color Color
	{
		get { return color; }
		set { SetColor(value); }
	}

	public virtual void SetColor(Color c)
	{
		color = c;
	}

	// Hiding switches the sprite's renderer off; the object stays active.
	public virtual void Hide(bool tf)
	{
		m_hidden = tf;
		if (renderer != null)
			renderer.enabled = !tf;
	}

	public bool IsHidden()
	{
		return m_hidden;
	}
}
