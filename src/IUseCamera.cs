using UnityEngine;

/// <summary>
/// IUseCamera determines the interface behavior of any EZ element
/// that needs to know what camera it's using.
/// </summary>
public interface IUseCamera
{
	/// <summary>
	/// Uses the main camera.  Careful about using this if you have more than one camera.
	/// </summary>
	void SetCamera();
	
	/// <summary>
	/// Sets what camera we're rendering with.
	/// </summary>
	/// <param name="c"> camera that we're rendering with </param>
	void SetCamera( Camera c );
	
	/// <summary>
	/// Gets/Sets the render camera.  If you attempt to set this to null, the camera will
	/// be set to the first found by Unity (Camera.main)
	/// </summary>
	Camera RenderCamera { get; set; }
}
