/*
 * Supplies localized strings and assets: a lazily built singleton parses the "strings" text asset
 * into a table read by GetString, local names load from Resources under LocalizedAssets/current,
 * and other URLs are downloaded as asset bundles. Downloaded bundles are registered with
 * NGameController, which the coroutine loader checks by URL before downloading again. Load errors
 * go to the Unity log and, through ExternalEval, to the browser console.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("Nitro/Controllers/Localization Manager")]
public class NLocaleController
{
	public enum Language {
		en_US = 0,
		fr_FR = 1,
		es_ES = 2
	};
	
	public static Language currentLanguage = Language.en_US;
	
	private static NLocaleController _instance;
    /// <summary>
    /// Built on first access, with LoadStrings run at once.
    /// </summary>
    public static NLocaleController instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new NLocaleController();
				_instance.LoadStrings();
            }
            return _instance;
        }
    }
	
	Hashtable resourceLib = new Hashtable();
	
	Hashtable stringTable = new Hashtable();
	
	public static byte[] StrToByteArray(string str)
	{
	    UTF8Encoding encoding = new System.Text.UTF8Encoding();
	    return encoding.GetBytes(str);
	}
	
    public void LoadStrings() {
		
		TextAsset asset = LoadAsset("/strings",false) as TextAsset;
		
		if(asset != null)
		{
			string[] stringList = asset.text.Split('\n');
			for(int i = 0;i < stringList.Length;i++)
			{
				string[] temp = stringList[i].Split(':');
				if(temp.Length < 2) continue;
				// The key is the text before the first colon and the value is everything after it,
				// so "title:Hi: there" gives title and "Hi: there". A repeated key makes
				// Hashtable.Add throw.
				stringTable.Add(temp[0],stringList[i].Substring(temp[0].Length+1));
			}
			
		}
    }
	
	char[] _trimChars = {' ', '"', '\'',';'};
	
	/// <summary>
	/// Reads key = value lines and trims spaces, quotes and semicolons from both sides, so
	/// "greeting" = "Hi"; stores greeting and Hi.
	/// </summary>
	public void LoadQuotedStrings(string a_filename, Hashtable a_stringTable)
	{
		
		TextAsset asset = LoadAsset(a_filename,true) as TextAsset;
		
		if(asset == null)
		{
			return;
		}
		
		string[] lines = asset.text.Split('\n');
		
		if(lines.Length > 0)
		{
			for(int i = 0;i < lines.Length;i++)
			{
				// Break apart the line
				string[] temp = lines[i].Split('=');
			
			
				if(temp.Length != 2) continue;	// Skipped if not enough delims, eg last newline
			
				//Truncate the strings of all quotes
				string key = temp[0].TrimStart(_trimChars).TrimEnd(_trimChars);
				string value = lines[i].Substring(temp[0].Length+1).TrimStart(_trimChars).TrimEnd(_trimChars);
				// A duplicate key makes Hashtable.Add throw, so later lines are not read.
				a_stringTable.Add(key,value);
					
			}
		}
	}
	
	/// <summary>
	/// Splits at the first '=' with no trimming, so "a=b=c" stores a and "b=c", where
	/// LoadQuotedStrings would skip that line.
	/// </summary>
	public void LoadStrings(string[] lines,Hashtable a_stringTable)
	{
		if(lines.Length > 0)
		{
			for(int i = 0;i < lines.Length;i++)
			{
				// Break apart the line
				string[] temp = lines[i].Split('=');
				if(temp.Length < 2) continue;
				a_stringTable.Add(temp[0],lines[i].Substring(temp[0].Length+1));
			}
		}
	}
	
	/// <summary>
	/// Missing identifiers return null.
	/// </summary>
	public string GetString(string a_stringIdentifier)
	{
		return (string)stringTable[a_stringIdentifier];
	}
	
	/// <summary>
	/// "/strings" resolves to the Resources path LocalizedAssets/current/strings.
	/// </summary>
	public UnityEngine.Object LoadAsset(string a_assetName, bool a_remoteAsset)
	{

		String path = "LocalizedAssets/current" + a_assetName;
		return Resources.Load(path);
	}
	
	/// <summary>
	/// Backslashes are doubled first so the ones added for quotes and line breaks are not doubled
	/// again; null gives an empty string.
	/// </summary>
	static string EscapeForJs(string a_text)
	{
		if(a_text == null)
			return "";
		return a_text.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\n", "\\n").Replace("\r", "\\r");
	}
	
    //Using object so this can be reused for all types
    public object LoadDynamicAsset(string a_assetURL, int a_version) {
        if (a_assetURL.StartsWith("/")) {
            return LoadAsset(a_assetURL, false);
        }

      try
      {
      	WWW www = new WWW(a_assetURL);
      	Debug.Log("Loading bundle from url " + a_assetURL);
      	// Spins without yielding until the download ends; a non-empty error is thrown so one catch
      	// handles every failure and returns null.
      	while(!www.isDone) {}
      	if(www.error != null && www.error.Length > 0)
      		throw new Exception(www.error);
		AssetBundle bundle = www.assetBundle;
        NGameController.instance.AddExpiredBundle(bundle);
        return bundle.mainAsset;
      }
      catch (Exception error)
      {
      	Debug.Log("Exception occured:" + error.Message);
       	Application.ExternalEval("console.log('an exception ocurred during load " + EscapeForJs(error.Message) + "');");
		return null;
		
      }
    }


	/// <summary>
	/// On error it ends without calling a_fn; otherwise a_fn gets the bundle itself rather than its
	/// main asset.
	/// </summary>
	private IEnumerator _LoadFromWWW(string a_assetURL,int a_version,NGameController.ObjectReturnFunction a_fn)
	{			
		WWW www = WWW.LoadFromCacheOrDownload(a_assetURL, a_version);
		yield return 0;
		while(!www.isDone)
			yield return 0;
		
		// Check for download error
		if (www.error != null)
		{
		    yield break;
		}
		else
		{
			if(a_fn != null)
				a_fn(www.assetBundle);
			else if(www.assetBundle != null)
				yield return 0;
		}
	}
	
	/// <summary>
	/// isLoaded is false while this runs and true at the end on every path, failures included, so
	/// success must be read from a_do.error or gameObject.
	/// </summary>
	public IEnumerator LoadDynamicAsset(string a_assetURL, int a_version,DynamicObjectPack a_do,NGameController.ObjectReturnFunction a_fn) {
		if(a_do != null)
			a_do.isLoaded = false;
		yield return 0;
        if (a_assetURL.StartsWith("/")) {
            UnityEngine.Object asset = LoadAsset(a_assetURL, false);
			if(a_do != null)
			{
				a_do.gameObject = asset;
				a_do.isLoaded = true;
			}
			if(a_fn != null)
			{
				a_fn(asset);
			}			

        }else {
			
			// A bundle already registered under this URL is reused without downloading.
			AssetBundle _storedBundle = NGameController.instance.FindExpiredBundle(a_assetURL);
      		if (_storedBundle != null) {
	            UnityEngine.Object asset = _storedBundle.mainAsset;
				if(a_do != null)
				{
					a_do.gameObject = asset;
					a_do.isLoaded = true;
				}
				if(a_fn != null)
				{
					a_fn(asset);
				}			
			}else
			{
	      
		      Debug.Log("Loading www asset " + a_assetURL);
	      	  WWW www = new WWW(a_assetURL);
	      	  // The wait stays outside the try because C# forbids yield return inside a try that
	      	  // has a catch clause.
	      	  while(!www.isDone) {
		  		yield return 0;
	      	  }
	
		      try {
		      	// On failure gameObject is null, the message is kept in a_do.error and a_fn
		      	// receives null.
		      	if(www.error != null && www.error.Length > 0)
		      	{
					Debug.Log("Exception occured:" + www.error);
		       		Application.ExternalEval("console.log('an exception ocurred during load " + EscapeForJs(www.error) + "');");
					if(a_do != null)
					{
						a_do.gameObject = null;
						a_do.error = www.error;
					}
					if(a_fn != null)
						a_fn(null);				
		      	}
		      	else
		      	{
			      AssetBundle request = www.assetBundle;
			      // Naming the bundle after its URL matches the key later passed to
			      // FindExpiredBundle.
			      request.name = a_assetURL;
			      NGameController.instance.AddExpiredBundle(request);
			      Debug.Log("LOAD COMPLETE");
	            if(a_do != null)
				{
					a_do.gameObject = request.mainAsset;
					a_do.error = null;
				}
				if(a_fn != null)
				{
					a_fn(request.mainAsset);
				}			
		      	}
      
		    }
		    catch (Exception error)
		    {
		       Debug.Log("Exception occured:" + error.Message);
		       Application.ExternalEval("console.log('an exception ocurred during load " + EscapeForJs(error.Message) + "');");
				if(a_do != null)
				{
					a_do.gameObject = null;
					a_do.error = error.Message;
				}
				if(a_fn != null)
					a_fn(null);				
      
		    }
		    www.Dispose();
		}
	  }
		if(a_do != null)
			a_do.isLoaded = true;
    }
	
	public UnityEngine.Object LoadFromLib(string a_libraryName, string a_assetName)
	{
		return null;
	}
	
	public bool CheckForLocale(string a_locale)
	{
		return false;
	}
	
	public void ClearLibrary(string a_libraryName)
	{
		if(resourceLib.ContainsKey(a_libraryName))
		{
			
		}
	}
	
	public void CreateLibrary(string a_library)
	{
		// Hashtable.Add throws if the library name already exists.
		resourceLib.Add(a_library,new ArrayList());
	}	
}
