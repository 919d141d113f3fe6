/*
 * Keeps downloaded asset bundles as files in the cache directory. Each file is named by the bundle
 * name plus "_" plus the hash string, and starts with that hash string as UTF-8 bytes followed by
 * the bundle data. Save writes that layout. Load reads the prefix back, checks it against the
 * requested hash when the hash is valid, and opens the bundle at the prefix length as offset.
 * HasCache also accepts a file saved under the bare name, renaming it to the hashed name when its
 * prefix matches. LoadOrDownload tries Load first and otherwise runs a GET coroutine whose result
 * goes to the caller's callbacks; nothing here saves the download.
 */
using System.Collections;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Events;

namespace Project.Common
{
  /// <summary>
  /// AssetBundleのキャッシュ管理
  /// </summary>
  public class AssetBundleCacheManager : MonoBehaviour
  {
    /// <summary>
    /// インスタンス
    /// </summary>
    private static AssetBundleCacheManager instance;

    /// <summary>
    /// Lazily resolves the component: it reuses the cached reference, else searches the scene, and
    /// only while playing attaches a new one to the PlayData instance's GameObject, so in edit mode
    /// with none present it returns null.
    /// </summary>
    public static AssetBundleCacheManager Instance
    {
      get
      {
        if (instance == null)
        {
          instance = FindObjectOfType(typeof(AssetBundleCacheManager)) as AssetBundleCacheManager;
          if (instance == null && Application.isPlaying)
          {
            instance = PlayData.Instance.gameObject.AddComponent<AssetBundleCacheManager>();
          }
        }

        return instance;
      }
    }

    /// <summary>
    /// assetBundleNameからバンドル設置パスを取得する
    /// </summary>
    /// <param name="assetBundleName">assetBundleName</param>
    /// <returns>バンドル設置パス</returns>
    static public string GetPath(string assetBundleName)
    {
      // Joins with "/" without checking for an existing separator, so a name like "ui_common"
      // gives the cache path plus "/ui_common"; callers append "_" and the hash themselves to
      // reach the versioned file.
      return FileUtil.GetCachePath() + "/" + assetBundleName;
    }

    /// <summary>
    /// 指定バンドルのキャッシュが存在するか取得する
    /// </summary>
    /// <param name="assetBundleName">assetBundleName</param>
    /// <param name="hash">バージョン番号</param>
    static public bool HasCache(string assetBundleName, Hash128 hash)
    {
      // The versioned file name already encodes the hash, so this branch only checks that the file
      // is at least as long as the hash prefix; its content is not compared.
      var currentFile = new FileInfo(GetPath(assetBundleName + "_" + hash.ToString()));
      if (currentFile.Exists)
      {
        try
        {
          var verUint8Array = System.Text.Encoding.UTF8.GetBytes(hash.ToString());

          // Example: Hash128.ToString gives 32 hex characters, so a versioned file shorter than 32
          // bytes is reported as not cached.
          if (verUint8Array.Length + 0 <= currentFile.Length)
          { // 指定バージョンのfile存在ならtrue
            return true;
          }
          return false;
        }
        catch (System.Exception ex)
        {
          Debug.LogError(ex);
          return false;
        }
      }
      else
      {
        // 指定名のfileがあるか
        // 保存するときに使用したバージョンは先頭にhash文字列として格納されている
        var file = new FileInfo(GetPath(assetBundleName));
        // Handles a file stored under the bare name, whose first bytes are compared with the hash
        // string to decide whether it belongs to this version.
        if (file.Exists)
        {
          try
          {
            var verUint8Array = System.Text.Encoding.UTF8.GetBytes(hash.ToString());
            var readUint8Array = new byte[verUint8Array.Length];
            using (var fs = file.OpenRead())
            {
              // A file shorter than the prefix returns false before any comparison is made.
              if (readUint8Array.Length != fs.Read(readUint8Array, 0, readUint8Array.Length))
              {
                return false;
              }
            }
            // With an invalid hash, any readable bare-name file counts as cached and is not
            // renamed, so Load, which only looks at the hashed name, will not find it.
            if (hash.isValid)
            {
              // バージョンチェック
              if (true == readUint8Array.SequenceEqual(verUint8Array))
              {
                // バージョン一致ならキャッシュ内に存在するファイルと判定
                file.MoveTo(GetPath(assetBundleName + "_" + hash.ToString()));
              }
              else
              {
                // バージョン不一致ならキャッシュなしと判定
                return false;
              }
            }

            // Reached after a successful rename or when the hash is invalid; the read stream was
            // closed by the using block before MoveTo, so the rename does not run on an open file.
            return true;
          }
          catch (System.Exception ex)
          {
            Debug.LogError(ex);
            return false;
          }
        }
        else
        {
          return false;
        }

      }
    }

