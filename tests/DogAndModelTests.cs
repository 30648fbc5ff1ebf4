using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class DogAndModelTests
{
    const string Point = " at (1.01, 0.00, 2.05)";

    // The sounds started in a stretch of output, as clip@object, in order.
    static string Sounds(string part)
    {
        return string.Join(" ", Regex.Matches(part, @"Sound: (\S+) @ (\S+)").Select(m => m.Groups[1].Value + "@" + m.Groups[2].Value));
    }

    // The ingots that the xiuchuyuanbaoN sounds announce.
    static int Drawn(string part)
    {
        return Regex.Matches(part, @"Sound: xiuchuyuanbao(\d)").Sum(m => int.Parse(m.Groups[1].Value));
    }

    static int Ingots(string look)
    {
        return Regex.Matches(look, "\n  ingot").Count;
    }

    // Job 13: birth, routine 1 at 2.7 s on its timers, an early tap on the dog ignored; a ground
    // tap: arrow, walk, a bag of 1-3 ingots, turn to the viewer, bark.
    [Fact]
    public void DogBirthFirstRoutineTapsAndGroundTap()
    {
        string output = App.Run("found bulutuo;look;wait 2.6;look;wait 0.2;tap bulutuo(Clone);look;wait 14;look;tap 1 0 2;look;wait 4;look", "--seed 1");
        Assert.DoesNotContain("Exception", output);
        string birth = App.Look(output, 0);
        Assert.Contains("[birth", App.Line(birth, "model bulutuo"));
        Assert.Contains("model E_chuxian2(Clone)", birth);
        Assert.Contains("birth@Manager", App.Line(birth, "sounds:"));
        Assert.Contains("[idle", App.Look(output, 1));

        string early = App.Look(output, 2);
        Assert.Contains("[newyear1", early);
        Assert.Single(Regex.Matches(early, "E_chuxian2"));
        Assert.Equal("bark@bulutuo(Clone) bark@bulutuo(Clone) bark@Manager fudai@Manager yuanbaobengchu@bulutuo(Clone)",
            Sounds(output.Split("> wait 14")[1].Split("> look")[0]));
        Assert.Contains("model E_fudai(Clone) at (0.00, 0.00, -1.50)", App.Look(output, 3));

        string walking = App.Look(output, 4);
        Assert.Contains("model E_jiantou(Clone)" + Point, walking);
        Assert.Contains("[walk", App.Line(walking, "model bulutuo"));
        string arrived = App.Look(output, 5);
        Assert.Contains("bulutuo(Clone)" + Point + " facing 7 [bark", arrived);
        Assert.Contains("model E_walkfudai(Clone)" + Point, arrived);
        Assert.InRange(Ingots(arrived), 1, 3);
    }

    // Routine 2 on its timers; a ground tap hides the red packet and keeps the gifts, the arrival
    // leaves E_walkhongbao and shows the packet again; another card clears the gifts and gives
    // the camera its offset back; shown again, the dog restarts at (0, 0, 1), and a tap 2 s into
    // its routine plays another one (seed 51: the first draw repeats it, so it must reroll).
    [Fact]
    public void DogSecondRoutineGroundTapAndAnotherCard()
    {
        string output = App.Run("found bulutuo;wait 17.5;look;tap 1 0 2;look;wait 4;look;found GongJi;look;found bulutuo;look;wait 5;look;tap bulutuo(Clone);look", "--seed 51");
        Assert.Equal("huawaiyin2@New bark@bulutuo(Clone) tianjianghongbao@Manager bark@Manager tuhongbao@Manager yaotouhuangnao@bulutuo(Clone)",
            Sounds(output.Split("> wait 17.5")[1].Split("> look")[0]));
        string sit = App.Look(output, 0);
        Assert.Contains("[SIT3", sit);
        Assert.Contains("\n    E_hongbaochuxian(Clone) at (0.00, 0.50, 0.30)", sit);
        string walking = App.Look(output, 1);
        Assert.DoesNotContain("E_hongbaochuxian", walking);
        Assert.Contains("E_tianjianghongbao", walking);
        string arrived = App.Look(output, 2);
        Assert.Contains("model E_walkhongbao(Clone)" + Point, arrived);
        Assert.InRange(Ingots(arrived), 1, 3);
        Assert.Contains("E_hongbaochuxian", arrived);

        string hen = App.Look(output, 3);
        Assert.DoesNotContain("E_walkhongbao", hen);
        Assert.DoesNotContain("E_tianjianghongbao", hen);
        Assert.Contains(" offset 0 ", hen);
        string back = App.Look(output, 4);
        Assert.Contains("bulutuo(Clone) at (0.00, 0.00, 1.00) facing 0 [birth", back);
        Assert.Contains(" offset 3 ", back);
        Assert.Contains("[SIT1", App.Look(output, 5));
        string tapped = App.Look(output, 6);
        Assert.Contains("bulutuo(Clone) at (0.00, 0.00, 1.00) facing 0 [newyear1", tapped);
        Assert.Equal(2, Regex.Matches(tapped, "E_chuxian2").Count);
    }

    // Routine 3: after the walk it sniffs, shows E_xiuchuyuanbao gifts and plays xiuchuyuanbaoN,
    // then walks on; the gifts show the ingots the sounds name, and every sniff gives 1-5 in all
    // (seed 65: one sniff draws 0 and 0, so the third draw must force one; others would pass 5
    // if the bound 6 - count slipped).
    [Fact]
    public void SniffingRoutineGivesOneToFiveIngots()
    {
        string output = App.Run("found bulutuo;wait 3;tap 1 0 2;wait 7;look;wait 5.5;look;wait 100;look", "--seed 65");
        string[] sniffs = output.Split("Sound: smell @");
        int[] totals = sniffs.Skip(2).SkipLast(1).Select(Drawn).ToArray();
        Assert.True(totals.Length >= 5);
        Assert.All(totals, t => Assert.InRange(t, 1, 5));

        string sniff = App.Look(output, 0);
        Assert.Contains("bulutuo(Clone)" + Point, sniff);
        Assert.Contains("[smell4", sniff);
        Assert.Contains("model E_xiuchuyuanbao(Clone)", sniff);
        string on = App.Look(output, 1);
        Assert.Contains("[walk", on);
        Assert.DoesNotContain(Point, App.Line(on, "model bulutuo"));
        Assert.Equal(Drawn(output), Ingots(App.Look(output, 2)));
    }

    // Job 14: a wd card's model and music; a tap toggles its voice; the animation pauses at the
    // loop's end with q hidden and plays again every 6 s with q shown; a second wd card's voice.
    [Fact]
    public void TalkingModelVoiceAndAnimation()
    {
        string output = App.Run("found wd23;wait 5.8;look;tap 0 0 0;look;wait 0.5;look;tap 0 0 0;look;wait 5.2;look;wait 0.5;look;found wd27;tap 0 0 0;look");
        string paused = App.Look(output, 0);
        Assert.Contains("model wd23(Clone) at (0.00, 0.00, 0.00) facing 0 [talk 0.99]", paused);
        Assert.DoesNotContain("q at", paused);
        Assert.Equal("sounds: BGM23@Manager", App.Line(paused, "sounds:"));
        Assert.Contains("wd23voice@wd23(Clone)", App.Look(output, 1));
        Assert.Contains("q at", App.Look(output, 2));
        Assert.DoesNotContain("wd23voice", App.Look(output, 3));
        Assert.Contains("[talk 1.99]", App.Look(output, 4));
        Assert.DoesNotContain("q at", App.Look(output, 4));
        Assert.Contains("q at", App.Look(output, 5));
        Assert.Contains("sounds: BGM27@Manager, wd27voice@wd27(Clone)", App.Look(output, 6));
    }
}
