/*
 * Runs one scripted session through App.Run and checks that each card found shows its own model,
 * buttons, music and camera tilt.
 */
using Xunit;

public class StartTests
{
    // Job 1: a card seen shows its model, its buttons and its music, and fits the camera; the same
    // card found again restarts nothing.
    [Fact]
    public void CardSeenShowsItsModelButtonsAndMusic()
    {
        // App.Look reads the looks by index: 0 after the hen, 1 after XiaoHai is found twice, 2
        // after wd23.
        string output = App.Run("found GongJi;wait 3;look;found XiaoHai;found XiaoHai;look;found wd23;look");
        Assert.DoesNotContain("Exception", output);

        string hen = App.Look(output, 0);
        Assert.Contains("model GongJi(Clone)", hen);
        // After the 3 s wait, the hen's model line must no longer name chuchang.
        Assert.DoesNotContain("chuchang", App.Line(hen, "model GongJi"));
        Assert.Contains("JidanButton", App.Line(hen, "buttons:"));
        Assert.DoesNotContain("BianPaoButton", App.Line(hen, "buttons:"));
        Assert.Contains("tilt 0 ", App.Line(hen, "camera:"));

        string children = App.Look(output, 1);
        Assert.DoesNotContain("GongJi(Clone)", children);
        Assert.Contains("nan at", children);
        Assert.Contains("nv at", children);
        Assert.Contains("BianPaoButton", App.Line(children, "buttons:"));
        Assert.DoesNotContain("JidanButton", App.Line(children, "buttons:"));
        Assert.Contains("tilt -15 ", App.Line(children, "camera:"));
        // A single Testmusic_1 start in the whole output shows that the second XiaoHai found
        // restarted nothing.
        Assert.Single(System.Text.RegularExpressions.Regex.Matches(output, "Sound: Testmusic_1 @"));

        Assert.Contains("sounds: BGM23@Manager", App.Look(output, 2));
    }
}
