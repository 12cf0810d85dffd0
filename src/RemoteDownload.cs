using UnityEngine;
using System.Collections;
using System.IO;

/// <summary>
/// Fetches a URL with WWW, keeps the result as bundle and saves the bytes in the data folder under
/// the given name, so a later load can find the cached copy.
/// </summary>
[AddComponentMenu("Nitro/Utils/Remote Download")]
public class RemoteDownload : MonoBehaviour
{
	public delegate void OnDownloadUpdateDel(float a_progress);
	// a_status is null on success and the error otherwise.
	public delegate void OnDownloadCompleteDel(string a_status);
	
	public AssetBundle bundle;
	
	public void DownloadAsset(string a_url, OnDownloadUpdateDel a_updateFn, OnDownloadCompleteDel a_completeFn, NGameController.VoidReturnFunction a_failedFn, string a_savePath)
	{
		StartCoroutine(_Download(a_url, a_updateFn, a_completeFn, a_failedFn, a_savePath));
	}
	
	public void DownloadRawAsset(string a_url, OnDownloadUpdateDel a_updateFn, OnDownloadCompleteDel a_completeFn, NGameController.VoidReturnFunction a_failedFn, string a_name)
	{
		StartCoroutine(_Download(a_url, a_updateFn, a_completeFn, a_failedFn, a_name));
	}
	
	IEnumerator _Download(string a_url, OnDownloadUpdateDel a_updateFn, OnDownloadCompleteDel a_completeFn, NGameController.VoidReturnFunction a_failedFn, string a_name)
	{
		NDebug.Log("Downloading " + a_url);
		WWW www = new WWW(a_url);
		while(!www.isDone)
		{
			if(a_updateFn != null)
				a_updateFn(www.progress);
			yield return 0;
		}
		if(a_updateFn != null)
			a_updateFn(1.0f);
		
		if(www.error != null && www.error.Length > 0)
		{
			NDebug.Log("Download failed: " + www.error);
			if(a_failedFn != null)
				a_failedFn();
			if(a_completeFn != null)
				a_completeFn(www.error);
			yield break;
		}
		
		bundle = www.assetBundle;
		
		if(a_name != null && a_name.Length > 0)
		{
			string path = NGameController.instance.GetSerializer().CreateRealPathNP(a_name, false);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllBytes(path, www.bytes);
			NDebug.Log("Download saved to " + path);
		}
		
		if(a_completeFn != null)
			a_completeFn(null);
	}
}
