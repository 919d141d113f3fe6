/*
 * Runs Download and LoadOrDownload against a local TCP listener that answers with a fixed status
 * and body. StartCoroutine here returns only after the routine ends, so each test can check
 * straight away which End callback ran last, as recorded in ended, data and error. The callbacks
 * are passed in the order completion, failure, timeout, then one that runs repeatedly while
 * waiting; the timeout test also passes a 0.5 second limit.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Project.Common;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using Xunit;

namespace Project.Common.Tests
{
  // アセットサーバーの代わりのループバックのリスナー(status が null なら応答しない)
  sealed class LoopbackServer : IDisposable
  {
    /// <summary>
    /// Port 0 lets the system choose a free port, which url reads back.
    /// </summary>
    readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
    public readonly List<string> requests = new List<string>();

    public LoopbackServer(string status, byte[] body)
    {
      listener.Start();
      // With a null status the listener still accepts connections but never replies, which gives
      // the timeout case.
      if (status != null)
      {
        _ = Serve(status, body);
      }
    }

    public string url { get { return "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port; } }

    async Task Serve(string status, byte[] body)
    {
      // Serves each connection in turn until Stop makes the pending accept fail, ending this
      // discarded task.
      while (true)
      {
        using (var client = await listener.AcceptTcpClientAsync())
        {
          var stream = client.GetStream();
          var reader = new StreamReader(stream);
          // Only the request line is kept, for example GET /download?t=... HTTP/1.1.
          var request = await reader.ReadLineAsync();
          lock (requests)
          {
            requests.Add(request);
          }
          // Reads past the headers up to the blank line that ends them, so the reply goes out
          // after the whole request.
          while (!string.IsNullOrEmpty(await reader.ReadLineAsync()))
          {
          }
          // Content-Length gives the client the total for its progress, and closing the connection
          // ends the body.
          await stream.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n"));
          await stream.WriteAsync(body);
        }
      }
    }

    public void Dispose()
    {
      listener.Stop();
    }
  }

  public class DownloadTests
  {
    static readonly Hash128 hash = Hash128.Parse("00000000000000000000000000000abc");
    static readonly byte[] body = Encoding.ASCII.GetBytes("bundle body");

    // どのコールバックで終わったか、その時の要求の body と error
    string ended;
    byte[] data;
    string error;

    UnityAction<UnityWebRequest> End(string how)
    {
      // Captures the request's data and error at the moment this callback runs.
      return www => { ended = how; data = www.downloadHandler.data; error = www.error; };
    }

    // Unity のフレームループの代わり
    static void Run(IEnumerator routine)
    {
      AssetBundleCacheManager.Instance.StartCoroutine(routine);
    }

    [Fact]
    public void DownloadGivesTheBodyThatSaveAndLoadKeep()
    {
      using (var server = new LoopbackServer("200 OK", body))
      {
        // The test expects Download to request url/name with a t query of 14 digits.
        Run(AssetBundleCacheManager.Instance.Download(server.url, "download", End("complete"), End("failed"), End("timeout"), www => { }));

        Assert.Equal("complete", ended);
        Assert.Matches(@"^GET /download\?t=\d{14} HTTP/1.1$", server.requests[0]);
        // Round-trips the downloaded bytes through Save and Load.
        AssetBundleCacheManager.Save("download", hash, data);
        Assert.Equal(body, AssetBundleCacheManager.Load("download", hash).bytes);
      }
    }

    [Fact]
    public void DownloadFailsOnAnHttpError()
    {
      using (var server = new LoopbackServer("404 Not Found", new byte[0]))
      {
        Run(AssetBundleCacheManager.Instance.Download(server.url, "missing", End("complete"), End("failed"), End("timeout"), www => { }));

        Assert.Equal("failed", ended);
        // The error text carries the status code, as in HTTP/1.1 404 Not Found.
        Assert.Contains("404", error);
      }
    }

    [Fact]
    public void DownloadTimesOutWithoutProgress()
    {
      using (var server = new LoopbackServer(null, null))
      {
        var frames = 0;
        var clock = Stopwatch.StartNew();
        Run(AssetBundleCacheManager.Instance.Download(server.url, "silent", End("complete"), End("failed"), End("timeout"), www => frames++, 0.5f));

        Assert.Equal("timeout", ended);
        // At least 0.5 s shows that it waited the full limit; 5 s bounds the wait.
        Assert.InRange(clock.Elapsed.TotalSeconds, 0.5, 5);
        // More than one call shows that the routine kept yielding frames while it waited.
        Assert.True(frames > 1);
      }
    }

    [Fact]
    public void LoadOrDownloadRequestsOnlyWhenTheVersionIsNotCached()
    {
      using (var server = new LoopbackServer("200 OK", body))
      {
        var manager = AssetBundleCacheManager.Instance;
        // Deleting first makes the first run download.
        AssetBundleCacheManager.Delete("either", hash);
        Run(manager.LoadOrDownload(server.url, "either", hash, bundle => ended = "cache", End("complete"), End("failed"), End("timeout"), www => { }));
        Assert.Equal("complete", ended);

        AssetBundleCacheManager.Save("either", hash, data);
        // Clearing data means the next assertion can pass only through the cache callback.
        data = null;
        Run(manager.LoadOrDownload(server.url, "either", hash, bundle => data = bundle.bytes, End("complete"), End("failed"), End("timeout"), www => { }));
        Assert.Equal(body, data);
        // Only one request reached the server, so the second run did not download.
        Assert.Single(server.requests);
      }
    }
  }
}
