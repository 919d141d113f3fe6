// Unity エンジンの代役(stand-in)。Unity はどのレジストリにもないため、本プロジェクトのコードと
// その呼び出し元が使うメンバーだけを置く。StartCoroutine がエンジンのフレームループの代わりをする。
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
  public class Object
  {
    // シーン上のコンポーネント(AddComponent で登録)
    static readonly List<Object> scene = new List<Object>();

    public static Object FindObjectOfType(Type type)
    {
      lock (scene)
      {
        return scene.FirstOrDefault(type.IsInstanceOfType);
      }
    }

    internal static void Register(Object obj)
    {
      lock (scene)
      {
        scene.Add(obj);
      }
    }
  }

  public class GameObject : Object
  {
    public string name;

    public GameObject(string name)
    {
      this.name = name;
    }

    public T AddComponent<T>() where T : Component, new()
    {
      var component = new T { gameObject = this };
      Register(component);
      return component;
    }
  }

  public class Component : Object
  {
    public GameObject gameObject { get; internal set; }
  }

  public class MonoBehaviour : Component
  {
    /// <summary>
    /// フレームループ: routine を呼び出し元のスレッドで最後まで回す。
    /// yield return null で1フレーム、yield された IEnumerator は先に最後まで回す。
    /// </summary>
    public void StartCoroutine(IEnumerator routine)
    {
      // Unlike Unity, whose StartCoroutine returns at the first yield and runs the rest on later
      // frames, this blocks until the routine ends.
      var routines = new Stack<IEnumerator>();
      routines.Push(routine);
      var frame = Stopwatch.StartNew();
      while (routines.Count > 0)
      {
        var top = routines.Peek();
        if (!top.MoveNext())
        {
          routines.Pop();
        }
        else if (top.Current is IEnumerator inner)
        {
          routines.Push(inner);
        }
        else
        {
          // 次のフレーム(約60fps)
          Thread.Sleep(16);
          Time.deltaTime = (float)frame.Elapsed.TotalSeconds;
          frame.Restart();
        }
      }
    }
  }

  public static class Time
  {
    // 前のフレームからの実経過秒
    public static float deltaTime { get; internal set; }
  }

  public static class Application
  {
    /// <summary>
    /// Always true here; Unity gives false in the editor outside Play mode.
    /// </summary>
    public static bool isPlaying { get { return true; } }

    public static string temporaryCachePath { get; } = Path.Combine(Path.GetTempPath(), "UnityTemporaryCache");
  }

  public static class Debug
  {
    public static void Log(object message)
    {
      Console.WriteLine(message);
    }

    public static void LogError(object message)
    {
      Console.Error.WriteLine(message);
    }

    public static void LogErrorFormat(string format, params object[] args)
    {
      Console.Error.WriteLine(format, args);
    }
  }

  public struct Hash128
  {
    ulong high;
    ulong low;

    // 16進32桁
    public static Hash128 Parse(string hashString)
    {
      return new Hash128 { high = Convert.ToUInt64(hashString.Substring(0, 16), 16), low = Convert.ToUInt64(hashString.Substring(16, 16), 16) };
    }

    public bool isValid { get { return high != 0 || low != 0; } }

    public override string ToString()
    {
      return high.ToString("x16") + low.ToString("x16");
    }
  }

  public class AssetBundle : Object
  {
    // 読み込んだバンドルのバイト列(実エンジンはここからアセットを取り出す)
    public byte[] bytes { get; private set; }

    public static AssetBundle LoadFromFile(string path, uint crc, ulong offset)
    {
      if (!File.Exists(path))
      {
        return null;
      }
      // crc is ignored here, while Unity checks a nonzero crc before loading.
      return new AssetBundle { bytes = File.ReadAllBytes(path).Skip((int)offset).ToArray() };
    }
  }
}

namespace UnityEngine.Events
{
  public delegate void UnityAction<T0>(T0 arg0);
}
