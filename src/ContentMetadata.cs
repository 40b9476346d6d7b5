/*
 * Holds the serializable catalog data: a list of game entries plus launcher download links and
 * Swevensville display data. Per-game runtime state (selection, download progress, loaded sprite)
 * is kept on the same Content objects. Content equality and hashing depend only on GameName, so
 * entries with equal names match each other in hashed collections and in List methods that use
 * Equals.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Random = UnityEngine.Random;

[System.Serializable]
public class ContentMetadata
{
    public List<Content> AlterGames;
    public Launcher Launcher;
    public Swevensville Swevensville;
    public void SortGamesByName()
    {
        // Sorts in place by GameName using an ordinal, case-insensitive comparison, so "alpha" and
        // "Alpha" compare equal and List.Sort gives no guaranteed order between them; throws if
        // AlterGames is null.
        AlterGames.Sort((x, y) => String.Compare(x.GameName, y.GameName, StringComparison.OrdinalIgnoreCase));
    }
}

[System.Serializable]
public class Content
{
    public string Category;
    public string ImageURL;
    public string ImageIcon;
    public string GameName;
    public string gameNumber;
    public string Description;
    public string LatestVersion;
    public string WindowsDownloadUrl;
    public string downloadSize;
    public string MACDownloadUrl;
    public string AndroidDownloadUrl;
    public string IOSDownloadUrl;
    public string VrDownloadUrl;
    public string packageName;
    public string[] ImageUrls;
    public string[] VideoUrls;
    public bool IsSelected;
    public bool IsDownloaded;
    public bool IsUpdateAvailable;
    public bool IsDownloading;
    public string gameFolder;
    public string DownloadedVersion;
    public float DownloadPrecent;
    public Sprite Image;
    public override bool Equals(object obj)
    {
        Content c = obj as Content;
        // A null or non-Content argument is never equal, while two entries whose GameName is null
        // are equal; GetHashCode returns 0 for a null name to stay consistent with that.
        return c == null ? false : GameName == c.GameName;
    }

    public override int GetHashCode()
    {
        return GameName?.GetHashCode() ?? 0;
    }
}
[Serializable]
public class Launcher
{
    public string AndroidUrl;
    public string WindowsUrl;
    public string MacUrl;
    public string downloadSize;
}
[Serializable]
public class Swevensville
{
    public string BackGroundImageUrl;
    public string ImageUrl;
    public string Description;
}
