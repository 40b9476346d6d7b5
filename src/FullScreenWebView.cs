/*
 * Shows a full-screen web view fitted to _webUI. EnableWebView activates the object and requests
 * the view one frame later, and disabling the object runs the close callback and disposes the
 * view. Only one view is held; a request while one exists is refused with an error log.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FullScreenWebView : MonoBehaviour
{
    private IALWebView _aLWebView;

    [SerializeField] private RectTransform _webUI;

    private System.Action _onClose;

    public void EnableWebView(string url, System.Action onClose = null)
    {
        gameObject.SetActive(true);
        _onClose = onClose;
        StartCoroutine(CreateWebView(url));
    }

    private IEnumerator CreateWebView(string url)
    {
        yield return null;
        if (_aLWebView == null)
        {
            WebViewFactory.GetWebView(webView =>
            {
                _aLWebView = webView;

                _aLWebView.LoadURL(url);

                _aLWebView.Resize(_webUI, 2f);
            });
        }
        else
        {
            Debug.LogError("Al WebView is already exists");
        }
    }

    private void OnRectTransformDimensionsChange()
    {
        if (_aLWebView != null)
        {
            _aLWebView.Resize(_webUI, 2f);
        }
    }

    private void OnDisable()
    {
        // Cleared after use, so the callback fires once per EnableWebView call.
        _onClose?.Invoke();
        _onClose = null;

        if (_aLWebView != null)
        {
            WebViewFactory.DisposeWebView();
            _aLWebView = null;
        }
        else
        {
            Debug.LogError("Al WebView is not found");
        }
    }
}
