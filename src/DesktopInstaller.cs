using System;
using System.IO;
using System.IO.Compression;
using UnityEngine;

public interface IInstaller
{
    void InstallGame(string path, Action<bool> onComplete, Content content = null);
}

/// <summary>
/// Unpacks a downloaded zip package into the game's folder, or beside the package when no game is
/// given, and deletes the package.
/// </summary>
public class DesktopInstaller : IInstaller
{
    public void InstallGame(string path, Action<bool> onComplete, Content content = null)
    {
        try
        {
            ZipFile.ExtractToDirectory(path, content?.gameFolder ?? Path.GetDirectoryName(path), true);
            File.Delete(path);
            onComplete(true);
        }
        catch (Exception e) when (e is IOException || e is InvalidDataException || e is UnauthorizedAccessException)
        {
            Debug.LogError("Could not install " + path + ": " + e.Message);
            onComplete(false);
        }
    }
}
