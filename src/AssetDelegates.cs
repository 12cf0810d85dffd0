/*
 * Delegate signatures for asset lookups: converting between paths and GUIDs, getting an asset's
 * path, and loading an asset by path and type.
 */
using UnityEngine;

public delegate string GUIDFromPathDelegate( string guid );

public delegate string GetAssetPathDelegate( Object asset );

public delegate Object LoadAssetDelegate( string path, System.Type type );

public delegate string PathFromGUIDDelegate( string path );
