/*
 * Tests for the Hybrid Classroom tab, the game whose install lives in Games/103 under
 * persistentDataPath with its version in the "103_VERSION" pref. The first test checks the game
 * card, the carousel media and the create-event web view. The others walk the guide: choosing host
 * or attend, downloading with a progress bar, creating the event, and launching. They also cover
 * updating an older install before launch, deleting the game, skipping the tutorial, and the theme
 * changing the step fade. Installed fakes an earlier download before Start so the guide opens on a
 * later step.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class HybridClassroomTests : LauncherTest
{
    const string Dialogue = Guide + "DialogueBox/Text";
    /// <summary>
    /// A property rather than a field, because persistentDataPath changes for every test.
    /// </summary>
    static string GameFolder => Path.Combine(Application.persistentDataPath, "Games", "103");

    /// <summary>The game as an earlier download left it.</summary>
    static void Installed(string version)
    {
        // Creates only the folder and the version pref, without the executable; the update test
        // later checks the executable exists.
        Directory.CreateDirectory(GameFolder);
        PlayerPrefs.SetString("103_VERSION", version);
    }

    [Fact]
    public void HybridClassroomPage_ShowsTheGameAndCarousel_CreateEventInTheWebViewAndBack()
    {
        Start();
        Do("click Canvas/Header/HybridClassroomBtn");
        // Waits for the two carousel images to load at 640x360; the third item is a video and gets
        // no picture.
        WaitFor(() => Screen.Count(l => l.Contains("picture 640x360")) == 2);
        Assert.Equal("Canvas/HybridClassroomTab/Game/Name \"Hybrid Classroom\"", Line("Canvas/HybridClassroomTab/Game/Name"));
        Assert.Contains("One lesson for the pupils", Line("Canvas/HybridClassroomTab/Description"));
        string[] media = Screen.Where(l => l.StartsWith("Canvas/HybridClassroomTab/Carousel/Items/")).ToArray();
        // Split('/') on "Canvas/HybridClassroomTab/Carousel/Items/<name> ..." puts the item name
        // at index 4, and Split(' ') drops the rest. The names are sorted because their order on
        // screen is not asserted.
        Assert.Equal(new[] { "classroom-1.png", "classroom-2.png", "intro.mp4" }, media.Select(l => l.Split('/')[4].Split(' ')[0]).OrderBy(n => n));
        Assert.Equal(2, media.Count(l => l.Contains("picture 640x360")));
        Find<HybridClassroomPage>().OpenCreateEventTab();
        // The web view logs its page on a later frame, hence the short wait.
        Do("wait 0.1");
        Assert.Contains("[web view] page https://connect.school-portal.example/members/ada/create-event/", Output.ToString());
        Assert.Null(Line("Canvas/HybridClassroomTab"));
        Do("click Canvas/WebView/CloseBtn");
        Assert.NotNull(Line("Canvas/HybridClassroomTab"));
    }

    [Fact]
    public void Guide_HostDownloadsWithProgress_CreatesTheEvent_Launches()
    {
        Start();
        Do("click Canvas/Header/HybridClassroomBtn");
        Assert.Equal(Dialogue + " \"Will you host the lesson or attend it?\"", Line(Dialogue));
        // Step 2 stays locked until the download finishes.
        Assert.EndsWith("locked", Line(Guide + "Step2"));
        Do("click " + Guide + "HostBtn", "click " + Guide + "Step1/DownloadBtn");
        // The first wait catches the bar partly filled, between 0 and 1. The second waits until
        // the progress block is hidden at the end.
        WaitFor(() => Line(Guide + "Step1/Progress/Bar")?.Contains("fill 0.") == true);
        Assert.Matches("fill 0\\.[0-9]+$", Line(Guide + "Step1/Progress/Bar"));
        WaitFor(() => Line(Guide + "Step1/Progress") == null);
        Assert.True(File.Exists(Path.Combine(GameFolder, "HybridClassroom.exe")));
        Assert.Equal(Dialogue + " \"Now create the event for your class.\"", Line(Dialogue));
        // Alpha 1 marks the unlocked step; the next step remains locked.
        Assert.Equal(Guide + "Step2 alpha 1", Line(Guide + "Step2"));
        Assert.EndsWith("locked", Line(Guide + "Step3"));
        // Closing the create-event web view counts as the event created and unlocks step 3.
        Do("click " + Guide + "Step2/CreateEventBtn", "click Canvas/WebView/CloseBtn");
        Assert.Equal(Dialogue + " \"Event created: launch the game when the lesson starts.\"", Line(Dialogue));
        Assert.Equal(Guide + "Step3 alpha 1", Line(Guide + "Step3"));
        // Launch logs "Starting" with the executable path and closes the dialogue box.
        Do("click " + Guide + "Step3/LaunchBtn");
        Assert.Contains("Starting " + Path.Combine(GameFolder, "HybridClassroom.exe"), Output.ToString());
        Assert.Null(Line(Guide + "DialogueBox"));
    }

    [Fact]
    public void Guide_LaunchUpdatesFirstWhenOneIsOut_DeleteRemovesTheGame()
    {
        Installed("1.0");
        // This pref marks the event as already created, so step 3 is available at once.
        PlayerPrefs.SetInt("HC_EVENT", 1);
        Start();
        Do("click Canvas/Header/HybridClassroomBtn");
        // Installed version 1.0 is older than the server's 1.1, so an update indicator shows.
        // Launch then updates instead of starting, stores 1.1, and clears the indicator.
        Assert.NotNull(Line(Guide + "Step3/UpdateIndicator"));
        Do("click " + Guide + "Step3/LaunchBtn");
        WaitFor(() => Line(Guide + "Step3/UpdateIndicator") == null);
        Assert.DoesNotContain("Starting", Output.ToString());
        Assert.Equal("1.1", PlayerPrefs.GetString("103_VERSION"));
        Assert.True(File.Exists(Path.Combine(GameFolder, "HybridClassroom.exe")));
        // Delete removes the game folder and resets the guide to step 1 with step 2 locked.
        Do("click " + Guide + "Step3/DeleteBtn");
        Assert.False(Directory.Exists(GameFolder));
        Assert.Equal(Guide + "Step1 alpha 1", Line(Guide + "Step1"));
        Assert.EndsWith("locked", Line(Guide + "Step2"));
    }

    [Fact]
    public void Guide_AttendeeSkipsTheEventStep_SkipTutorial_ThemeRefresh()
    {
        // 1.1 matches the server, so no update indicator appears.
        Installed("1.1");
        Start();
        // Attending hides step 2 and renumbers step 3 as "2. ".
        Do("click Canvas/Header/HybridClassroomBtn", "click " + Guide + "AttendBtn");
        Assert.Null(Line(Guide + "Step2"));
        Assert.Equal(Guide + "Step3/Text \"2. \"", Line(Guide + "Step3/Text"));
        Assert.Equal(Dialogue + " \"All set: launch the game when the lesson starts.\"", Line(Dialogue));
        Assert.Equal(Guide + "Step3 alpha 1", Line(Guide + "Step3"));
        Assert.Null(Line(Guide + "Step3/UpdateIndicator"));
        // Switching back to host locks step 3 again. Step 1 shows at alpha 0.5, and the dark theme
        // changes that to 0.1.
        Do("click " + Guide + "HostBtn");
        Assert.EndsWith("locked", Line(Guide + "Step3"));
        Assert.Equal(Guide + "Step1 alpha 0.5", Line(Guide + "Step1"));
        Do("click Canvas/Header/ThemeBtn");
        Assert.Equal(Guide + "Step1 alpha 0.1", Line(Guide + "Step1"));
        // Skip removes both the dialogue box and the black screen behind it.
        Do("click " + Guide + "DialogueBox/SkipBtn");
        Assert.Null(Line(Guide + "DialogueBox"));
        Assert.Null(Line(Guide + "BlackScreen"));
    }
}
