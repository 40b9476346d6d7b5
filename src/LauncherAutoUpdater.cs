/*
 * Checks for and applies a newer Windows build of the launcher. Start resolves the paths and
 * deletes any leftover Updates folder. SetUp then stores the metadata, fetches the package size
 * and, five seconds later, compares the running version with the one taken from the download URL.
 * If that version is newer and the user confirms, the package downloads while a coroutine polls a
 * shared Content for progress. On success a batch script is written and, after a second
 * confirmation, started through cmd before the app quits. _metaData, _updatePackagePath and
 * _updateUI carry state between these callbacks.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class LauncherAutoUpdater : Singleton<LauncherAutoUpdater>
{
    #region Private_Fields
    private string _latestVersion;
    private string _updateDirectory;
    /// <summary>
    /// Download target inside Updates/Extracted, named after the last segment of the download URL.
    /// The same path becomes the installer path written into the batch script.
    /// </summary>
    private string _updatePackagePath;
    private string _extractedDir;
    private string _parentDirPath;
    private string _grandParentDirPath;
    private string _downloadedVersion = "1.0.0";
    private ContentMetadata _metaData;

    #endregion

    #region Serilized_Field
    [SerializeField]
    private ConfirmationPopup _confirmationPopupPrefab;

     [SerializeField]
    private LauncherUpdateUI _updateUI;
    #endregion

    #region Unity_Callbacks

    private void Start()
    {
        Initialize();
    }

    #endregion

    #region  Private_Methods

    private Coroutine _downloadingCoroutine;
    private IInstaller _installer;

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            Debug.LogError($"Screen size is {Screen.width} x {Screen.height} ");
        }
    }


    private void Initialize()
    {
        _parentDirPath = Path.GetDirectoryName(Application.dataPath);
        _grandParentDirPath = Directory.GetParent(_parentDirPath).FullName;
        _updateDirectory = Path.Combine(Application.persistentDataPath, "Updates");
        _extractedDir = Path.Combine(_updateDirectory, "Extracted");
        // Removes any package or script left behind by an earlier run.
        ClearUpdateFiles(_updateDirectory);
        _installer = new DesktopInstaller();
        _downloadedVersion = "V" + Application.version;
    }

    public void SetUp(ContentMetadata metaData)
    {
        _metaData = metaData;
        // Needs Initialize to have run first, because Path.Combine throws ArgumentNullException
        // while _extractedDir is still null.
        _updatePackagePath = Path.Combine(_extractedDir, Path.GetFileName(GetDownloadUrl(_metaData)));
        Singleton<APIManager>.Instance.GetFileSize(GetDownloadUrl(metaData), (size) =>
        {
            _metaData.Launcher.downloadSize = size.ToString();
            // The check runs five seconds after the size arrives, so the popup can show the size
            // just stored.
            Invoke(nameof(CheckForUpdate), 5f);
        });
    }
    public string GetDownloadedVersion()
    {
        _downloadedVersion = "V" + Application.version;
        return _downloadedVersion;
    }

    private void CheckForUpdate()
    {
        _latestVersion = Singleton<PlatformDirectoryManager>.Instance.ExtractVersionFromURl(GetDownloadUrl(_metaData));

        if (ParseVersion(_downloadedVersion.Substring(1)) < ParseVersion(_latestVersion.Substring(1)))
        {
            ShowConfirmationPopup($"New update available on launcher!\nDo you want to update?\nFile size: {_metaData.Launcher.downloadSize}", () =>
            {
                // The serialized prefab reference is replaced by the live instance, which the
                // progress, error and success handlers then use.
                _updateUI = Instantiate(_updateUI);
                DownloadAndInstallUpdate(GetDownloadUrl(_metaData));
            });
        }
    }

    // "2", "1.4.2": missing parts count as 0.
    private static Version ParseVersion(string version)
    {
        // Parts beyond the fourth are ignored. A non-numeric part such as "2-beta", or an empty
        // string, makes int.Parse throw FormatException.
        var parts = (version + ".0.0.0").Split('.');
        return new Version(int.Parse(parts[0]), int.Parse(parts[1]), int.Parse(parts[2]), int.Parse(parts[3]));
    }

    private string GetDownloadUrl(ContentMetadata metadata)
    {
        return metadata.Launcher.WindowsUrl;
    }

    private void ShowConfirmationPopup(string message, Action onConfirm, Action onCancel = null)
    {
        Instantiate(_confirmationPopupPrefab).Show(message, onConfirm, onCancel);
    }

    private void DownloadAndInstallUpdate(string downloadURL)
    {
        var content = new Content();
        // The folder is wiped again right before downloading, so only this package and its script
        // end up in it.
        ClearUpdateFiles(_updateDirectory);
        Directory.CreateDirectory(_updateDirectory);
        // The coroutine polls the Content that APIManager fills during the download. Both
        // callbacks stop it explicitly and set DownloadPrecent to -1, which IsDownloading also
        // treats as finished.
        _downloadingCoroutine = StartCoroutine(UpdateProgressBar(content));
        Singleton<APIManager>.Instance.DownloadFile(downloadURL, _updatePackagePath, (onsuccess) =>
        {
            StopCoroutine(_downloadingCoroutine);
            content.DownloadPrecent = -1;
            content.IsDownloaded = true;
            // On success the progress window is destroyed before the restart prompt. On error it
            // stays and shows its error state with a close button.
            Destroy(_updateUI.gameObject);
            OnDownloadSucess();
        }, (onError) =>
        {
            StopCoroutine(_downloadingCoroutine);
            content.DownloadPrecent = -1;
            content.IsDownloaded = false;
            _updateUI.ErrorDownloadingUpdate();

        }, content);
    }

    private IEnumerator UpdateProgressBar(Content content)
    {
        while (IsDownloading(content))
        {
            UpdateProgress(content.DownloadPrecent);
            yield return null;
        }
    }

    public bool IsDownloading(Content content)
    {
        // Counts as downloading only while the content is not flagged downloaded and the fraction
        // is strictly between -1 and 1. Reaching 1.0 therefore also ends the polling loop.
        var isDownloading = false;

        if (content.IsDownloaded)
        {
            isDownloading = false;
        }
        else
        {
            if (content.DownloadPrecent > -1f && content.DownloadPrecent < 1.0f)
                isDownloading = true;
        }
        return isDownloading;
    }

    private void ClearUpdateFiles(string directory)
    {
        if (Directory.Exists(directory))
        {
            // Deletes recursively; a missing folder is a no-op.
            Directory.Delete(directory, true);
        }
    }

    private void OnDownloadSucess()
    {
        Debug.Log("Preparing Update...");
        PreparingWindowsUpdate();
    }

    private void PreparingMobileUpdate()
    {
        var content = new Content();
        content.gameFolder = _updateDirectory;
        _installer.InstallGame(_updatePackagePath, (onsuccess) =>
        {
            if (onsuccess)
            {
                Debug.Log("Update is sucess on android");
            }
            else
            {
                ClearUpdateFiles(_updateDirectory);
            }
        }, content);
    }

    private void PreparingMacUpdate()
    {
        _installer.InstallGame(_updatePackagePath, (onsuccess) =>
         {
             if (onsuccess)
             {
                 CreateUpdateScript();

                 ShowConfirmationPopup("Update downloaded. Do you want to restart the app to apply the update?", () =>
                 {
                     RunUpdateAndQuit();
                 });
             }
         });
    }

    private void PreparingWindowsUpdate()
    {
        // The script is written before asking, so a declined restart leaves Updater.bat in place
        // until the next start clears the Updates folder.
        CreateUpdateScript();
        ShowConfirmationPopup("Update downloaded. Do you want to restart the app to apply the update?", () =>
        {
            RunUpdateAndQuit();
        });
    }

    private void CreateUpdateScript()
    {
        // RunUpdateAndQuit builds this same path, so the two file names must match.
        string updaterScriptPath = Path.Combine(_updateDirectory, "Updater.bat");

        CreateWindowsUpdateScript(updaterScriptPath);
    }
    public void CreateWindowsUpdateScript(string updaterScriptPath)
    {
        // Key the script looks for under the Uninstall registry entries to find where the
        // installer placed the app.
        string guid = "{3166B86A-2149-442E-BD31-0A2FCCC733C2}";
        string appExecutable = "Launcher.exe";
        Debug.Log(" Installer path= " + _updatePackagePath + " appExecutable= " + appExecutable);


        using (StreamWriter writer = new StreamWriter(updaterScriptPath))
        {
            writer.WriteLine("@echo off");
            // Delayed expansion is needed because variables set inside the for block are read as
            // !var!. There, %var% would expand only once, when the block is parsed.
            writer.WriteLine("setlocal enabledelayedexpansion");
            writer.WriteLine("set \"INSTALLER_PATH=" + _updatePackagePath + "\"");
            writer.WriteLine("set \"APP_NAME=" + appExecutable + "\"");
            writer.WriteLine("set \"APP_GUID=" + guid + "\"");


            //Close the app if it is running
            writer.WriteLine("taskkill /IM \"%APP_NAME%\" /F >nul 2>&1");
            // The pause gives the killed process time to release its files before the installer
            // runs.
            writer.WriteLine("timeout /T 2 /NOBREAK >nul");


            // Run the installer silently
            writer.WriteLine("echo Running installer...");
            // start /wait blocks until the installer exits, so the registry lookup below sees the
            // finished install.
            writer.WriteLine("start /wait \"\" \"%INSTALLER_PATH%\" /silent /noicons");


            //Getting App GUID and loop

            writer.WriteLine(":: Set GUID and application name");
            writer.WriteLine("set \"APP_GUID=%APP_GUID%\"");

            writer.WriteLine(":: Initialize a flag to check if GUID was found");
            writer.WriteLine("set found=false");

            writer.WriteLine(":: Loop through the registry keys to find the GUID");
            // Searches key names under the machine-wide Uninstall key for the GUID. The for
            // variable is written %%a because a batch file needs two percent signs.
            writer.WriteLine("for /f \"tokens=1*\" %%a in ('reg query HKLM\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall /s /f %APP_GUID% /k') do (");
            writer.WriteLine("    echo %%a | findstr /i \"%APP_GUID%\" > nul");
            writer.WriteLine("    if !errorlevel! == 0 (");

            writer.WriteLine("        :: Debugging: Echoing the full registry query to check InstallLocation value");
            writer.WriteLine("        reg query \"%%a\" /v InstallLocation > nul");

            writer.WriteLine("        :: Retrieve the InstallLocation value");
            // On a line such as "InstallLocation REG_SZ <folder>", tokens=2* puts the type in %%b
            // and the whole rest, spaces included, in %%c. 2^>nul escapes the redirect inside the
            // quoted command.
            writer.WriteLine("        for /f \"tokens=2*\" %%b in ('reg query \"%%a\" /v InstallLocation 2^>nul') do (");
            writer.WriteLine("            set InstallLocation=%%c");
            writer.WriteLine("        )");

            writer.WriteLine("        set found=true");

            writer.WriteLine("        :: Remove trailing backslash if it exists");
            writer.WriteLine("        if !InstallLocation:~-1! == \"\\\" set InstallLocation=!InstallLocation:~0,-1!");

            writer.WriteLine("        :: Construct the executable path");
            writer.WriteLine("        set \"appExe=!InstallLocation!\\%APP_NAME%\"");

            writer.WriteLine("        :: Echo the executable path");
            writer.WriteLine("        echo Executable path: !appExe!");

            writer.WriteLine("        :: Check if the executable path exists");
            writer.WriteLine("        if exist \"!appExe!\" (");
            writer.WriteLine("            start \"\" \"!appExe!\"");
            writer.WriteLine("        ) else (");
            writer.WriteLine("            echo Error: Executable not found at !appExe!.");
            writer.WriteLine("        )");

            // Leaves the loop at the first matching key, so at most one copy of the app is
            // started.
            writer.WriteLine("        goto endLoop");
            writer.WriteLine("    )");
            writer.WriteLine(")");
            writer.WriteLine(":endLoop");

            writer.WriteLine(":: Check if GUID was found and print a message if not");
            writer.WriteLine("if !found! == false (");
            writer.WriteLine("    echo The system cannot find the specified GUID.");
            writer.WriteLine(")");

            writer.WriteLine("exit");
        }
    }

    private void CreateMacUpdateScript(string updaterScriptPath)
    {
        // Find the .app file within the extracted directory
        string appFilePath = Directory.GetDirectories(_extractedDir, "*.app", SearchOption.AllDirectories).FirstOrDefault();

        if (appFilePath == null)
        {
            Debug.LogError("No .app file found in the extracted directory.");
            return;
        }

        // Get the name of the parent directory
        string parentDir = Path.GetFileNameWithoutExtension(_updatePackagePath) + ".app";

        Debug.Log("App file name is " + parentDir);

        // Calculate the destination path based on the .app file name
        string appNameFilePath = Path.Combine(_grandParentDirPath, parentDir);
        Debug.Log("App file name variable is " + appNameFilePath);

        // Create the update script
        using (StreamWriter writer = new StreamWriter(updaterScriptPath))
        {
            writer.WriteLine("#!/bin/bash");
            writer.WriteLine("set -e");  // Exit immediately if a command exits with a non-zero status
            writer.WriteLine("sleep 2");  // Optional: Wait for the application to exit
            writer.WriteLine("if [ -d \"" + _parentDirPath + "\" ]; then");
            writer.WriteLine("    echo \"Deleting parent directory...\";");
            writer.WriteLine("    rm -rf \"" + _parentDirPath + "\" || (echo 'Failed to delete parent directory.'; exit 1)");
            writer.WriteLine("else");
            writer.WriteLine("    echo \"Parent directory not found: " + _parentDirPath + "\";");
            writer.WriteLine("    exit 1;");
            writer.WriteLine("fi");
            writer.WriteLine("echo \"Copying .app file from " + appFilePath + " to " + _grandParentDirPath + "...\";");
            writer.WriteLine("cp -R \"" + appFilePath + "\" \"" + _grandParentDirPath + "\" || (echo 'Failed to copy .app file.'; exit 1)");
            writer.WriteLine("echo \"Searching for .app file named '" + parentDir + "' in '" + _grandParentDirPath + "'...\";");

            writer.WriteLine("foundApp=$(find \"" + _grandParentDirPath + "\" -name \"" + parentDir + "\")");
            writer.WriteLine("    open \"$foundApp\" || (echo 'Failed to open the app.'; exit 1)");

            writer.WriteLine("exit 0;");

        }
        Debug.Log("Before update process");

        Process.Start(new ProcessStartInfo()
        {
            FileName = "/bin/chmod",
            Arguments = $"+x \"{updaterScriptPath}\"",
            UseShellExecute = false,
            CreateNoWindow = true
        });
        Debug.Log("Update script created and made executable.");
    }


    private void RunUpdateAndQuit()
    {
        Debug.Log("Inside Run and Update");
        string updaterScriptPath = Path.Combine(_updateDirectory, "Updater.bat");
        // cmd /C runs the script and then exits. The app quits right after, and the script's
        // forced kill and pause cover any copy still closing.
        Process.Start(new ProcessStartInfo()
        {
            FileName = "cmd.exe",
            Arguments = $"/C \"{updaterScriptPath}\"",
            UseShellExecute = true,
            // Elevation is asked for on Windows only; elsewhere .NET refuses any verb but "open".
            Verb = OperatingSystem.IsWindows() ? "runas" : "",
            WindowStyle = ProcessWindowStyle.Normal,
            CreateNoWindow = true,
        });
        Application.Quit();
    }

    public void UpdateProgress(float progress)
    {
        // Progress arrives as a fraction from 0 to 1, and the window expects a percentage.
        _updateUI.UpdatePercentageText(progress * 100);
    }
    #endregion
}
