using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class HenTests
{
    // x, z and animator time of the last model of that name in a look.
    static float[] At(string look, string model)
    {
        Match m = Regex.Matches(look, "model " + Regex.Escape(model) + @" at \(([-\d.]+), [-\d.]+, ([-\d.]+)\) facing \S+ \[\w+ ([-\d.]+)").Last();
        return new[] { 1, 2, 3 }.Select(i => float.Parse(m.Groups[i].Value, CultureInfo.InvariantCulture)).ToArray();
    }

    static float Dist(float[] a, float x, float z)
    {
        return (float)Math.Sqrt((a[0] - x) * (a[0] - x) + (a[1] - z) * (a[1] - z));
    }

    static string[] Looks(string output, int count)
    {
        Assert.DoesNotContain("Exception", output);
        return Enumerable.Range(0, count).Select(i => App.Look(output, i)).ToArray();
    }

    // Job 8: she crows after her entrance and when tapped (jijiao, mingjiao, E_jiaoxia, then
    // daiji); a ground point 2.2 away is walked to and one 2.4 away run to (the 2.3 rule), the
    // arrow on it, and she idles within 0.1 of it.
    [Fact]
    public void HenCrowsAndWalksOrRunsToATappedPoint()
    {
        string[] look = Looks(App.Run("found GongJi;wait 2;look;wait 1.5;look;tap gongji;look;wait 2;tap 0 0 2.2;look;wait 3;look;tap 0 0 -0.3;look;wait 2;look"), 7);
        foreach (int i in new[] { 0, 2 })
        {
            Assert.Contains("[mingjiao ", App.Line(look[i], "model GongJi"));
            Assert.Contains("E_jiaoxia at", look[i]);
            Assert.Contains("jijiao@Manager", App.Line(look[i], "sounds:"));
        }
        Assert.Contains("[daiji ", App.Line(look[1], "model GongJi"));
        Assert.DoesNotContain("jijiao", look[1]);
        Assert.DoesNotContain("E_jiaoxia", look[1]);

        Assert.Contains("[zou ", App.Line(look[3], "model GongJi"));
        Assert.Contains("E_jiantou(Clone) at (0.00, 0.00, 2.20)", look[3]);
        Assert.Contains("[pao ", App.Line(look[5], "model GongJi"));
        Assert.Contains("E_jiantou(Clone) at (0.00, 0.00, -0.30)", look[5]);
        Assert.InRange(Dist(At(look[4], "GongJi(Clone)"), 0, 2.2f), 0, 0.1f);
        Assert.InRange(Dist(At(look[6], "GongJi(Clone)"), 0, -0.3f), 0, 0.1f);
        foreach (int i in new[] { 4, 6 })
        {
            Assert.Contains("[daiji ", App.Line(look[i], "model GongJi"));
            Assert.DoesNotContain("E_jiantou", look[i]);
        }
    }

    // Job 9 and a tapped chick: a second click while the egg waits adds none; she pecks from
    // within 1.2; a ground tap during the peck does not move her (the lock); past 80% of the peck
    // the egg pokes with danke and xjbn1 on it, then idles in daiji0-2; a tapped chick plays the
    // next xjbn and holds daiji0 for 15 s.
    [Fact]
    public void EggIsPeckedAndTheChickHatchesAndChirps()
    {
        string output = App.Run("found GongJi;wait 3.5;click JidanButton;click JidanButton;look;wait 2;tap 0 0 1;look;wait 0.3;look;wait 3;look;tap Bip001;look;wait 13.5;look;wait 2;look", "--seed 1");
        string[] look = Looks(output, 7);
        Assert.Single(Regex.Matches(look[0], "model dan"));

        Assert.Contains("[zhuodan ", App.Line(look[1], "model GongJi"));
        Assert.Contains("[dan ", App.Line(look[1], "model dan"));
        Assert.DoesNotContain("danke", look[1]);
        Assert.DoesNotContain("Enter MoveTo", output.Split("> tap 0 0 1")[1]);
        Assert.InRange(Dist(At(look[1], "GongJi(Clone)"), At(look[1], "dan(Clone)")[0], At(look[1], "dan(Clone)")[1]), 0.8f, 1.2f);

        Assert.Contains("[poke ", App.Line(look[2], "model dan"));
        Assert.Contains("danke@Manager, xjbn1@dan(Clone)", look[2]);
        Assert.Matches(@"\[daiji[012] ", App.Line(look[3], "model dan"));
        Assert.Contains("[daiji ", App.Line(look[3], "model GongJi"));

        Assert.Contains("xjbn2@Manager", look[4]);
        Assert.Contains("[daiji0 ", App.Line(look[4], "model dan"));
        Assert.Contains("[daiji0 ", App.Line(look[5], "model dan"));
        Assert.True(At(look[5], "dan(Clone)")[2] > 6);
        Assert.True(At(look[6], "dan(Clone)")[2] < 1);
    }

    // GetEggVelocity and the limits. Landscape (4x4 area), hen right of the middle: the egg starts
    // on the left edge at least 1.5 behind her and is pushed right at 4-4.5, so it rests at x 0 to
    // 0.25. Portrait (4x6), hen near the middle up front: from the near edge (z -3) pushed forward
    // at 2-2.5; then, hen left and near: the top is farthest, so from the far right corner pushed
    // left at 4-4.5. The eleventh egg gets the tip; another card and back leaves no eggs, and an
    // egg still rolling when the card changes doesn't block the next one.
    [Fact]
    public void EggComesFromTheFarSideInBothLayoutsAndTenAtMost()
    {
        string output = App.Run("found GongJi;wait 3.5;tap 1.3 0 -0.4;wait 3;click JidanButton;wait 5;look;screen 1080 1920;tap 0.3 0 1.5;wait 3;click JidanButton;wait 5;look;click JidanButton;wait 5;look"
            + string.Concat(Enumerable.Repeat(";click JidanButton;wait 5", 7)) + ";click JidanButton;look;found XiaoHai;wait 1;found GongJi;wait 1;look", "--seed 1");
        string[] look = Looks(output, 5);
        float[] egg = At(look[0], "dan(Clone)");
        Assert.InRange(egg[0], -0.05f, 0.3f);
        Assert.InRange(egg[1], -2f, -1.85f);
        egg = At(look[1], "dan(Clone)");
        Assert.Equal(-2f, egg[0]);
        Assert.InRange(egg[1], -2.05f, -1.7f);
        egg = At(look[2], "dan(Clone)");
        Assert.InRange(egg[0], -0.3f, 0.05f);
        Assert.Equal(3f, egg[1]);

        Assert.Equal(10, Regex.Matches(look[3], "model dan").Count);
        Assert.Contains("tip: 小鸡太多啦", look[3]);
        Assert.Contains("model GongJi", look[4]);
        Assert.DoesNotContain("dan(Clone)", look[4]);

        string again = App.Look(App.Run("found GongJi;wait 3.5;click JidanButton;found XiaoHai;found GongJi;wait 3.5;click JidanButton;look"), 0);
        Assert.Single(Regex.Matches(again, "model dan"));
    }
}
