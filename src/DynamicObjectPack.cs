/// <summary>
/// Filled by NLocaleController.LoadDynamicAsset: isLoaded turns true once gameObject holds the
/// loaded asset; error holds the download error, if any.
/// </summary>
public class DynamicObjectPack
{
	public bool isLoaded;
	public UnityEngine.Object gameObject;
	public string error;
}
