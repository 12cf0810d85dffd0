using UnityEngine;
using System.IO;

/// <summary>
/// Opens NSerialization streams on files of one data folder under Application.persistentDataPath.
/// The stream opened last is held until DetatchSerializer hands it to the caller, who closes it.
/// </summary>
public class Serializer
{
	private string dataPath;
	private NSerialization serialization;
	
	/// <summary>
	/// a_folder is relative to the persistent data folder, e.g. "GameData/"; it is created if
	/// missing.
	/// </summary>
	public void SetDataPath(string a_folder)
	{
		dataPath = Path.Combine(Application.persistentDataPath, a_folder);
		Directory.CreateDirectory(dataPath);
		NDebug.Log("Serializer data path: " + dataPath);
	}
	
	public bool OpenWriteStream(string a_fileName, bool a_memoryResident)
	{
		NSerialization s = new NSerialization();
		if(!s.OpenWrite(CreateRealPathNP(a_fileName, false), a_memoryResident))
		{
			NDebug.Log("Serializer: cannot write " + a_fileName);
			return false;
		}
		serialization = s;
		return true;
	}
	
	public bool OpenReadStream(string a_fileName, bool a_memoryResident)
	{
		NSerialization s = new NSerialization();
		if(!s.OpenRead(CreateRealPathNP(a_fileName, false), a_memoryResident))
		{
			NDebug.Log("Serializer: cannot read " + a_fileName);
			return false;
		}
		serialization = s;
		return true;
	}
	
	public NSerialization DetatchSerializer()
	{
		NSerialization s = serialization;
		serialization = null;
		return s;
	}
	
	/// <summary>
	/// "file://" URL of a_fileName in the data folder, for WWW.
	/// </summary>
	public string CreateRealPath(string a_fileName, bool a_localTrack)
	{
		return "file://" + CreateRealPathNP(a_fileName, a_localTrack);
	}
	
	/// <summary>
	/// Path of a_fileName in the data folder, without the URL prefix. a_localTrack tells a file of
	/// the game's own (true) from the cached copy of a download (false); both live in the data
	/// folder, so the path is the same.
	/// </summary>
	public string CreateRealPathNP(string a_fileName, bool a_localTrack)
	{
		return Path.Combine(dataPath, a_fileName);
	}
}
