using UnityEngine;

/// <summary>
/// Interface implemented by the main data class in sprite rendering
/// used to harness VertexBufferFixed2D
/// </summary>
public interface ISpriteMesh
{
	/// <summary>
	/// The sprite this mesh renders, together with its vertex and UV data.
	/// </summary>
	SpriteRoot sprite { get; set; }
	Texture texture { get; }
	Material material { get; }
	
	Vector3[] vertices { get; }
	Vector2[] uvs { get; }
	Vector2[] uvs2 { get; }
	/// <summary>
	/// Controls whether the second UV set is used.
	/// </summary>
	bool UseUV2 { get; set; }
	
	void Init();
	void UpdateVerts();
	void UpdateUVs();
	void UpdateColors( Color color );
	/// <summary>
	/// Passing true hides the mesh.
	/// </summary>
	void Hide( bool tf );
	bool IsHidden();
}
