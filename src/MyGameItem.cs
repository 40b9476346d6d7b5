using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using Debug = UnityEngine.Debug;

/// <summary>
/// A game the user can install: downloads its Windows package with the hybrid classroom guide's
/// progress bar moving, installs it into its folder, remembers the installed version, starts its
/// program and deletes it.
/// </summary>
public class MyGameItem : MonoBehaviour
{
    #region Serilized_Fields
    [SerializeField] private TextMeshProUGUI _gameName;

    [SerializeField] private HybridClassroomGuide _hybridClassroomGuide;
    #endregion

    #region Private_Fields
    private Content _content;

    private readonly IInstaller _installer = new DesktopInstaller();

    private string VersionKey => _content.gameNumber + "_VERSION";
    #endregion

    #region Public_Methods
    public void Setup(Content content, ExploreItem exploreItem)
    {
        _content = content;
        _content.gameFolder = Path.Combine(Application.persistentDataPath, "Games", content.gameNumber);
        _gameName.text = content.GameName;
    }

    public bool IsDownloaded()
    {
        return _content != null && PlayerPrefs.HasKey(VersionKey) && Directory.Exists(_content.gameFolder);
    }

    public bool IsUpdateAvaiable()
    {
        return IsDownloaded() && PlayerPrefs.GetString(VersionKey) != _content.LatestVersion;
    }

    public void Download(Action<bool> onComplete)
    {
        string packagePath = Path.Combine(Application.persistentDataPath, "Downloads", Path.GetFileName(_content.WindowsDownloadUrl));
        _content.IsDownloading = true;
        Singleton<APIManager>.Instance.DownloadFile(_content.WindowsDownloadUrl, packagePath, (path) =>
        {
            _installer.InstallGame(path, (isInstalled) =>
            {
                if (isInstalled)
                {
                    PlayerPrefs.SetString(VersionKey, _content.LatestVersion);
                }
                _content.IsDownloading = false;
                onComplete(isInstalled);
            }, _content);
        }, (error) =>
        {
            Debug.LogError("Download of " + _content.GameName + " failed: " + error);
            _content.IsDownloading = false;
            onComplete(false);
        }, _content);
        StartCoroutine(ShowProgress());
    }

    /// <summary>
    /// Downloads and installs the latest version over the installed one.
    /// </summary>
    public void UpdateGame(Action<bool> onComplete)
    {
        Download(onComplete);
    }

    public void PlayBtn()
    {
        string program = Directory.GetFiles(_content.gameFolder, "*.exe").First();
        Debug.Log("Starting " + program);
        Process.Start(new ProcessStartInfo(program) { UseShellExecute = false, WorkingDirectory = _content.gameFolder });
    }

    public void RemoveGame(Action<bool> onComplete)
    {
        if (Directory.Exists(_content.gameFolder))
        {
            Directory.Delete(_content.gameFolder, true);
        }
        PlayerPrefs.DeleteKey(VersionKey);
        onComplete(true);
    }
    #endregion

    #region Private_Methods
    private IEnumerator ShowProgress()
    {
        while (_content.IsDownloading)
        {
            _hybridClassroomGuide.UpdateProgress(_content.DownloadPrecent);
            yield return null;
        }
    }
    #endregion
}
