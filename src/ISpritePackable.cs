using UnityEngine;

/// <summary>
/// Interface for packable sprites
/// </summary>
public interface ISpritePackable
{
	/// <summary>
	/// The members a packer reads and sets on a sprite.
	/// </summary>
	GameObject gameObject { get; }
	TextureAnim[] States { get; set; }
	
	SpriteRoot.ANCHOR_METHOD Anchor { get; }
	Color Color { get; set; }
	bool SupportsArbitraryAnimations { get; }
}
