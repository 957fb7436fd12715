using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// Fetches the bookshelf's files over HTTP, one request at a time: RequestETag asks for a file's ETag, StartDownload
/// writes a file to disk. The caller polls IsDownloaderBusy, then reads WasDownloadError and LastETagRequested.
/// </summary>
public class ElmeRoResourceDownloader : MonoBehaviour
{
    // Where the asset server is (scheme, host and port): when set, it takes the place of those of the addresses asked for.
    public string assetServerUrl;

    /// <summary>
    /// One client is shared by every downloader.
    /// </summary>
    private static readonly HttpClient _client = new HttpClient();
    private Task _request;

    public string LastETagRequested { get; private set; }
    public bool WasDownloadError { get; private set; }

    public bool IsDownloaderBusy
    {
        get
        {
            // False before the first request.
            return _request != null && !_request.IsCompleted;
        }
    }

    public void RequestETag(string url)
    {
        // Cleared first, so a failed or ETag-less response leaves it empty.
        LastETagRequested = string.Empty;
        Begin(async () =>
        {
            using (HttpResponseMessage response = await _client.SendAsync(new HttpRequestMessage(HttpMethod.Head, ServerUrl(url))))
            {
                response.EnsureSuccessStatusCode();
                LastETagRequested = response.Headers.ETag != null ? response.Headers.ETag.Tag : string.Empty;
            }
        });
    }

    public void StartDownload(string url, string dst)
    {
        Begin(async () =>
        {
            using (HttpResponseMessage response = await _client.GetAsync(ServerUrl(url)))
            {
                response.EnsureSuccessStatusCode();
                File.WriteAllBytes(dst, await response.Content.ReadAsByteArrayAsync());
            }
        });
    }

    private void Begin(Func<Task> request)
    {
        // Reset when a request starts. Read WasDownloadError only once IsDownloaderBusy is false.
        // Network errors, non-success statuses and write failures all set it.
        WasDownloadError = false;
        // Runs off the main thread. The two properties are written there and are meant to be read
        // after the task completes.
        _request = Task.Run(async () =>
        {
            try
            {
                await request();
            }
            catch (Exception)
            {
                WasDownloadError = true;
            }
        });
    }

    private string ServerUrl(string url)
    {
        if (string.IsNullOrEmpty(assetServerUrl))
        {
            return url;
        }
        // Keeps only the path and query of url. For example, assetServerUrl "S/" and url path
        // "/a/b.png?v=1" give "S/a/b.png?v=1".
        return assetServerUrl.TrimEnd('/') + new Uri(url).PathAndQuery;
    }
}
