/*
 * Declares an empty class; it holds no fields or methods.
 */
using UnityEngine;
using FileSystem.Map;
using Game.Map;

public class SpatialAStar
{
	
	
}
