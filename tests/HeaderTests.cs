/*
 * Tests for the launcher header. They check that the user and version text comes from the sign-in
 * and Application.version, and that the tab buttons recolour for the active tab and the theme.
 * Link buttons either open a URL, recorded in Application.openedURLs, after an optional
 * confirmation, or show a page in the in-app web view that hides the current tab until closed. The
 * Help and Profile dropdowns close each other. The profile picture loads asynchronously and logs
 * failures. Reset Settings wipes PlayerPrefs, including the file on disk, and loads the Login
 * scene.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class HeaderTests : LauncherTest
{
    const string Header = "Canvas/Header/";

    [Fact]
    public void Header_TabsSwitchWithColours_UserAndVersion_ThemeSwitch()
    {
        Start();
        Assert.Equal(Header + "UserName \"Ada Lovelace\"", Line(Header + "UserName"));
        Assert.Equal(Header + "UserEmail \"ada@school.example\"", Line(Header + "UserEmail"));
        // The base constructor sets Application.version to "1", which the header shows as
        // "Version: V1".
        Assert.Equal(Header + "Version \"Version: V1\"", Line(Header + "Version"));
        // In the light theme the active tab button is #3A7AD6 and inactive ones #F2F2F2; switching
        // to My Games swaps the two.
        Assert.Equal(Header + "ExploreBtn colour #3A7AD6", Line(Header + "ExploreBtn"));
        Do("click " + Header + "MyGamesBtn");
        Assert.NotNull(Line("Canvas/MyGamesTab/Title"));
        Assert.Null(Line("Canvas/ExploreTab"));
        Assert.Equal(Header + "MyGamesBtn colour #3A7AD6", Line(Header + "MyGamesBtn"));
        Assert.Equal(Header + "ExploreBtn colour #F2F2F2", Line(Header + "ExploreBtn"));
        // ThemeBtn turns the dark theme on; the active colour becomes #7A5BD6 and inactive buttons
        // #212121. Tile pictures are tinted white in that theme.
        Do("click " + Header + "ThemeBtn", "click " + Header + "SwevensvilleBtn");
        Assert.True(Find<ThemeManager>().IsDarkThemeActive());
        Assert.Equal(Header + "SwevensvilleBtn colour #7A5BD6", Line(Header + "SwevensvilleBtn"));
        Assert.Equal(Header + "MyGamesBtn colour #212121", Line(Header + "MyGamesBtn"));
        Do("click " + Header + "ExploreBtn");
        Assert.Contains("colour #FFFFFF picture", Line(Items + "Space Math/Picture"));
    }

    [Fact]
    public void HeaderLinks_OpenInTheBrowserOrWebView_DropdownsExcludeEachOther()
    {
        Start();
        // WebsiteBtn opens its URL straight away. ContactBtn closes the Help dropdown and first
        // asks through the confirmation popup, so cancelling opens nothing.
        Do("click " + Header + "WebsiteBtn", "click " + Header + "HelpBtn", "click " + Header + "HelpTab/ContactBtn");
        Assert.Null(Line(Header + "HelpTab"));
        Assert.DoesNotContain("https://www.learning-games.example/contact/", Application.openedURLs);
        Do("click " + Popup + "CancelBtn", "click " + Header + "HelpBtn", "click " + Header + "HelpTab/ContactBtn", "click " + Popup + "ConfirmBtn");
        Do("click " + Header + "HelpBtn", "click " + Header + "HelpTab/EventBtn", "click " + Header + "HelpTab/ReportBugBtn");
        // GetRange(Count - 4, 3) takes the first three of the last four URLs: website, contact
        // after confirming, and create event. The fourth, [^1], is the bug-report form.
        Assert.Equal(new[] { "https://www.learning-games.example/", "https://www.learning-games.example/contact/",
            "https://connect.example/members/ada/create-event/" }, Application.openedURLs.GetRange(Application.openedURLs.Count - 4, 3));
        Assert.StartsWith("https://docs.google.com/forms/", Application.openedURLs[^1]);
        // Opening one dropdown closes the other, in both directions.
        Do("click " + Header + "ProfileBtn");
        Assert.Null(Line(Header + "HelpTab"));
        Assert.NotNull(Line(Header + "ProfileTab"));
        Do("click " + Header + "HelpBtn");
        Assert.Null(Line(Header + "ProfileTab"));
        Assert.NotNull(Line(Header + "HelpTab"));
        // My Account shows its page in the web view, which the stub logs as "[web view] page", and
        // hides the explore tab until CloseBtn.
        Do("click " + Header + "ProfileBtn", "click " + Header + "ProfileTab/MyAccountBtn");
        Assert.Contains("[web view] page https://connect.example/members/ada/settings/", Output.ToString());
        Assert.Null(Line("Canvas/ExploreTab"));
        Do("click Canvas/WebView/CloseBtn");
        Assert.NotNull(Line("Canvas/ExploreTab"));
    }

    [Fact]
    public void ProfilePicture_LoadsTheAvatarThenItsPicture_UnknownUserLogsTheError()
    {
        Start();
        // The picture arrives after an avatar lookup and an image download, so the test polls
        // until the line shows a 96x96 picture.
        WaitFor(() => Line(Header + "ProfilePicture").Contains("picture"));
        Assert.Contains("picture 96x96", Line(Header + "ProfilePicture"));
        // The user signed in here is unknown to the content server, so the second Start logs the
        // 404 with an "Error is" prefix and the picture stays unset.
        LauncherScene.SignIn("7", "Bo", "bo@school.example", "bo");
        Start();
        WaitFor(() => Output.ToString().Contains("Error is"));
        Assert.DoesNotContain("picture", Line(Header + "ProfilePicture"));
        Assert.Contains("Error is Response status code does not indicate success: 404", Output.ToString());
    }

    [Fact]
    public void ResetSettings_ClearsAllPrefsAndLogsOut()
    {
        // A key the launcher never sets, used to check that the reset removes every pref and not
        // just its own.
        PlayerPrefs.SetInt("HC_PLAYED", 1);
        Start();
        Do("click " + Header + "ProfileBtn", "click " + Header + "ProfileTab/ResetSettingsBtn");
        Assert.False(PlayerPrefs.HasKey("HC_PLAYED"));
        Assert.False(PlayerPrefs.HasKey(LoginManager.USER_NAME));
        // Also checks the prefs file under persistentDataPath, so the wipe must be written to
        // disk.
        Assert.DoesNotContain("HC_PLAYED", File.ReadAllText(Path.Combine(Application.persistentDataPath, "PlayerPrefs.json")));
        Assert.Contains("[scene] Login", Output.ToString());
        Assert.Null(Line("Canvas"));
    }
}