    /// <summary>
    /// Coroutine that sends a GET and ends by calling exactly one of onTimeOut, onFailed or
    /// onComplete, calling onRuntime once per frame while waiting; the request object is disposed
    /// when the using block ends, so callbacks should not keep it.
    /// </summary>
    private IEnumerator LoadAsync(string url, UnityAction<UnityWebRequest> onComplete, UnityAction<UnityWebRequest> onFailed, UnityAction<UnityWebRequest> onTimeOut, UnityAction<UnityWebRequest> onRuntime, float inTimeOut = 5f)
    {
      // Appends "&" if the URL already has a query and "?" otherwise, then "t=" and the local time
      // as yyyyMMddHHmmss, so two requests in the same second share a URL.
      var urlNow = url + (url.Contains("?") ? "&" : "?") + "t=" + System.DateTime.Now.ToString("yyyyMMddHHmmss");
      using (UnityWebRequest www = UnityWebRequest.Get(urlNow))
      {
        float time = 0f;
        bool isTimeOut = false;
        var progress = 0f;
        // The request is started without yielding on its operation; the loop below polls isDone
        // each frame so the stall timer can run.
        www.SendWebRequest();
        while (www.isDone == false)
        {
          // タイムアウト検知
          if (0f != inTimeOut)
          {
            // Timeout counts stalled time, not total time: it grows only while downloadProgress is
            // unchanged since the last frame and resets when progress moves, and an inTimeOut of 0
            // disables it. Example with inTimeOut 5 at 60 fps: about 300 frames without progress
            // trigger it.
            if (progress == www.downloadProgress)
            {
              // ダウンロード進行が止まっていたら経過時間加算
              time += Time.deltaTime;
              // 棄却時間を経過しているならタイムアウト
              if (time >= inTimeOut)
              {
                isTimeOut = true;
              }
            }
            else
            {
              // ダウンロードが進行していたら経過時間リセット
              time = 0f;
            }
            progress = www.downloadProgress;
          }

          // On timeout the loop exits before onRuntime and the yield, so onRuntime is not called
          // for the frame that times out.
          if (isTimeOut)
          {
            // ダウンロードを中断
            break;
          }

          onRuntime(www);
          yield return null;
        }
        if (isTimeOut)
        {
          onTimeOut(www);
        }
        else if (!string.IsNullOrEmpty(www.error))
        {
          // Any non-empty error string goes here; onComplete receives the request while it is
          // still inside the using block, so its downloaded data is readable there.
          onFailed(www);
        }
        else
        {
          onComplete(www);
        }
      }
    }

    /// <summary>
    /// アセットバンドルのダウンロード
    /// </summary>
    /// <param name="url">                 URL</param>
    /// <param name="assetBundleName">     管理名</param>
    /// <param name="onComplete">          完了処理</param>
    /// <param name="onFailed">            エラー処理</param>
    /// <param name="inTimeOut">           タイムアウト時間</param>
    public IEnumerator Download(string url, string assetBundleName, UnityAction<UnityWebRequest> onComplete, UnityAction<UnityWebRequest> onFailed, UnityAction<UnityWebRequest> onTimeOut, UnityAction<UnityWebRequest> onRuntime, float inTimeOut = 5f)
    {
      // The bundle URL is the base URL, "/", then the bundle name; the download result is not
      // written to the cache by this method.
      string urlFull = url + "/" + assetBundleName;
      return LoadAsync(urlFull, onComplete, onFailed, onTimeOut, onRuntime, inTimeOut);
    }

