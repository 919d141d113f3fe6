/*
 * Instance gives one PlayData component: the cached one if set, else the first found in the scene,
 * else one added to a new GameObject named PlayData.
 */
using UnityEngine;

namespace Project.Common
{
  /// <summary>
  /// プレイデータ
  /// </summary>
  public class PlayData : MonoBehaviour
  {
    /// <summary>
    /// インスタンス
    /// </summary>
    private static PlayData instance;

    public static PlayData Instance
    {
      get
      {
        if (instance == null)
        {
          instance = FindObjectOfType(typeof(PlayData)) as PlayData;
          if (instance == null)
          {
            instance = new GameObject("PlayData").AddComponent<PlayData>();
          }
        }

        return instance;
      }
    }
  }
}
