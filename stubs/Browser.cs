// Stand-in for the embedded browser (a renderer) behind IALWebView: it renders nothing, and
// records and prints the page it loads and the size it is fitted to.
using System;

public class EmbeddedBrowser
{
    public string Url { get; private set; }
    public int Width { get; private set; }
    public int Height { get; private set; }

    public void Load(string url)
    {
        Url = url;
        Console.WriteLine("[web view] page " + url);
    }

    public void Fit(int width, int height)
    {
        (Width, Height) = (width, height);
        Console.WriteLine($"[web view] fitted to {width}x{height}");
    }

    public void Close() => Console.WriteLine("[web view] closed");
}
