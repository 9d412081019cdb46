/*
 * Loads fixture files from a TestData folder two directories above Application.dataPath, which in
 * the editor is the project's Assets folder, so TestData sits beside the project directory. Files
 * come back as text, as bytes, as a Texture2D handed to a callback after a WWW request, or as an
 * object deserialized from JSON with Json.NET.
 */
using System;
using System.Collections;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

public class TestData
{
    public static string GetTestData(string filename)
    {
        var filepath = Application.dataPath + "/../../TestData/" + filename;
        return File.ReadAllText(filepath);
    }

    public static byte[] GetTestDataBytes(string filename)
    {
        var filepath = Application.dataPath + "/../../TestData/" + filename;
        return File.ReadAllBytes(filepath);
    }

    public static IEnumerator GetTestDataTexture(string filename, Action<Texture2D> handler)
    {
        var path = Application.dataPath + "/../../TestData/" + filename;
        var url = "file://" + path;
        Debug.Log("Loading test data texture from [" + url + "]");
        using (var www = new WWW(url))
        {
            yield return www;
            if (!String.IsNullOrEmpty(www.error))
            {
                Debug.LogWarning("Failed to load test data texture " + filename + ": " + www.error);
                handler(null);
            }
            else if (www.texture != null && www.texture.width == 8 && www.texture.height == 8)
            {
                Debug.LogWarning("Failed to load valid test data texture from " + filename);
                handler(null);
            }
            else
            {
                handler(www.texture);
            }
        }
    }

    public static T GetTestObject<T>(string filename)
    {
        var result = default(T);
        var filepath = Application.dataPath + "/../../TestData/" + filename;
        // On platforms other than macOS and Unix the forward slashes are swapped for backslashes;
        // only this method does so.
        if (Environment.OSVersion.Platform != PlatformID.MacOSX && Environment.OSVersion.Platform != PlatformID.Unix)
            filepath = filepath.Replace("/", "\\");
        IntegrationTest.Assert(File.Exists(filepath), "Failed to find required data file for test at " + filepath);
        var jsonData = File.ReadAllText(filepath);
        result = JsonConvert.DeserializeObject<T>(jsonData);

        return result;
    }
}
