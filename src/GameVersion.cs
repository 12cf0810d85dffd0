/*
 * On Start, copies the version chosen in the inspector into static fields, so other code can read
 * it without a reference.
 */
using UnityEngine;

public class GameVersion : MonoBehaviour
{
	public enum GameVersionType
	{
		FreeVersion,
		FullVersion
	}
	
	public GameVersionType _gameVersion;
	public static GameVersionType gameVersion;
	
	public static GameVersionType originalVersion;
	
	// Use this for initialization
	public void Start ()
	{
		Debug.Log("GAME VERSION IS " + _gameVersion);
		
		originalVersion = _gameVersion;
		gameVersion = _gameVersion;
	}
}
