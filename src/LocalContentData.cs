/*
 * Serializable per-game selection flags keyed by game number, wrapped in a list object so they
 * serialize as one unit.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class LocalContentData
{
    public string GameNumber;
    public bool IsSelected;
}


[System.Serializable]
public class LocalContentDataList
{
    public List<LocalContentData> LocalContents = new List<LocalContentData>();
}
