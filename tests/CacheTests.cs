/*
 * Tests the asset-bundle file cache through its static calls, one test at a time as the assembly
 * attribute sets. A cached file holds the 32-character hex hash as a header, then the bundle
 * bytes. Write fakes a bare file named only by name, so tests can check that HasCache moves such a
 * file to name_hash when its header matches, and that Load deletes a name_hash file whose header
 * differs. Each test uses its own names, so files left by other tests do not interfere.
 */
using System.IO;
using System.Linq;
using System.Text;
using Project.Common;
using UnityEngine;
using Xunit;

// Unity と同じく、エンジンの上のコードは一度に一つのスレッドで動かす
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Project.Common.Tests
{
  public class CacheTests
  {
    /// <summary>
    /// Its ToString gives this same 32-digit lowercase text, which the header check below expects.
    /// </summary>
    static readonly Hash128 hash = Hash128.Parse("0123456789abcdef0123456789abcdef");
    static readonly Hash128 other = Hash128.Parse("fedcba9876543210fedcba9876543210");
    static readonly byte[] body = { 1, 2, 3, 4 };

    // name のファイルに header と body を直接書く(前回の name_hash は消す)
    static void Write(string name, Hash128 header)
    {
      Directory.CreateDirectory(FileUtil.GetCachePath());
      // Clearing any earlier name_hash leaves only the bare file written next to decide what
      // HasCache or Load see.
      File.Delete(AssetBundleCacheManager.GetPath(name + "_" + hash));
      // The header is the UTF-8 of the hex text, 32 bytes, followed directly by the body.
      File.WriteAllBytes(AssetBundleCacheManager.GetPath(name), Encoding.UTF8.GetBytes(header.ToString()).Concat(body).ToArray());
    }

    [Fact]
    public void SaveWritesHashHeaderThenBytesMakingTheFolder()
    {
      var folder = AssetBundleCacheManager.GetPath("save-folder");
      // Removing the folder first means Save must create it for the test to pass.
      if (Directory.Exists(folder))
      {
        Directory.Delete(folder, true);
      }

      Assert.True(AssetBundleCacheManager.Save("save-folder/bundle", hash, body));

      var written = File.ReadAllBytes(AssetBundleCacheManager.GetPath("save-folder/bundle_" + hash));
      Assert.Equal("0123456789abcdef0123456789abcdef", Encoding.UTF8.GetString(written, 0, 32));
      // Everything after the 32-byte header must equal the body.
      Assert.Equal(body, written.Skip(32));
    }

    [Fact]
    public void HasCacheFindsTheVersionAndMovesAnOlderFileWithThatHeader()
    {
      AssetBundleCacheManager.Save("has-current", hash, body);
      Assert.True(AssetBundleCacheManager.HasCache("has-current", hash));

      Write("has-bare", hash);
      Assert.True(AssetBundleCacheManager.HasCache("has-bare", hash));
      // The bare file is gone and name_hash now exists, so it was moved, not copied.
      Assert.False(File.Exists(AssetBundleCacheManager.GetPath("has-bare")));
      Assert.True(File.Exists(AssetBundleCacheManager.GetPath("has-bare_" + hash)));
    }

    [Fact]
    public void HasCacheIsFalseForAnotherHeaderOrNoFile()
    {
      Write("has-bare-other", other);
      Assert.False(AssetBundleCacheManager.HasCache("has-bare-other", hash));
      // A header for another hash leaves the bare file where it was.
      Assert.True(File.Exists(AssetBundleCacheManager.GetPath("has-bare-other")));

      Assert.False(AssetBundleCacheManager.HasCache("has-none", hash));
    }

    [Fact]
    public void LoadReadsTheBundlePastTheHeader()
    {
      AssetBundleCacheManager.Save("load", hash, body);

      Assert.Equal(body, AssetBundleCacheManager.Load("load", hash).bytes);
    }

    [Fact]
    public void LoadDeletesAnotherVersionAndIsNullWithoutFile()
    {
      // The file sits at the versioned path load-other_hash but carries the other header, so Load
      // must reject and delete it.
      Write("load-other_" + hash, other);
      Assert.Null(AssetBundleCacheManager.Load("load-other", hash));
      Assert.False(File.Exists(AssetBundleCacheManager.GetPath("load-other_" + hash)));

      Assert.Null(AssetBundleCacheManager.Load("load-none", hash));
    }

    [Fact]
    public void DeleteRemovesTheFileAndIsTrueWhenNoneIsThere()
    {
      Write("delete", hash);

      Assert.True(AssetBundleCacheManager.Delete("delete"));
      Assert.False(File.Exists(AssetBundleCacheManager.GetPath("delete")));
      // Deleting a name with no file still counts as success.
      Assert.True(AssetBundleCacheManager.Delete("delete"));

      AssetBundleCacheManager.Save("delete", hash, body);
      // The overload with a hash removes the name_hash file that Save wrote.
      Assert.True(AssetBundleCacheManager.Delete("delete", hash));
      Assert.False(AssetBundleCacheManager.HasCache("delete", hash));
    }

    [Fact]
    public void InstanceIsAddedToPlayDataOnce()
    {
      var manager = AssetBundleCacheManager.Instance;

      // The manager lives on PlayData's GameObject, and a second Instance call returns the same
      // component.
      Assert.Same(PlayData.Instance.gameObject, manager.gameObject);
      Assert.Same(manager, AssetBundleCacheManager.Instance);
    }
  }
}
