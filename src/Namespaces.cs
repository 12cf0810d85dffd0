// SpatialAStar and PathLocation name these namespaces with `using` but use nothing from them.
namespace FileSystem.Map
{
	internal class MapNamespace
	{
	}
}

namespace Game.Map
{
	internal class MapNamespace
	{
	}
}
