using UnityEngine;

/// <summary>
/// Implemented by any element that supports sprite animations
/// </summary>
public interface ISpriteAnimatable
{	
	/// <summary>
	/// Step the animation based on the delta time passed 
	/// </summary>
	/// <returns>whether or not the animation has finished</returns>
	bool StepAnim( float time );
	
	/// <summary>
	/// Links that let animatable sprites be kept in a linked list.
	/// </summary>
	ISpriteAnimatable prev { get; set; }
	ISpriteAnimatable next { get; set; }
}
