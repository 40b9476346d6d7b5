using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

/// <summary>
/// Fills the carousel with a game's pictures and videos in random order. Each item is named after
/// its file; a picture shows once it has downloaded.
/// </summary>
public class MediaCarouselExample : MonoBehaviour
{
    #region Serilized_Fields
    [SerializeField] private Transform _content;

    [SerializeField] private Image _mediaItemPrefab;
    #endregion

    #region Public_Methods
    /// <summary>
    /// Does nothing while the game is not known yet. onFilled, when given, runs once all items are in.
    /// </summary>
    public IEnumerator FillMediaItemsRandomly(Action onFilled, Content content)
    {
        if (content == null) yield break;

        for (int i = _content.childCount - 1; i >= 0; i--)
        {
            Destroy(_content.GetChild(i).gameObject);
        }
        string[] videoUrls = content.VideoUrls ?? new string[0];
        List<string> urls = (content.ImageUrls ?? new string[0]).Concat(videoUrls).ToList();
        while (urls.Count > 0)
        {
            string url = urls[Random.Range(0, urls.Count)];
            urls.Remove(url);
            Image item = Instantiate(_mediaItemPrefab, _content);
            item.name = Path.GetFileName(url);
            if (!videoUrls.Contains(url))
            {
                Singleton<APIManager>.Instance.GetRequest(url, null, (data) => item.sprite = ImageLoader.OnImageDownloadSuccess(data));
            }
            yield return null;
        }
        onFilled?.Invoke();
    }
    #endregion
}
