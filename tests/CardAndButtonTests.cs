using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

public class CardAndButtonTests
{
    // Job 2: Back shows the card before; past the first: music and sounds stop, model and card
    // buttons hidden (ObjectManager.PopTarget).
    [Fact]
    public void BackButtonShowsTheCardBeforeThenAnEmptyView()
    {
        string output = App.Run("found GongJi;found XiaoHai;click BackButton;wait 2.3;look;click BackButton;look");
        string hen = App.Look(output, 0);
        Assert.Contains("model GongJi(Clone)", hen);
        Assert.Contains("JidanButton", App.Line(hen, "buttons:"));
        Assert.Contains("jijiao@Manager", App.Line(hen, "sounds:"));

        string empty = App.Look(output, 1);
        Assert.DoesNotContain("model GongJi", empty);
        Assert.Equal("sounds:", App.Line(empty, "sounds:").Trim());
        Assert.Equal("buttons: AudioButton[shengyin_kai] VideoButton ScreenButton ChangeButton BackButton HelpCont", App.Line(empty, "buttons:"));

        // A card found after Back goes right above the one shown, also after the empty view.
        Assert.Contains("model bulutuo(Clone)", App.Run("found GongJi;found XiaoHai;click BackButton;found bulutuo;found wd23;click BackButton;look"));
        Assert.Contains("model XiaoHai(Clone)", App.Run("found GongJi;click BackButton;found XiaoHai;found bulutuo;click BackButton;look"));
    }

    // CardImageTarget.HideCurObj clears the current card: found again after popping past the
    // first, it shows again.
    [Fact]
    public void CardFoundAgainAfterEmptyViewShows()
    {
        string look = App.Look(App.Run("found GongJi;click BackButton;found GongJi;look"), 0);
        Assert.Contains("model GongJi(Clone)", look);
        Assert.Contains("Testmusic@Manager", App.Line(look, "sounds:"));
    }

    // Job 3: music off, its icon, kept for the next start; on again: the wd card's own music.
    [Fact]
    public void MusicButtonSwitchesAndIsRemembered()
    {
        string data = App.NewDataPath();
        string off = App.Look(App.Run("found GongJi;click AudioButton;look", "", data), 0);
        Assert.Contains("AudioButton[shengyin_guan]", off);
        Assert.DoesNotContain("Testmusic", App.Line(off, "sounds:"));

        string output = App.Run("found wd23;look;click AudioButton;look", "", data);
        Assert.Contains("AudioButton[shengyin_guan]", App.Look(output, 0));
        Assert.DoesNotContain("BGM23", App.Look(output, 0));
        Assert.Contains("AudioButton[shengyin_kai]", App.Look(output, 1));
        Assert.Contains("BGM23@Manager", App.Look(output, 1));

        // A saved sound switch that is off keeps the sounds silent, not the music.
        File.WriteAllText(Path.Combine(data, "PlayerPrefs.txt"), "MusicSwitch=1\nSoundSwitch=0\n");
        Assert.Equal("sounds: Testmusic@Manager", App.Line(App.Look(App.Run("found GongJi;wait 3;look", "", data), 0), "sounds:").Trim());
    }

    // AudioManager.SwitchMusic's other picks: no card, nothing (and no throw); the dog, its BGM;
    // a Testmusic card, another Testmusic track than the one playing.
    [Fact]
    public void MusicBackOnPicksByCard()
    {
        string toggle = ";click AudioButton;click AudioButton;look";
        string output = App.Run("look" + toggle + ";found bulutuo" + toggle + ";found GongJi" + toggle, "--seed 1");
        Assert.DoesNotContain("Exception", output);
        Assert.Equal("sounds:", App.Line(App.Look(output, 1), "sounds:").Trim());
        Assert.Contains("bulutuoBGM@Manager", App.Look(output, 2));
        Assert.Matches("Testmusic_[12]@Manager", App.Line(App.Look(output, 3), "sounds:"));
    }

