// Stand-in for UnityEngine.Mesh: a named mesh asset, no geometry.
namespace UnityEngine
{
	public class Mesh : Object
	{
	}
}
