/*
 * Tests AssetBundleManager by stepping its download coroutine by hand, waiting on each WWW it
 * yields, and checking its results and the log lines it writes to the console. The manager is
 * reached through static calls, so bundle info and load state carry over from one test to the next
 * within the run.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

// Job 17: nothing in the app calls AssetBundleManager, so these tests are its caller.
public class AssetBundleTests
{
    /// <summary>
    /// Steps the coroutine the way a frame loop would: each yielded WWW is polled every 5 ms until
    /// it is done, and while a WWW is pending the manager must report that a load has started.
    /// Anything else it yields is stepped past at once.
    /// </summary>
    static void Drive(IEnumerator download)
    {
        while (download.MoveNext())
        {
            WWW www = download.Current as WWW;
            Assert.True(www == null || AssetBundleManager.IsLoadStart());
            while (www != null && !www.isDone) Thread.Sleep(5);
        }
    }

    static string Logged(Action action)
    {
        // Console.Out is restored in finally, so a failing assertion inside the action still
        // leaves the console as it was; the method returns everything written to it meanwhile.
        TextWriter output = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(output);
        }
        return log.ToString();
    }

    [Fact]
    public void BundleInfoIsKeptOncePerName()
    {
        AssetBundleManager.AddBundleInfo("cards", 1);
        int count = AssetBundleManager.GetBundleNum();
        // A second add under the same name keeps a single entry and takes the newer version, 2.
        AssetBundleManager.AddBundleInfo("cards", 2);
        Assert.Equal(count, AssetBundleManager.GetBundleNum());
        Assert.Equal(2, AssetBundleManager.GetBundleInfo("cards").version);
        Assert.Contains("Not Found", Logged(() => Assert.Null(AssetBundleManager.GetBundleInfo("no such bundle"))));
    }

    [Fact]
    public void BundleLoadsByAddressAndVersionThenComesFromTheCache()
    {
        string path = Path.GetTempFileName();
        File.WriteAllText(path, "bundle");
        string url = "file://" + path;
        Drive(AssetBundleManager.DownLoadAssetBundle(url, 3));
        Assert.True(AssetBundleManager.IsLoadSuccess());
        Assert.False(AssetBundleManager.IsLoadStart());
        Assert.Equal(0, AssetBundleManager.GetProgress());
        Assert.NotNull(AssetBundleManager.GetAssetBundle(url, 3));
        // The version is part of the lookup, so the same address at version 4 finds nothing.
        Assert.Null(AssetBundleManager.GetAssetBundle(url, 4));

        // Asking again for the same address and version ends the coroutine on its first step
        // without yielding, and the earlier success still stands.
        IEnumerator again = AssetBundleManager.DownLoadAssetBundle(url, 3);
        Assert.False(again.MoveNext());
        Assert.True(AssetBundleManager.IsLoadSuccess());
    }

    [Fact]
    public void MissingBundleIsNotASuccess()
    {
        // A random name under the temp folder, so the file is absent and reading it fails.
        string url = "file://" + Path.Combine(Path.GetTempPath(), "missing-" + Path.GetRandomFileName());
        Assert.Contains("Error: ", Logged(() => Drive(AssetBundleManager.DownLoadAssetBundle(url, 1))));
        Assert.False(AssetBundleManager.IsLoadSuccess());
        Assert.Null(AssetBundleManager.GetAssetBundle(url, 1));
    }
}
