/*
 * Tests for three shared views. The full-screen web view fits itself to its rect, refits when the
 * rect changes, and calls back on close. The image loader turns downloaded bytes into a sprite
 * scaled within a maximum size. The flip card tilts on hover and click, while a tile's gif
 * flipbook advances its frames.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class ViewTests : LauncherTest
{
    [Fact]
    public void WebView_LoadsFittedToItsRect_RefitsOnResize_CloseDisposesAndCallsBack()
    {
        Start();
        bool closed = false;
        Find<FullScreenWebView>().EnableWebView("https://pages.example/a", () => closed = true);
        Do("wait 0.1");
        Assert.Contains("[web view] page https://pages.example/a", Output.ToString());
        // The web view is fitted at twice its rect's size: setting sizeDelta to 1000x500 logs
        // 2000x1000. That refit is logged without running a frame.
        Assert.Contains("[web view] fitted to 3840x2000", Output.ToString());
        Player.Find("Canvas/WebView").GetComponent<RectTransform>().sizeDelta = new Vector2(1000, 500);
        Assert.Contains("[web view] fitted to 2000x1000", Output.ToString());
        Do("click Canvas/WebView/CloseBtn");
        Assert.True(closed);
        Assert.EndsWith("[web view] closed", Output.ToString().Trim());
    }

    [Fact]
    public void Images_BytesBecomeASpriteScaledWithinTheMaximum_BadBytesGiveAnError()
    {
        // Reads the stub's 320x180 picture, four folders up from the working directory.
        byte[] png = File.ReadAllBytes(Path.Combine("..", "..", "..", "..", "stubs", "content", "images", "space-math.png"));
        // The image is scaled to fit within the maximum while keeping its shape: min(160/320,
        // 160/180) = 0.5 gives 160x90.
        Sprite sprite = ImageLoader.OnImageDownloadSuccess(png, 160, 160);
        Assert.Equal((160, 90), (sprite.texture.width, sprite.texture.height));
        // A maximum of 400 is above the width, so the width stays 320 and is never enlarged.
        Assert.Equal(320, ImageLoader.OnImageDownloadSuccess(png, 400).texture.width);
        // Bytes that are not an image give null and log "Failed to load image.".
        Assert.Null(ImageLoader.OnImageDownloadSuccess(new byte[] { 1, 2, 3 }));
        Assert.Contains("Failed to load image.", Output.ToString());
    }

    [Fact]
    public void FlipCard_TiltsOnHoverAndClick_FlipbookPlaysItsFrames()
    {
        const string Face = "Canvas/SwevensvilleTab/Card/Face";
        Start();
        // The gif frame changes within 0.15 s.
        string frame = Line(Items + "Space Math/Gif/Frame");
        Do("wait 0.15");
        Assert.NotEqual(frame, Line(Items + "Space Math/Gif/Frame"));
        // Hovering the card face tilts it to rotation 90,0,0 within 0.6 s, and exit brings it back
        // to no rotation. Clicks toggle the same two states.
        Do("click Canvas/Header/SwevensvilleBtn", "enter " + Face, "wait 0.6");
        Assert.Contains("rotation 90,0,0", Line(Face));
        Do("exit " + Face, "wait 0.6");
        Assert.DoesNotContain("rotation", Line(Face));
        Do("click " + Face, "wait 0.6");
        Assert.Contains("rotation 90,0,0", Line(Face));
        Do("click " + Face, "wait 0.6");
        Assert.DoesNotContain("rotation", Line(Face));
    }
}
