using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class ChildrenTests
{
    // The child's shown position is within 0.05 of (x, z) on the ground.
    static void Near(string look, string who, float x, float z)
    {
        Match m = Regex.Match(look, "\n *" + who + @" at \(([-\d.]+), [-\d.]+, ([-\d.]+)\)");
        Func<int, float> at = i => float.Parse(m.Groups[i].Value, CultureInfo.InvariantCulture);
        Assert.True(m.Success && Math.Abs(at(1) - x) < 0.05 && Math.Abs(at(2) - z) < 0.05, who + " at " + x + ", " + z + ":" + look);
    }

    // Job 10: the greeting once at 40% of the intro; a ground tap sends the nearer child (walk or
    // run, arrow) while the other idles; taps on a child: couplets with Click0 and the music paused
    // (a ground tap meanwhile ignored), a bow with Click1, then lines answered after their length,
    // in order boysay0 … boysay11 and boysay0 again.
    [Fact]
    public void ChildrenGreetWalkAndAnswerTaps()
    {
        string output = App.Run("found XiaoHai;wait 1;look;wait 0.25;look;wait 3;tap 1.4 0 0.8;wait 0.3;look;tap -3 0 2;wait 0.3;look;wait 3;"
            + "tap nan;wait 2.2;tap 2 0 2;wait 0.3;look;wait 2;look;tap nv;wait 1;look;wait 2;tap nan;wait 1.5;wait 1.01"
            + string.Concat(Enumerable.Repeat(";tap nan", 12)) + ";tap nv;wait 2.5");
        Assert.DoesNotContain("Exception", output);
        Assert.DoesNotContain("bainian", App.Look(output, 0));
        Assert.Contains("bainian_nannv@Manager", App.Look(output, 1));
        Assert.Single(Regex.Matches(output, "Sound: bainian_nannv"));

        string walk = App.Look(output, 2), run = App.Look(output, 3);
        Assert.Contains("[zou", App.Line(walk, "nan at"));
        Assert.Contains("[daiji", App.Line(walk, "nv at"));
        Assert.Contains("at (1.40, 0.00, 0.80)", App.Line(walk, "model E_jiantou(Clone)"));
        Assert.Contains("[pao", App.Line(run, "nv at"));
        Assert.Contains("[daiji", App.Line(run, "nan at"));

        string couplets = App.Look(output, 4);
        Near(couplets, "nan", 0.6f, 0);
        Near(couplets, "nv", -0.6f, 0);
        Assert.Contains("[chunlian", App.Line(couplets, "nan at"));
        Assert.Contains("[chunlian", App.Line(couplets, "nv at"));
        Assert.Equal(2, Regex.Matches(couplets, "chunlian at").Count);
        Assert.Equal("sounds: Click0@Manager", App.Line(couplets, "sounds:"));
        Assert.DoesNotContain("chunlian at", App.Look(output, 5));
        Assert.Contains("Testmusic_1@Manager", App.Look(output, 5));
        Assert.Contains("[jugong", App.Line(App.Look(output, 6), "nv at"));
        Assert.Contains("sounds: Click1@nan, Click1@nv", App.Look(output, 6));

        Assert.True(output.IndexOf("Sound: boysay0_1 @ nv") > output.IndexOf("> wait 1.01"));
        string lines = string.Join(" ", Regex.Matches(output, @"Sound: (boysay\d+) @ nan").Select(m => m.Groups[1].Value));
        Assert.Equal("boysay0 boysay1 boysay2 boysay3 boysay4 boysay5 boysay6 boysay7 boysay8 boysay9 boysay10 boysay11 boysay0", lines);
        Assert.Contains("Sound: girlsay0 @ nv", output);
        Assert.Contains("Sound: girlsay0_1 @ nan", output);
    }

    // Job 11: both go to their places and watch with the fireworks and looping lihua, turned to 40
    // degrees from 12 s, and idle with the fireworks hidden after 50 s.
    [Fact]
    public void FireworksAreWatchedForFiftySeconds()
    {
        string output = App.Run("found XiaoHai;wait 4;click BianPaoButton;wait 0.5;click YanHuaButton;wait 4;look;wait 9;look;wait 1;look;wait 36.5;look;wait 1.5;look");
        string start = App.Look(output, 0), watching = App.Look(output, 3), after = App.Look(output, 4);
        Near(start, "nan", 0.4f, 1.2f);
        Near(start, "nv", -1.8f, 1.2f);
        Assert.Contains("E_yanhua(Clone) at", start);
        foreach (string who in new[] { "nan at", "nv at" })
        {
            Assert.Contains("facing 0 [kanyanhua", App.Line(start, who));
            Assert.Contains("facing 0 [", App.Line(App.Look(output, 1), who));
            Assert.Contains("facing 40 [", App.Line(App.Look(output, 2), who));
            Assert.Contains("[kanyanhua", App.Line(watching, who));
            Assert.Contains("[daiji", App.Line(after, who));
        }
        Assert.Contains("lihua@E_yanhua(Clone)", watching);
        Assert.DoesNotContain("yanhua", after);
        Assert.DoesNotContain("lihua", after);
    }

    // Job 12: with the menu open a ground tap makes both react for 2 s; a picked firecracker hangs
    // under bianpao and the match shows once both have arrived; lit, its sound loops, the fire
    // climbs UpTime and bursts the crackers, both watch UpTime + 6 s, then idle with it gone. The
    // drag's release and the next tap are swallowed; the tap after that acts.
    [Fact]
    public void FirecrackerIsLitByTheMatchAndWatched()
    {
        string output = App.Run("found XiaoHai;wait 4;click BianPaoButton;wait 0.5;tap 2 0 2;wait 0.5;look;wait 2;look;click dahong;wait 1;look;wait 3;look;"
            + "drag E_huochai CollidePlane;wait 7;look;wait 2;look;tap nan;wait 0.5;tap nan;wait 0.5");
        Assert.DoesNotContain("Exception", output);
        const string effect = @"E_dianji0[1-4]\(Clone\) at \(2.00, 0.00, 2.00\)";
        Assert.Matches(effect, App.Look(output, 0));
        Assert.DoesNotMatch(effect, App.Look(output, 1));

        string picked = App.Look(output, 2), ready = App.Look(output, 3), lit = App.Look(output, 4), after = App.Look(output, 5);
        Assert.Contains("dahong at (-1.15, 1.50, 1.50)", picked);
        Assert.Contains("pao5 at", picked);
        Assert.DoesNotContain("E_huochai", picked);
        Assert.Contains("E_huochai at", ready);
        Near(ready, "nan", 0.4f, 1.2f);
        Near(ready, "nv", -1.8f, 1.2f);

        Assert.Contains("huo at (-1.15, 1.8", lit);
        Assert.DoesNotMatch(@"pao\d at", lit);
        Assert.Contains("dahong@dahong", lit);
        Assert.DoesNotContain("dahong", after);
        foreach (string who in new[] { "nan at", "nv at" })
        {
            Assert.Contains("[kanyanhua", App.Line(App.Look(output, 0), who));
            Assert.Contains("[daiji", App.Line(App.Look(output, 1), who));
            Assert.Contains("[kanyanhua", App.Line(lit, who));
            Assert.Contains("[daiji", App.Line(after, who));
        }

        string[] taps = output.Split("> tap nan");
        Assert.DoesNotContain("Enter", taps[1]);
        Assert.Contains("Enter MoveTo", taps[2]);
    }
}