    // Job 4: a new 1920x1080 JPEG in the camera folder, the Android save call, the tip.
    [Fact]
    public void ScreenButtonSavesAJpeg()
    {
        DateTime start = DateTime.UtcNow.AddSeconds(-1);
        string output = App.Run("click ScreenButton;look");
        string path = Regex.Match(output, "截屏了一张照片: (\\S+)").Groups[1].Value;
        Assert.StartsWith("/mnt/sdcard/DCIM/Camera/", path);
        Assert.True(File.GetLastWriteTimeUtc(path) > start);
        byte[] jpeg = File.ReadAllBytes(path);
        File.Delete(path);
        Assert.Equal(new byte[] { 0xFF, 0xD8 }, jpeg[..2]);
        int sof = 2;
        while (jpeg[sof] != 0xFF || jpeg[sof + 1] < 0xC0 || jpeg[sof + 1] > 0xC2)
        {
            sof += 2 + (jpeg[sof + 2] << 8 | jpeg[sof + 3]);
        }
        Assert.Equal(1080, jpeg[sof + 5] << 8 | jpeg[sof + 6]);
        Assert.Equal(1920, jpeg[sof + 7] << 8 | jpeg[sof + 8]);
        Assert.Contains("Android: com.wsld.ruanzhandakengbi.Ruanzhen.save(" + Path.GetFileName(path) + ", " + path + ")", output);
        Assert.Contains("tip: 拍照完成 / 请去相册查看", App.Look(output, 0));
    }

    // Job 5: countdown tip, then interface hidden and timed while ShareREC records, then back;
    // a device that can't record gets its tip only.
    [Fact]
    public void VideoRecordsForTheChosenSeconds()
    {
        string output = App.Run("found XiaoHai;click VideoButton;click 10;look;wait 4;look;wait 1;look;wait 9;look");
        Assert.Contains("tip: 录像即将开始 / 10 秒后自动结束", App.Look(output, 0));
        string rec = App.Look(output, 1);
        Assert.Contains("layout: none", rec);
        Assert.Contains("VideoTime: 00:00:01", rec);
        Assert.Contains("VideoTime: 00:00:02", App.Look(output, 2));
        Assert.InRange(output.IndexOf("StartRecorder"), 0, output.IndexOf("VideoTime: 00:00:01"));
        Assert.True(output.IndexOf("StopRecorder") > output.IndexOf("VideoTime: 00:00:02"));
        string after = App.Look(output, 3);
        Assert.Contains("BianPaoButton", App.Line(after, "buttons:"));
        Assert.DoesNotContain("VideoTime", after);
        Assert.Contains("tip: 录像完成 / 请去相册查看", after);

        output = App.Run("click VideoButton;click 10;wait 3.2;look", "--no-record");
        Assert.Contains("tip: 当前设备不支持录像", App.Look(output, 0));
        Assert.Contains("AudioButton[shengyin_kai] VideoButton ScreenButton ChangeButton", App.Look(output, 0));
        Assert.DoesNotContain("ShareREC", output);
    }

    // RecManager: on GongJi the egg button stays; no second start while one runs; a new one
    // after it ends. UpdateRecordTime past 10 s.
    [Fact]
    public void RecordingOnGongJiKeepsEggAndBlocksASecondStart()
    {
        string output = App.Run("found GongJi;click VideoButton;click 30;wait 4;look;click 10;wait 11;look;wait 20;look;click 10;wait 3.2");
        Assert.Equal("buttons: JidanButton HelpCont", App.Line(App.Look(output, 0), "buttons:"));
        Assert.Matches("VideoTime: 00:00:1\\d\\s", App.Look(output, 1));
        Assert.Contains("AudioButton[shengyin_kai] VideoButton ScreenButton JidanButton", App.Look(output, 2));
        string first = output.Substring(0, output.LastIndexOf("> click 10"));
        Assert.Equal(2, first.Split("StartRecorder").Length);
        Assert.Equal(3, output.Split("StartRecorder").Length);
    }

    // Job 6: the camera device switches to the front one, then back.
    [Fact]
    public void ChangeButtonSwitchesCamera()
    {
        string output = App.Run("click ChangeButton;click ChangeButton");
        Assert.Matches("Front opened[^>]*> click ChangeButton[^>]*Back opened", output);
    }

    // Job 7: help shown at start, a tap hides it.
    [Fact]
    public void HelpClosesWhenTapped()
    {
        string output = App.Run("look;click HelpCont;look");
        Assert.Contains("HelpCont shown", App.Look(output, 0));
        Assert.DoesNotContain("HelpCont shown", App.Look(output, 1));
    }
}
