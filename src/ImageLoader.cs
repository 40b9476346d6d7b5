/*
 * Turns encoded image bytes into a centred sprite at 100 pixels per unit. The image is shrunk,
 * keeping its aspect ratio, when it exceeds the optional maximum sizes.
 */
using UnityEngine;

public class ImageLoader
{
    public static Sprite OnImageDownloadSuccess(byte[] data, int? maxWidth = null, int? maxHeight = null)
    {
        return ConvertToSprite(data, maxWidth, maxHeight);    
    }

    private static Sprite ConvertToSprite(byte[] data, int? maxWidth, int? maxHeight)
    {
        // The 2x2 size is only a start. LoadImage resizes the texture to the decoded image and
        // returns false for unreadable data, in which case the texture is destroyed and null is
        // returned.
        var texture = new Texture2D(2, 2, TextureFormat.RGBA32, false);
        if (texture.LoadImage(data))
        {
            var originalWidth = texture.width;
            var originalHeight = texture.height;
            // A missing or larger limit means no limit on that side, so a resize happens only when
            // a limit is below the image size.
            if (!maxWidth.HasValue || maxWidth >= originalWidth)
            {
                maxWidth = originalWidth;
            }
            if (!maxHeight.HasValue || maxHeight >= originalHeight)
            {
                maxHeight = originalHeight;
            }
            if (maxWidth < originalWidth || maxHeight < originalHeight)
            {
                texture = ResizeTexture(texture, maxWidth.Value, maxHeight.Value);
            }
            return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100.0f);
        }
        else
        {
            Debug.LogError("Failed to load image.");
            Object.Destroy(texture);
            return null;
        }
    }

    private static Texture2D ResizeTexture(Texture2D source, int maxWidth, int maxHeight)
    {
        var aspect = (float)source.width / source.height;
        // Scales by the tighter ratio. For 400x200 into 100x100 the ratios are 0.25 and 0.5, so
        // the height becomes round(100 / 2) = 50, giving 100x50.
        if ((float)maxWidth / source.width < (float)maxHeight / source.height)
        {
            maxHeight = Mathf.RoundToInt(maxWidth / aspect);
        }
        else
        {
            maxWidth = Mathf.RoundToInt(maxHeight * aspect);
        }
        // ReadPixels copies from the active render texture, so the blit target must be made active
        // first. It is cleared and released afterwards, and the source is destroyed, so the caller
        // keeps only the new texture.
        var rt = RenderTexture.GetTemporary(maxWidth, maxHeight, 0, RenderTextureFormat.ARGB32);
        RenderTexture.active = rt;
        Graphics.Blit(source, rt);
        var resizedTexture = new Texture2D(maxWidth, maxHeight, source.format, false);
        resizedTexture.ReadPixels(new Rect(0, 0, maxWidth, maxHeight), 0, 0);
        resizedTexture.Apply();
        RenderTexture.active = null;
        RenderTexture.ReleaseTemporary(rt);
        Object.Destroy(source);
        return resizedTexture;
    }
}
