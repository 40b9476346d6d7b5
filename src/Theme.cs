/*
 * Serializable theme data holding two colours, and an observer interface whose one method receives
 * a Theme.
 */
using System;
using UnityEngine;

public interface IThemeObserver
{
    void OnThemeChanged(Theme theme);
}

[Serializable]
public class Theme
{
    public ColorPalette colorPalette;
}

[Serializable]
public class ColorPalette
{
    public Color SurfaceColor;
    public Color HighlightColor;
}
