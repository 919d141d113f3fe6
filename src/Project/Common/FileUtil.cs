using UnityEngine;

namespace Project.Common
{
  /// <summary>
  /// ファイル関連
  /// </summary>
  public static class FileUtil
  {
    /// <summary>
    /// キャッシュの設置パスを取得する
    /// </summary>
    public static string GetCachePath()
    {
      // Platform temporary cache folder; its files are not guaranteed to persist.
      return Application.temporaryCachePath;
    }
  }
}
