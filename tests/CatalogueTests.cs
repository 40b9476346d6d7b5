/*
 * Tests for the explore tab's game catalogue. Each test first seeds the plan size through Billing
 * and, where needed, a saved selection in PlayerPrefs. It then builds the scene with Start and
 * drives it with clicks, pointer events and waits through Do. Results are read back from the
 * rendered Screen lines and from the stored "LocalContentDataList" string. The tests cover tile
 * order, pictures and gifs, and the selection rules against the plan limit, including the
 * confirmation popups and the direct calls that skip them. They also cover hover scaling and
 * opening a single game page.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class CatalogueTests : LauncherTest
{
    /// <summary>
    /// A stored selection list with one selected entry. The Select test asserts the saved string
    /// equals this exactly after confirming Space Math, so GameNumber 101 is the Space Math tile.
    /// </summary>
    const string Saved = "{\"LocalContents\":[{\"GameNumber\":\"101\",\"IsSelected\":true}]}";

    /// <summary>
    /// Gets the tile's ExploreItem component so a test can call its methods directly instead of
    /// clicking.
    /// </summary>
    static ExploreItem Tile(string name) => Player.Find(Items + name).GetComponent<ExploreItem>();

    [Fact]
    public void Catalogue_ShowsSortedTilesWithPictureGifAndSavedTick()
    {
        Billing.SetPlanForTest(3);
        PlayerPrefs.SetString("LocalContentDataList", Saved);
        Start();
        // Tile name lines look like Items + "<tile>/Name \"<text>\"", and Split('"')[1] takes the
        // quoted text. Screen lists objects in hierarchy order, so comparing against an
        // alphabetical array checks the sort.
        string[] names = Screen.Where(l => l.StartsWith(Items) && l.Contains("/Name ")).ToArray();
        Assert.Equal(new[] { "Animal Atlas", "Bubble Pop", "Hybrid Classroom", "Space Math" }, names.Select(l => l.Split('"')[1]));
        Assert.Contains("picture 320x180", Line(Items + "Animal Atlas/Picture"));
        // Line returns null when no active object has that path, so Bubble Pop shows no gif while
        // Space Math does.
        Assert.Null(Line(Items + "Bubble Pop/Gif"));
        Assert.NotNull(Line(Items + "Space Math/Gif"));
        Assert.EndsWith("[x]", Line(Items + "Space Math/Toggle"));
        Assert.EndsWith("[ ]", Line(Items + "Animal Atlas/Toggle"));
        Assert.Equal("Canvas/ExploreTab/Information \"Games left to choose: 2 of 3\"", Line("Canvas/ExploreTab/Information"));
    }

    [Fact]
    public void Catalogue_FailedFetchSaysSoOnThePage()
    {
        // Overwrites the config copied by the base constructor, pointing the catalogue at a file
        // the local server lacks. The 404 status then appears in the page text and no tiles are
        // built.
        File.WriteAllText(Path.Combine(Application.streamingAssetsPath, "APIConfig.json"), "{\"catalogue\": \"http://127.0.0.1:8765/missing.json\"}");
        Start();
        Assert.Contains("Could not load the games: ", Line("Canvas/ExploreTab/Information"));
        Assert.Contains("404", Line("Canvas/ExploreTab/Information"));
        Assert.DoesNotContain(Screen, l => l.StartsWith(Items));
    }

    [Fact]
    public void Select_ConfirmAddsAndSaves_CancelUnticks()
    {
        Billing.SetPlanForTest(2);
        Start();
        // Clicking an unticked toggle only asks through the confirmation popup. Cancelling leaves
        // the tile unticked and never creates the prefs key.
        Do("click " + Items + "Space Math/Toggle");
        Assert.Equal(Popup + "Message1 \"Do you want to add Space Math to your subscription?\"", Line(Popup + "Message1"));
        Do("click " + Popup + "CancelBtn");
        Assert.EndsWith("[ ]", Line(Items + "Space Math/Toggle"));
        Assert.False(PlayerPrefs.HasKey("LocalContentDataList"));
        // Confirming ticks the tile, shows its Tick child and stores the selection. It also lowers
        // the count to "1 of 2" and highlights the My Games button.
        Do("click " + Items + "Space Math/Toggle", "click " + Popup + "ConfirmBtn");
        Assert.EndsWith("[x]", Line(Items + "Space Math/Toggle"));
        Assert.NotNull(Line(Items + "Space Math/Toggle/Tick"));
        Assert.Equal(Saved, PlayerPrefs.GetString("LocalContentDataList"));
        Assert.Contains("1 of 2", Line("Canvas/ExploreTab/Information"));
        Assert.NotNull(Line("Canvas/Header/MyGamesBtn/Highlight"));
        Do("wait 0.2");
        Assert.Contains("scale 1.", Line("Canvas/Header/MyGamesBtn"));
    }

    [Fact]
    public void Select_AtThePlanLimitWarnsAndUndoesTheTick()
    {
        // The base constructor sets the plan to 0, so any selection is over the limit. The tick is
        // undone with a transient text popup instead of a confirmation.
        Start();
        Do("click " + Items + "Space Math/Toggle");
        Assert.Contains("To select more games please upgrade your subscription", Line("Canvas/PopUpText(Clone)/Text"));
        Assert.Null(Line(Popup + "Message1"));
        Assert.EndsWith("[ ]", Line(Items + "Space Math/Toggle"));
        // The warning text removes itself after about two seconds, so 2.1 s is enough.
        Do("wait 2.1");
        Assert.Null(Line("Canvas/PopUpText(Clone)"));
    }

    [Fact]
    public void Unselect_AsksThenRemoves_CancelKeeps_OnlyOnSnapsBack()
    {
        Billing.SetPlanForTest(2);
        PlayerPrefs.SetString("LocalContentDataList", Saved);
        Start();
        Do("click " + Items + "Space Math/Toggle");
        Assert.Contains("Are you sure you want to unselect this game?", Line(Popup + "Message1"));
        Assert.Null(Line(Popup + "Message2"));
        Do("click " + Popup + "CancelBtn");
        Assert.EndsWith("[x]", Line(Items + "Space Math/Toggle"));
        // Confirming an unselect shows the ClearSubsPopUp and keeps the entry in the stored list
        // with IsSelected false rather than deleting it.
        Do("click " + Items + "Space Math/Toggle", "click " + Popup + "ConfirmBtn");
        Assert.EndsWith("[ ]", Line(Items + "Space Math/Toggle"));
        Assert.NotNull(Line("ClearSubsPopUp(Clone)/Text"));
        Assert.Contains("\"IsSelected\":false", PlayerPrefs.GetString("LocalContentDataList"));
        // ForceToggleOn ticks without a popup. The private _toggleMode is then set to OnlyOn
        // through reflection, after which clicking the ticked toggle keeps it ticked and asks
        // nothing.
        Tile("Space Math").ForceToggleOn();
        Set(Tile("Space Math"), "_toggleMode", ExploreItem.ToggleMode.OnlyOn);
        Do("click " + Items + "Space Math/Toggle");
        Assert.EndsWith("[x]", Line(Items + "Space Math/Toggle"));
        Assert.Null(Line(Popup + "Message1"));
    }

    [Fact]
    public void ForceToggles_AndClearAll_SkipTheQuestions()
    {
        Start();
        // Forced ticks ignore the plan of 0 and are saved; Space Math is 101, so 104 is Animal
        // Atlas.
        Tile("Space Math").ForceToggleOn();
        Tile("Animal Atlas").ForceToggleOn();
        Assert.EndsWith("[x]", Line(Items + "Animal Atlas/Toggle"));
        Assert.Contains("\"GameNumber\":\"104\",\"IsSelected\":true", PlayerPrefs.GetString("LocalContentDataList"));
        // Clearing all unticks every tile and stores each entry as not selected, with no
        // confirmation or clear popup.
        Find<ExplorePage>().ClearAllExploreItemSelections();
        Assert.DoesNotContain(Screen, l => l.EndsWith("[x]"));
        Assert.DoesNotContain("true", PlayerPrefs.GetString("LocalContentDataList"));
        Assert.Null(Line(Popup + "Message1"));
        Assert.Null(Line("ClearSubsPopUp(Clone)"));
    }

    [Fact]
    public void Tiles_SortLookUpInformAndGrowOnHover()
    {
        Start();
        ExplorePage page = Find<ExplorePage>();
        ExploreItem tile = Tile("Space Math");
        // The content lookup returns the same tile instance that holds that content.
        Assert.Same(tile, page.GetExploreItemByContent(tile.GetContent()));
        // Moving Space Math to index 0 and re-sorting puts it back at index 3, the last of the
        // four alphabetical names.
        tile.transform.SetSiblingIndex(0);
        page.SortExploreItems();
        Assert.Same(tile.transform, tile.transform.parent.GetChild(3));
        page.UpdateInformation("Offline");
        Assert.Equal("Canvas/ExploreTab/Information \"Offline\"", Line("Canvas/ExploreTab/Information"));
        // Pointer enter on the picture scales the whole tile to 1.1 within 0.3 s. Exit returns it
        // to 1, so the line is the bare path again.
        Do("enter " + Items + "Space Math/Picture", "wait 0.3");
        Assert.Equal(Items + "Space Math scale 1.1,1.1,1.1", Line(Items + "Space Math"));
        Do("exit " + Items + "Space Math/Picture", "wait 0.3");
        Assert.Equal(Items + "Space Math", Line(Items + "Space Math"));
    }

    [Fact]
    public void SingleGamePage_OpensFromATileAndBackShowsTheTab()
    {
        Start();
        // OpenBtn replaces the explore tab with the single game page filled from the tile's
        // content, and BackBtn restores the tab.
        Do("click " + Items + "Space Math/OpenBtn");
        Assert.Equal("Canvas/SingleGamePage/Name \"Space Math\"", Line("Canvas/SingleGamePage/Name"));
        Assert.Contains("Fly a rocket", Line("Canvas/SingleGamePage/Description"));
        Assert.Contains("picture 320x180", Line("Canvas/SingleGamePage/Picture"));
        Assert.Null(Line("Canvas/ExploreTab"));
        Do("click Canvas/SingleGamePage/BackBtn");
        Assert.Null(Line("Canvas/SingleGamePage"));
        Assert.NotNull(Line("Canvas/ExploreTab"));
    }
}
