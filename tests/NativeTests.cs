/*
 * Checks the box-intersection and keyframe-lerp entry points, then the path, resource, time,
 * network and device helpers. Intersects sets an axis-aligned box with extents 10000 at the origin
 * against the same box turned about z at centerDst. It returns the verdict with a text log, which
 * each case also compares to StringHelper.strTemp. The lerp case checks the result against
 * KeyFrame.Lerp for the same frames.
 */
using System;
using System.IO;
using FendaRel;
using UnityEngine;
using Xunit;

public class NativeTests
{
    static bool Intersects(LSVector centerDst, out string log)
    {
        LSVector center = LSVector.Zero, x = new LSVector(10000, 0, 0), y = new LSVector(0, 10000, 0), z = new LSVector(0, 0, 10000);
        LSVector extents = new LSVector(10000, 10000, 10000);
        // The destination box is turned 45 degrees about z.
        LSVector dx = new LSVector(7071, 7071, 0), dy = new LSVector(-7071, 7071, 0);
        log = "";
        return LSBoxIntersects.Intersects(ref center, ref x, ref y, ref z, ref extents, ref centerDst, ref dx, ref dy, ref z, ref extents, ref log);
    }

    [Fact]
    public void NativeBoxTestAndLerp()
    {
        // Along x the turned box reaches 10000 * √2, about 14142, so the boxes touch up to 24142
        // apart; 22000 overlaps.
        Assert.True(Intersects(new LSVector(22000, 0, 0), out string log));
        Assert.Equal("no separating axis", log);
        Assert.Equal(log, StringHelper.strTemp);

        // 26000 exceeds 24142, so a separating axis is found.
        Assert.False(Intersects(new LSVector(26000, 0, 0), out log));
        Assert.StartsWith("separated on", log);
        Assert.Equal(log, StringHelper.strTemp);

        KeyFrame a = new KeyFrame { frameIndex = 10, _center = new LSVector(0, 100, 0), _extents = new LSVector(2, 2, 2) };
        KeyFrame b = new KeyFrame { frameIndex = 20, _center = new LSVector(1000, 300, 0), _realScale = new LSVector(30000, 30000, 30000), _extents = new LSVector(4, 4, 4) };
        StKeyFrame kf = LSBoxIntersects.Lerp(a.frameIndex, ref a.rotation, ref a._center, ref a._realScale, ref a._extents, ref a._xAxis, ref a._yAxis,
            b.frameIndex, ref b.rotation, ref b._center, ref b._realScale, ref b._extents, ref b._xAxis, ref b._yAxis, 15);
        KeyFrame expected = KeyFrame.Lerp(a, b, 15);
        Assert.Equal(15, kf.frameIndex);
        Assert.Equal(expected._center, kf._center);
        Assert.Equal(new LSVector(20000, 20000, 20000), kf._realScale);
        // Center and extents match KeyFrame.Lerp at frame 15.
        Assert.Equal(expected._extents, kf._extents);
    }

    [Fact]
    public void PathsAndDevice()
    {
        TestHost.Init();
        Assert.Equal(Application.dataPath + "/StreamingAssets/", GameUtils.strStreamingAssetsDir);
        string persistent = GameUtils.strPersistentDir;
        Assert.True(Directory.Exists(persistent));

        Assert.Equal(GameUtils.strStreamingAssetsDir + "cfg.txt", GameUtils.GetResourcePath("cfg.txt"));
        File.WriteAllText(persistent + "cfg.txt", "persistent copy");
        // Once a persistent copy exists, GetResourcePath prefers it over the streaming-assets
        // path.
        Assert.Equal(persistent + "cfg.txt", GameUtils.GetResourcePath("cfg.txt"));
        Assert.Equal("persistent copy", GameUtils.ReadStreamFile(GameUtils.GetResourcePath("cfg.txt")));
        // A missing resource yields null rather than an exception.
        Assert.Null(GameUtils.ReadResourceText("no-such-asset"));
        Assert.Equal("003001010395000101", GameUtils.ReadResourceText("language"));

        // Whole seconds since the Unix epoch: 1 minute 30.7 seconds gives 90, with the fraction
        // dropped.
        Assert.Equal(90, GameUtils.GetTimeStamp(new DateTime(1970, 1, 1, 0, 1, 30, 700, DateTimeKind.Utc)));
        Application.internetReachability = NetworkReachability.ReachableViaCarrierDataNetwork;
        // Carrier data maps to NetworkYunying.
        Assert.Equal(NetworkType.NetworkYunying, GameUtils.curNetworkType);
        GameUtils.Log("native log line");

        // Under Linux the version is the kernel release from /proc.
        Assert.Equal("Linux " + File.ReadAllText("/proc/sys/kernel/osrelease").Trim(), SystemUtils.GetSystemVersion());
        Assert.NotEmpty(SystemUtils.GetSystemModel());
        Assert.NotEmpty(SystemUtils.GetSystemLanguage());
    }
}
