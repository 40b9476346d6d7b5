using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Light or dark theme, saved in PlayerPrefs. Observers get the current theme when they register
/// and the new one at every switch.
/// </summary>
public class ThemeManager : Singleton<ThemeManager>
{
    #region Private_Fields
    private const string DARK_THEME = "DARK_THEME";

    private readonly List<IThemeObserver> _observers = new List<IThemeObserver>();
    #endregion

    #region Serilized_Fields
    [SerializeField] private Theme _lightTheme;

    [SerializeField] private Theme _darkTheme;
    #endregion

    #region Public_Methods
    public bool IsDarkThemeActive()
    {
        return PlayerPrefs.GetInt(DARK_THEME) == 1;
    }

    public void Register(IThemeObserver observer)
    {
        _observers.Add(observer);
        observer.OnThemeChanged(CurrentTheme());
    }

    public void Unregister(IThemeObserver observer)
    {
        _observers.Remove(observer);
    }

    /// <summary>
    /// The theme button's OnClick.
    /// </summary>
    public void SwitchTheme()
    {
        PlayerPrefs.SetInt(DARK_THEME, IsDarkThemeActive() ? 0 : 1);
        foreach (IThemeObserver observer in _observers.ToList())
        {
            observer.OnThemeChanged(CurrentTheme());
        }
    }
    #endregion

    #region Private_Methods
    private Theme CurrentTheme()
    {
        return IsDarkThemeActive() ? _darkTheme : _lightTheme;
    }
    #endregion
}
