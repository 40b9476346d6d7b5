using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Endpoints by name, read once from StreamingAssets/APIConfig.json, which ships with the launcher.
/// </summary>
public class APIConfig : MonoBehaviour
{
    private Dictionary<string, string> _endpoints;

    public string GetEndpoint(string name)
    {
        _endpoints ??= JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "APIConfig.json")));
        return _endpoints[name];
    }
}
