using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Recolours its Image with the theme's surface colour until Unregister or destroy. Unregister
/// also keeps a later Awake from registering it.
/// </summary>
public class ThemableUI : MonoBehaviour, IThemeObserver
{
    private bool _isRegistered = true;

    private void Awake()
    {
        if (_isRegistered)
        {
            ThemeManager.Instance.Register(this);
        }
    }

    public void OnThemeChanged(Theme theme)
    {
        GetComponent<Image>().color = theme.colorPalette.SurfaceColor;
    }

    public void Unregister()
    {
        _isRegistered = false;
        ThemeManager.Instance.Unregister(this);
    }

    private void OnDestroy()
    {
        Unregister();
    }
}
