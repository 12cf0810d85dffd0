using UnityEngine;

/// <summary>
/// Implemented by any object that aggregates sprites
/// </summary>
public interface ISpriteAggregator
{
	/// <summary>
	/// Aggregate a bunch of sprites into a texture.
	/// </summary>
	/// <param name="guid2Path">a delegate function to convert a guid to a valid path</param>
	/// <param name="load">a function to load assets from a given path</param>
	/// <param name="path2Guid">a function to convert a path to a guid</param>
	void Aggregate( PathFromGUIDDelegate guid2Path,
					LoadAssetDelegate load,
					GUIDFromPathDelegate path2Guid );
	
	// Post Aggregation calls
	
	/// <summary>
	/// Source textures that make up this final texture could
	/// potentially be used without this anymore
	/// </summary>
	Texture2D[] SourceTextures { get; }
	
	/// <summary>
	/// the source frames
	/// </summary>
	CSpriteFrame[] SpriteFrames { get; }
	
	/// <summary>
	/// Get a material that has the packed texture
	/// </summary>
	/// <param name="errString"> error returned is errString </param>
	/// <returns></returns>
	Material GetPackedMaterial( out string errString );
	
	/// <summary>
	/// Get the default sprite frame for the sprite manager
	/// </summary>
	CSpriteFrame DefaultFrame { get; }
	
	/// <summary>
	/// Set the uvs of all the frames
	/// </summary>
	void SetUVs( Rect uvs );
	
	/// <summary>
	/// The object that holds the aggregator.
	/// </summary>
	GameObject gameObject { get; }
	/// <summary>
	/// When true, the aggregator skips trimming the source images.
	/// </summary>
	bool DoNotTrimImages { get; }
}