    /// <summary>
    /// キャッシュからアセットバンドルを読み込む
    /// </summary>
    /// <param name="assetBundleName">     管理名</param>
    public static AssetBundle Load(string assetBundleName, Hash128 hash)
    {
      // Only the hashed file name is checked, so a bare-name file is found only after HasCache has
      // renamed it.
      var currentFile = new FileInfo(GetPath(assetBundleName + "_" + hash.ToString()));
      if (!currentFile.Exists)
      {
        Debug.Log(GetPath(assetBundleName) + " が存在しない");
        return null;
      }

      try
      {
        var verUint8Array = System.Text.Encoding.UTF8.GetBytes(hash.ToString());
        using (var fs = currentFile.OpenRead())
        {
          var readUint8Array = new byte[verUint8Array.Length];
          if (readUint8Array.Length != fs.Read(readUint8Array, 0, readUint8Array.Length))
          {
            return null;
          }
          // With an invalid hash the prefix is skipped without comparison, so any file at that
          // path loads.
          if (hash.isValid)
          {
            // バージョンチェック
            if (false == readUint8Array.SequenceEqual(verUint8Array))
            {
              // バージョン不一致ならキャッシュから抹消
              fs.Close();
              // The stream is closed first so the file is not open when deleted; removing the
              // mismatching file makes the next LoadOrDownload call download again.
              currentFile.Delete();
              return null;
            }
          }

          // The offset equals the prefix length, so the bundle is read from just after the hash
          // string; a crc of 0 skips the CRC check.
          return AssetBundle.LoadFromFile(currentFile.FullName, 0, (ulong)readUint8Array.Length);
        }
      }
      catch (System.Exception ex)
      {
        Debug.LogError(ex);
        return null;
      }
    }

    /// <summary>
    /// DL兼Load
    /// </summary>
    /// <param name="url">                 url</param>
    /// <param name="assetBundleName">     ファイル名</param>
    /// <param name="hash">                ハッシュ</param>
    /// <param name="onLoad">              キャッシュから読み込んだ時の処理</param>
    /// <param name="onComplete">          完了処理</param>
    /// <param name="onFailed">            エラー処理</param>
    /// <param name="onTimeOut">           タイムアウト処理</param>
    /// <param name="onRuntime">           実行時処理</param>
    /// <param name="inTimeOut">           タイムアウト(デフォルト5秒)</param>
    public IEnumerator LoadOrDownload(string url, string assetBundleName, Hash128 hash, UnityAction<AssetBundle> onLoad, UnityAction<UnityWebRequest> onComplete, UnityAction<UnityWebRequest> onFailed, UnityAction<UnityWebRequest> onTimeOut, UnityAction<UnityWebRequest> onRuntime, float inTimeOut = 5f)
    {
      // A cache hit calls onLoad and waits one frame; a miss yields the download coroutine, so
      // onComplete receives the raw request and saving its bytes, for example with Save, is left
      // to the caller.
      var bundle = Load(assetBundleName, hash);
      if (null != bundle)
      {
        onLoad(bundle);
        yield return null;
      }
      else
      {
        yield return Download(url, assetBundleName, onComplete, onFailed, onTimeOut, onRuntime, inTimeOut);
      }
    }

    /// <summary>
    /// バンドルファイルをキャッシュディレクトリに書き出す
    /// </summary>
    /// <param name="assetBundleName">     管理名</param>
    /// <param name="bytes">               データ</param>
    static public bool Save(string assetBundleName, Hash128 hash, byte[] bytes)
    {
      var verUInt8Array = System.Text.Encoding.UTF8.GetBytes(hash.ToString());
      var currentFile = new FileInfo(GetPath(assetBundleName + "_" + hash.ToString()));
      try
      {
        // Creates the cache directory if it is missing and does nothing when it already exists.
        currentFile.Directory.Create();

        // Create truncates an existing file, so saving the same name and hash again overwrites it;
        // files for older hashes of the same name stay until Delete is called with that hash.
        using (var fs = currentFile.Create())
        {
          // バンドルのバージョン情報を頭に仕込んで保存しておく
          // 本処理のLoadが正常に行われるようにLoadに同様の処理を実施
          fs.Write(verUInt8Array, 0, verUInt8Array.Length);
          fs.Write(bytes, 0, bytes.Length);
        }
        return true;
      }
      catch (System.Exception e)
      {
        Debug.LogErrorFormat("AssetBundle 保存エラー({0}:{1})", assetBundleName, e.ToString());
        return false;
      }
    }

    /// <summary>
    /// assetBundleNameのバンドル削除
    /// </summary>
    /// <param name="assetBundleName">管理名</param>
    /// <param name="hash">バージョン番号(無効ならhash無しの旧ファイル)</param>
    static public bool Delete(string assetBundleName, Hash128 hash = default(Hash128))
    {
      // A valid hash targets the versioned file, while the default, invalid hash targets the
      // bare-name file.
      var file = new FileInfo(GetPath(hash.isValid ? assetBundleName + "_" + hash.ToString() : assetBundleName));
      if (file.Exists)
      {
        try
        {
          file.Delete();
          return true;
        }
        catch (System.Exception e)
        {
          Debug.LogErrorFormat("AssetBundle 削除エラー({0} : {1})", assetBundleName, e.ToString());
          return false;
        }
      }

      // A missing file counts as success, so deleting the same bundle twice returns true both
      // times.
      return true;
    }
  }
}
