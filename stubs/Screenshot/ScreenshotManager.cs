// Stand-in for the ScreenshotManager plugin: Save writes a blank 1x1 PNG at <persistentDataPath>/<name>.png.
using System.Collections;
using System.IO;
using UnityEngine;

public static class ScreenshotManager
{
	private static readonly byte[] s_BlankPng = System.Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");

	public static IEnumerator Save(string fileName)
	{
		yield return null;
		string path = Path.Combine(Application.persistentDataPath, fileName + ".png");
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllBytes(path, s_BlankPng);
	}
}
