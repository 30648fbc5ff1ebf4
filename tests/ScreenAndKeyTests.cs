using System.Globalization;
using System.Text.RegularExpressions;
using Xunit;

public class ScreenAndKeyTests
{
    static string Camera(string output, int n)
    {
        return App.Line(App.Look(output, n), "camera:");
    }

    // The camera's distance from the model along its view (x is 0 for these cards).
    static float Reach(string camera)
    {
        Match m = Regex.Match(camera, @"at \(\S+, (\S+), (\S+)\)");
        float y = float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
        float z = float.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture);
        return y * y + z * z;
    }

    // Job 15, pinch: 0.3 a moved frame, clamped to the card's bounds both ways, and the camera
    // follows. A new pinch starts from its own spread, not the last pinch's, so one pinch in from
    // -3 ends at -0.3.
    [Fact]
    public void PinchZoomsWithinBounds()
    {
        string output = App.Run("found GongJi;wait 1;look;pinch out;look;pinch out;look;pinch in;look;pinch in;pinch in;pinch in;look");
        Assert.DoesNotContain("Exception", output);
        Assert.Contains("distance 0 (-3 to 5)", Camera(output, 0));
        Assert.Contains("distance -2.7 ", Camera(output, 1));
        Assert.True(Reach(Camera(output, 1)) < Reach(Camera(output, 0)) - 1);
        Assert.Contains("distance -3 ", Camera(output, 2));
        Assert.Contains("distance -0.3 ", Camera(output, 3));
        Assert.Contains("distance 5 ", Camera(output, 4));
        Assert.True(Reach(Camera(output, 4)) > Reach(Camera(output, 0)));
    }

    // Job 15, turning: portrait shows its own layout with working buttons, the offset follows the
    // card both when turning (wd27 4) and when a card is found in portrait (bulutuo 1.5), the UI
    // and firecracker cameras and the background adapt; turning back restores landscape.
    [Fact]
    public void TurningSwapsLayoutsAndRefitsTheCameras()
    {
        string output = App.Run("found wd27;screen 1080 1920;look;click AudioButton;found bulutuo;look;screen 1920 1080;look");
        Assert.DoesNotContain("Exception", output);

        string portrait = App.Look(output, 0);
        Assert.Contains("layout: Portrait", portrait);
        Assert.Contains("offset 4 distance 4 (1 to 9)", App.Line(portrait, "camera:"));
        Assert.Contains("UICamera size 2, BianPaoCamera at (-4.00, 2.00, -2.80), background width 1080 turned 90", portrait);
        Assert.Contains("AudioButton[shengyin_kai]", App.Line(portrait, "buttons:"));

        string dog = App.Look(output, 1);
        Assert.Contains("AudioButton[shengyin_guan]", App.Line(dog, "buttons:"));
        Assert.Contains("offset 1.5 distance 1.5 (-1.5 to 6.5)", App.Line(dog, "camera:"));

        string landscape = App.Look(output, 2);
        Assert.Contains("layout: Landscape", landscape);
        Assert.Contains("AudioButton[shengyin_guan]", App.Line(landscape, "buttons:"));
        Assert.Contains("offset 0 distance 0 (-3 to 5)", App.Line(landscape, "camera:"));
        Assert.Contains("UICamera size 1, BianPaoCamera at (-1.15, 2.00, -2.80), background width 1920 turned 0", landscape);
    }

    // Job 16: the first Back press shows the toast; a second after more than 3 s only resets, so
    // the next press shows the toast again; a second within 3 s quits and nothing after runs.
    [Fact]
    public void BackTwiceWithinThreeSecondsQuits()
    {
        string output = App.Run("back;wait 4;back;back;wait 1;back;look");
        Assert.DoesNotContain("Exception", output);
        string toast = "Android: com.caltevia.toast.UntiyToast.Show(再次点击返回键退出, 1)";
        string[] steps = output.Split("\n> ");
        Assert.Contains(toast, steps[1]);
        Assert.DoesNotContain(toast, steps[3]);
        Assert.DoesNotContain("Application.Quit", steps[3]);
        Assert.Contains(toast, steps[4]);
        Assert.Contains("Application.Quit", steps[6]);
        Assert.Equal(7, steps.Length);
    }
}
