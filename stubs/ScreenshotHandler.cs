// Stand-in for the sharing plug-in: it waits for the file in persistentDataPath, then logs its path,
// its size and the text; the system's share sheet belongs to a device.
using System.Collections;
using System.IO;
using UnityEngine;

public static class ScreenshotHandler
{
	public static IEnumerator Save(string fileName, string text, bool isProcessing)
	{
		string path = Path.Combine(Application.persistentDataPath, fileName);
		while (!File.Exists(path))
			yield return null;
		Debug.Log("Share: " + path + " (" + new FileInfo(path).Length + " bytes) \"" + text + "\"");
	}
}
