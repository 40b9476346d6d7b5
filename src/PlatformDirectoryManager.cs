using System;
using System.IO;
using UnityEngine;

public class PlatformDirectoryManager : MonoBehaviour
{
    /// <summary>
    /// The version at the end of a download's file name: ".../Launcher_V2.exe" gives "V2".
    /// </summary>
    public string ExtractVersionFromURl(string url)
    {
        string name = Path.GetFileNameWithoutExtension(new Uri(url).AbsolutePath);
        return name.Substring(name.LastIndexOf('_') + 1);
    }
}
