using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// HTTP requests whose callbacks run on the main thread: a coroutine waits for each request.
/// </summary>
public class APIManager : MonoBehaviour
{
    #region Private_Fields
    private static readonly HttpClient _client = new HttpClient();
    #endregion

    #region Public_Methods
    public void GetRequest(string url, Dictionary<string, string> headers, Action<byte[]> onSuccess, Action<string> onError = null)
    {
        var request = new HttpRequestMessage(HttpMethod.Get, url);
        foreach (var header in headers ?? new Dictionary<string, string>())
        {
            request.Headers.Add(header.Key, header.Value);
        }
        StartCoroutine(WaitFor(Send(request, response => response.Content.ReadAsByteArrayAsync()), onSuccess, onError));
    }

    /// <summary>
    /// The size in bytes that the server gives for the file, without downloading it.
    /// </summary>
    public void GetFileSize(string url, Action<long> onSize)
    {
        StartCoroutine(WaitFor(Send(new HttpRequestMessage(HttpMethod.Head, url), response => Task.FromResult(response.Content.Headers.ContentLength ?? 0)),
            onSize, (error) => Debug.LogError("File size of " + url + ": " + error)));
    }

    /// <summary>
    /// Writes the file at path, moving content.DownloadPrecent from 0 to 1 as it arrives.
    /// </summary>
    public void DownloadFile(string url, string path, Action<string> onSuccess, Action<string> onError, Content content)
    {
        content.DownloadPrecent = 0;
        StartCoroutine(WaitFor(Send(new HttpRequestMessage(HttpMethod.Get, url), async response =>
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            long total = response.Content.Headers.ContentLength ?? -1;
            long received = 0;
            var buffer = new byte[65536];
            using (Stream source = await response.Content.ReadAsStreamAsync())
            using (FileStream file = File.Create(path))
            {
                for (int read; (read = await source.ReadAsync(buffer)) > 0;)
                {
                    await file.WriteAsync(buffer.AsMemory(0, read));
                    received += read;
                    if (total > 0) content.DownloadPrecent = (float)received / total;
                }
            }
            content.DownloadPrecent = 1;
            return path;
        }), onSuccess, onError));
    }
    #endregion

    #region Private_Methods
    private static async Task<T> Send<T>(HttpRequestMessage request, Func<HttpResponseMessage, Task<T>> read)
    {
        using (HttpResponseMessage response = await _client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead))
        {
            response.EnsureSuccessStatusCode();
            return await read(response);
        }
    }

    private IEnumerator WaitFor<T>(Task<T> task, Action<T> onSuccess, Action<string> onError)
    {
        // As with a web request, the callback comes in a later frame, never during the call.
        do
        {
            yield return null;
        } while (!task.IsCompleted);
        if (task.IsCompletedSuccessfully)
        {
            onSuccess?.Invoke(task.Result);
        }
        else
        {
            onError?.Invoke(task.Exception.GetBaseException().Message);
        }
    }
    #endregion
}
