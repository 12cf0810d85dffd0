/*
 * Signature for callbacks that load an asset of a given type from a path.
 */
using UnityEngine;

public delegate Object AssetLoaderDelegate( string path, System.Type type );
