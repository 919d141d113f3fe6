// Unity エンジンの UnityWebRequest の代役(stand-in)。HttpClient で実際に GET を行う。
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
  public class DownloadHandler
  {
    public byte[] data { get; internal set; }
  }

  public class UnityWebRequest : IDisposable
  {
    static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

    readonly string url;
    readonly CancellationTokenSource cancel = new CancellationTokenSource();
    long received;
    long length;
    volatile bool done;

    public DownloadHandler downloadHandler { get; } = new DownloadHandler();

    public string error { get; private set; }

    public bool isDone { get { return done; } }

    // 受信済みバイト数 / Content-Length
    public float downloadProgress
    {
      get { return Interlocked.Read(ref length) > 0 ? (float)Interlocked.Read(ref received) / length : 0f; }
    }

    UnityWebRequest(string url)
    {
      this.url = url;
    }

    public static UnityWebRequest Get(string uri)
    {
      return new UnityWebRequest(uri);
    }

    /// <summary>
    /// Returns nothing here, while Unity returns an async operation that a coroutine can yield.
    /// </summary>
    public void SendWebRequest()
    {
      _ = Receive();
    }

    async Task Receive()
    {
      try
      {
        using (var response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, cancel.Token))
        {
          if (!response.IsSuccessStatusCode)
          {
            error = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
          }
          Interlocked.Exchange(ref length, response.Content.Headers.ContentLength ?? 0);
          var body = new MemoryStream();
          var stream = await response.Content.ReadAsStreamAsync(cancel.Token);
          var buffer = new byte[8192];
          int count;
          while ((count = await stream.ReadAsync(buffer, cancel.Token)) > 0)
          {
            body.Write(buffer, 0, count);
            Interlocked.Add(ref received, count);
          }
          downloadHandler.data = body.ToArray();
        }
      }
      catch (Exception e)
      {
        error = e.Message;
      }
      done = true;
    }

    public void Dispose()
    {
      cancel.Cancel();
    }
  }
}
