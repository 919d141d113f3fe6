// Unity の役を務める例: コンポーネントを取り、コルーチンを回し、結果を表示する。
//   dotnet run --project example -- URL NAME HASH
//   dotnet run --project example -- studymap major|medium|small FILE
using System;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;
using Project.Common;
using UnityEngine;

// Parses a saved raw reply instead of calling the server, so a parser can be tried on a file; the
// mode word picks which of the three parsers runs.
if (args.Length == 3 && args[0] == "studymap")
{
  var result = new ApiResult(File.ReadAllText(args[2]));
  object parsed = args[1] switch
  {
    "major" => WebApiManager.StudyMapMajorResponse.ParseResult(result),
    "medium" => WebApiManager.StudyMapMediumResponse.ParseResult(result),
    "small" => WebApiManager.StudyMapSmallResponse.ParseResult(result),
    _ => throw new ArgumentException("major, medium or small: " + args[1]),
  };
  Console.WriteLine(parsed == null ? "ParseResult gave null" : JsonSerializer.Serialize(parsed, new JsonSerializerOptions { IncludeFields = true, WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));
  return 0;
}
if (args.Length != 3)
{
  Console.Error.WriteLine("usage: URL NAME HASH | studymap major|medium|small FILE");
  return 2;
}

string url = args[0], name = args[1];
var hash = Hash128.Parse(args[2]);
var manager = AssetBundleCacheManager.Instance;
Console.WriteLine("cached: " + AssetBundleCacheManager.HasCache(name, hash));
var ended = "";
// StartCoroutine returns only after the routine ends, so ended already holds the outcome when it
// is printed below; a fresh download is saved under name and hash and then read back to show that
// the cache works.
manager.StartCoroutine(manager.LoadOrDownload(url, name, hash,
  bundle => ended = "loaded " + bundle.bytes.Length + " bytes from the cache, nothing downloaded",
  www =>
  {
    AssetBundleCacheManager.Save(name, hash, www.downloadHandler.data);
    ended = "downloaded and saved; loaded " + AssetBundleCacheManager.Load(name, hash).bytes.Length + " bytes";
  },
  www => ended = "failed: " + www.error,
  www => ended = "timed out",
  www => { }));
Console.WriteLine(ended);
return 0;
