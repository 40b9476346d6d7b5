/*
 * Tests for the launcher's self-update. A short while after Start, a confirmation offers a newer
 * server version with its file size. Confirming opens the update UI with a percentage, then asks
 * to restart once Updater.bat is written, and confirming again runs the update and quits. Versions
 * are compared part by part. A download failure shows an error with a close button.
 */
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class UpdaterTests : LauncherTest
{
    const string UpdateUI = "LauncherUpdateUI(Clone)/";

    [Fact]
    public void Update_NewerVersionOffersItsSize_DownloadsWithPercent_RunsTheUpdaterAndQuits()
    {
        Start();
        // The offer comes from an asynchronous version check, so the test polls for it.
        WaitFor(() => Line(Popup + "Message1") != null);
        Assert.Contains("New update available on launcher! / Do you want to update? / File size: 160004", Line(Popup + "Message1"));
        Do("click " + Popup + "ConfirmBtn");
        // Waits for a percentage between 1 and 99 to prove progress is reported mid-download.
        WaitFor(() => Regex.IsMatch(Line(UpdateUI + "Percent") ?? "", "\"[1-9][0-9]?%\""));
        Assert.Matches("Percent \"[1-9][0-9]?%\"", Line(UpdateUI + "Percent"));
        Assert.StartsWith(UpdateUI + "Status \"Updating", Line(UpdateUI + "Status"));
        WaitFor(() => Line(Popup + "Message1") != null);
        Assert.Null(Line("LauncherUpdateUI(Clone)"));
        Assert.Contains("Update downloaded. Do you want to restart", Line(Popup + "Message1"));
        // The script points INSTALLER_PATH at the extracted Launcher_V2.exe under Updates.
        string script = File.ReadAllText(Path.Combine(Application.persistentDataPath, "Updates", "Updater.bat"));
        Assert.Contains("set \"INSTALLER_PATH=" + Path.Combine(Application.persistentDataPath, "Updates", "Extracted", "Launcher_V2.exe"), script);
        // The Space key logs the screen size.
        Do("key Space");
        Assert.Contains("Screen size is 1920 x 1080", Output.ToString());
        Do("click " + Popup + "ConfirmBtn");
        Assert.Contains("Inside Run and Update", Output.ToString());
        // Quitting is the last thing logged.
        Assert.EndsWith("[quit]", Output.ToString().Trim());
    }

    [Fact]
    public void Update_SameVersionIsNotOffered()
    {
        // Matches the server's version, so even after 5.5 s no offer appears.
        Application.version = "2";
        Start();
        Do("wait 5.5");
        Assert.Null(Line(Popup + "Message1"));
        Assert.Equal("Canvas/Header/Version \"Version: V2\"", Line("Canvas/Header/Version"));
    }

    [Fact]
    public void Update_DottedVersionIsComparedByItsParts()
    {
        // "1.4.2" is older than "2" because the first parts, 1 and 2, are compared as numbers.
        Application.version = "1.4.2";
        Start();
        WaitFor(() => Line(Popup + "Message1") != null);
        Assert.Contains("New update available", Line(Popup + "Message1"));
    }

    [Fact]
    public void Update_FailedDownloadShowsTheErrorAndAClose()
    {
        Start();
        WaitFor(() => Line(Popup + "Message1") != null);
        // Stopping the server after the offer makes the download fail. The UI then shows the error
        // in place of the status line.
        StopServer();
        Do("click " + Popup + "ConfirmBtn");
        WaitFor(() => Line(UpdateUI + "Error") != null);
        Assert.Equal(UpdateUI + "Error \"Error occured while downloading updates.\"", Line(UpdateUI + "Error"));
        Assert.Null(Line(UpdateUI + "Status"));
        Do("click " + UpdateUI + "CloseBtn");
        Assert.Null(Line("LauncherUpdateUI(Clone)"));
    }
}
