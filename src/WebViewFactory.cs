using System;
using UnityEngine;

public interface IALWebView
{
    void LoadURL(string url);

    void Resize(RectTransform rect, float scale);
}

/// <summary>
/// Makes the one web view, over the embedded browser, and disposes it.
/// </summary>
public static class WebViewFactory
{
    private static DesktopWebView _webView;

    public static void GetWebView(Action<IALWebView> callback)
    {
        _webView = new DesktopWebView();
        callback(_webView);
    }

    public static void DisposeWebView()
    {
        _webView?.Close();
        _webView = null;
    }
}

public class DesktopWebView : IALWebView
{
    private readonly EmbeddedBrowser _browser = new EmbeddedBrowser();

    public void LoadURL(string url)
    {
        _browser.Load(url);
    }

    /// <summary>
    /// Fits the page to the rect, in pixels at the given scale.
    /// </summary>
    public void Resize(RectTransform rect, float scale)
    {
        _browser.Fit(Mathf.RoundToInt(rect.rect.width * scale), Mathf.RoundToInt(rect.rect.height * scale));
    }

    public void Close()
    {
        _browser.Close();
    }
}
