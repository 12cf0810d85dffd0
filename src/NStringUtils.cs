using System.Text;
using System.Collections.Generic;

public class NStringUtils
{
	/// <summary>
	/// Two lowercase hex digits per byte, e.g. {0x0A, 0xFF} gives "0aff".
	/// </summary>
	public static string ByteArrayToHex(byte[] a_bytes)
	{
		StringBuilder sb = new StringBuilder(a_bytes.Length * 2);
		for(int i = 0; i < a_bytes.Length; i++)
		{
			sb.Append(a_bytes[i].ToString("x2"));
		}
		return sb.ToString();
	}
	
	/// <summary>
	/// Wraps a_text at spaces into lines of at most a_lineLength characters joined by "\n"; a word
	/// longer than that gets a line of its own. Line breaks already in the text are kept.
	/// </summary>
	public static string FormatString(string a_text, int a_lineLength)
	{
		return FormatString(a_text, a_lineLength, int.MaxValue);
	}
	
	/// <summary>
	/// Same wrapping, keeping only the first a_maxLines lines.
	/// </summary>
	public static string FormatString(string a_text, int a_lineLength, int a_maxLines)
	{
		if(a_text == null || a_lineLength <= 0)
			return a_text;
		
		List<string> lines = new List<string>();
		StringBuilder line = new StringBuilder();
		foreach(string paragraph in a_text.Split('\n'))
		{
			line.Length = 0;
			foreach(string word in paragraph.Split(' '))
			{
				if(word.Length == 0)
					continue;
				if(line.Length > 0 && line.Length + 1 + word.Length > a_lineLength)
				{
					lines.Add(line.ToString());
					line.Length = 0;
				}
				if(line.Length > 0)
					line.Append(' ');
				line.Append(word);
			}
			lines.Add(line.ToString());
		}
		
		if(lines.Count > a_maxLines)
			lines.RemoveRange(a_maxLines, lines.Count - a_maxLines);
		return string.Join("\n", lines.ToArray());
	}
}
