/*
 * Grid cell at x and z, walkable unless marked as wall.
 */
using FileSystem.Map;

public class PathLocation : IPathNode<object>
{
	public int x;
    public int z;
    public bool IsWall { get; set; }
	
    public bool IsWalkable(object unused)
    {
        return !IsWall;
    }	
}
