/*
 * Plays each feature of the game through Player commands from a fresh launch, then checks
 * StaticData, the scene objects and the preferences file. Most tests begin with Home, press
 * buttons by name and let play time pass with "wait". Each asserted gem total follows from the 500
 * gems given at sign-in, minus what that test buys and plus what it earns.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// One test a job of JOBS.md, played through the player as a person would.
public class JobTests : GameTest
{
    [Fact]
    public void StartSignsInAndLoadsTheCastleForTheLevel()
    {
        Player.Start(0);
        Play("wait 1");
        Assert.Equal(1, Engine.scene);
        // A new player gets 500 gems and a name of Player followed by digits, with sound, music
        // and ads on, and this counts as game one.
        Assert.Equal(500, StaticData.nbGem);
        Assert.Matches("^Player[0-9]+$", StaticData.username);
        Assert.Equal((1, 1, 1, 1), (StaticData.nbGame, StaticData.sound, StaticData.music, StaticData.ads));
        PlayerPrefs.Save();
        Assert.Contains("ads=1", File.ReadAllText(prefs));
        // Relaunch resets the statics but keeps the preferences file, so the second start reads it
        // and counts game two.
        Relaunch();
        Player.Start(0);
        Play("wait 0.1");
        Assert.Equal(2, StaticData.nbGame);
    }

    [Fact]
    public void HomeCastleShowsThePlayerAndTheTroopsOnTheSpiral()
    {
        Home();
        Assert.False(Castle.btnClash.interactable);
        // One tap on each training button buys one knight (type 1) and one archer (type 2), and
        // BtnMenu rebuilds the castle from that state.
        Play("BtnDown 1", "wait 0.1", "BtnUp 1", "BtnDown 2", "wait 0.1", "BtnUp 2", "wait 0.5", "BtnMenu", "wait 1.5");
        Controler c = Castle;
        // The two soldiers cost 500 - 497 = 3 gems, and the lost battle's 499 shows that a knight
        // costs 1 and an archer 2.
        Assert.Equal((1, 1, 497), (StaticData.nbKnight, StaticData.nbArcher, StaticData.nbGem));
        Assert.Equal((StaticData.username, "level 0", "/ 50"), (c.txtNameBlue.text, c.txtCastleLevel.text, c.txtMaxTroups[0].text));
        Assert.Equal(("x 497", "x 1", "x 1", "2"), (c.txtNbGem[0].text, c.txtNbKnigh[0].text, c.txtNbArcher[0].text, c.txtTroups[0].text));
        Assert.DoesNotContain(c.towers, t => t.gameObject.activeSelf);
        AssertOnTheSpiral(c, 2);
        Assert.Equal((1, 2), (c.listBlue[0]._controlUnit.type, c.listBlue[1]._controlUnit.type));
        Assert.True(c.btnClash.interactable);
        Assert.True(c.btnAds[0].activeSelf);
        Assert.False(c.txtCastleTime.transform.parent.gameObject.activeSelf);
    }

    [Fact]
    public void TrainingBuysFasterWhileHeldUpToTheCapacity()
    {
        Home();
        // After one second of holding, 2 to 8 knights are bought, and the first one is still east
        // of x = 30, walking to its place.
        Play("BtnDown 1", "wait 1");
        Assert.InRange(StaticData.nbKnight, 2, 8);
        Assert.True(Castle.listBlue[0].tr.position.x > 30);
        Play("wait 2", "BtnUp 1", "wait 7");
        // Holding the button long enough stops at the capacity of 50: 50 knights at one gem each
        // leave 500 - 50 = 450.
        Assert.Equal((50, 450), (StaticData.nbKnight, StaticData.nbGem));
        AssertOnTheSpiral(Castle, 50);
        Play("BtnMenu", "wait 1");
        Assert.Equal((50, 450), (StaticData.nbKnight, StaticData.nbGem));
    }

    [Fact]
    public void CastleUpgradeIsPaidAndTheLevelRisesWhenItsTimeIsOver()
    {
        Home();
        Play("BtnUpgrade castle");
        Controler c = Castle;
        Assert.True(c.panelUpgrade.gameObject.activeSelf);
        // Going from level 0 to level 1 costs 100 gems, takes 30 seconds and adds 4 troop places
        // and 1 tower.
        Assert.Equal(("Upgrade to level 1", "Troups capacity : 50+4", "Towers capacity : 0+1", "Upgrade time : 30s", "100"),
            (c.txtUpgradeWhat.text, c.txtUpgradeDetail1.text, c.txtUpgradeDetail2.text, c.txtUpgradeTime.text, c.txtUpgradePrice.text));
        Play("BtnValidUpgrade", "wait 0.5");
        Assert.Equal(400, StaticData.nbGem);
        Assert.False(c.btnUpgradeCastle.activeSelf);
        Assert.StartsWith("Upgrade ready in\n", c.txtCastleTime.text);
        // Allows up to 50 seconds of play for the 30-second upgrade, then 0.2 more so that the
        // castle texts catch up.
        Until(() => StaticData.myLevel == 1, 50);
        Play("wait 0.2");
        // Capacity is 50 + 4 = 54, and nothing more is taken when the upgrade ends.
        Assert.Equal(("level 1", 54, 400), (Castle.txtCastleLevel.text, StaticData.maxTroups, StaticData.nbGem));
        Assert.Single(Castle.towers, t => t.gameObject.activeSelf);
        Assert.True(Castle.btnUpgradeCastle.activeSelf);
    }

    [Fact]
    public void ClashSavesAndLoadsTheOpponentsCastle()
    {
        Home();
        // One knight is enough to clash, and the opponent's castle loads into the same scene 1
        // with isMyHome false.
        Play("BtnDown 1", "wait 0.1", "BtnUp 1", "BtnClash", "wait 1");
        Assert.Equal(1, Engine.scene);
        Assert.False(Controler.isMyHome);
        Assert.Equal("Rookhold", Castle.txtNameRed.text);
        Assert.Equal(5, Castle.listRed.Count);
        Assert.True(Castle.panelClash.activeSelf);
        // The clash has already written the game count to the preferences file.
        Assert.Contains("nbGame=1", File.ReadAllText(prefs));
    }

    [Fact]
    public void BattleWonPaysTwoGemsAKill()
    {
        Home();
        // Three seconds of holding fill the 50 places, and attack 1 sends every one of them out,
        // so none are left counted at home.
        Play("BtnDown 1", "wait 3", "BtnUp 1", "wait 0.3", "BtnClash", "wait 1", "BtnAttack 1");
        Controler c = Castle;
        Assert.Equal((50, 0), (c.listBlue.Count, StaticData.nbKnight));
        Assert.Equal(4, c.listWalls.Count);
        Assert.Single(c.towers, t => t.gameObject.activeSelf);
        Until(() => c.panelWin.gameObject.activeSelf, 40);
        // Five red soldiers killed at 2 gems each make 10, so 450 after training + 10 = 460, and
        // the red life bar is empty.
        Assert.Equal(("10 x ", 0f, 460), (c.txtGain[0].text, c.lifeRed.localScale.x, StaticData.nbGem));
        Assert.Equal(5, Count("DeadRed"));
        Play("InitGame");
        // InitGame writes anchored positions to the console, which the base class captures in log.
        Assert.Contains("anchoredPosition:(", log.ToString());
        Play("BtnMenu", "wait 1");
        Assert.Equal(460, StaticData.nbGem);
    }

    [Fact]
    public void MenuBringsTheCastleBackAndRestartSignsInAgain()
    {
        Home();
        // Leaving a clash without attacking brings the lone knight home.
        Play("BtnDown 1", "wait 0.1", "BtnUp 1", "BtnClash", "wait 1", "BtnMenu", "wait 1");
        Assert.True(Controler.isMyHome);
        Assert.True(Castle.panelMenu.activeSelf);
        Assert.Equal(1, StaticData.nbKnight);
        Play("BtnUpgrade castle", "BtnEnd");
        Assert.False(Castle.panelUpgrade.gameObject.activeSelf);
        Play("BtnRestart", "wait 1");
        // Restart loads scene 0 a second time, signing in lands on scene 1 again, and no second
        // Ads object appears.
        Assert.Equal(2, log.ToString().Split("Loading scene 0").Length - 1);
        Assert.Equal(1, Engine.scene);
        Assert.Single(Engine.objects, go => go.name == "Ads");
    }

    [Fact]
    public void EachPanelButtonOpensItsPanelAlone()
    {
        Home();
        Controler c = Castle;
        Transform[] panels = { c.panelUnits, c.panelShop, c.panelCastle, c.panelSetting, c.panelGems, c.panelUpgrade, c.panelWin, c.panelLost };
        // The click flag is cleared before each click, so each pass checks on its own that the
        // click shows only its panel and sounds.
        foreach ((string click, Transform panel) in new[] { ("BtnTrain 1", c.panelUnits), ("BtnShop 1", c.panelShop), ("BtnCastle 1", c.panelCastle), ("BtnSettings", c.panelSetting), ("BtnBuyGems", c.panelGems) })
        {
            SoundControler.playClic = false;
            Play(click);
            Assert.Equal(new[] { panel }, panels.Where(p => p.gameObject.activeSelf));
            Assert.True(SoundControler.playClic);
        }
        // BtnClosePanel hides all eight panels, the upgrade, win and lost panels included.
        Play("BtnClosePanel");
        Assert.DoesNotContain(panels, p => p.gameObject.activeSelf);
    }

    [Fact]
    public void WatchedAdPaysTwoHundredGems()
    {
        Home();
        // The ads stub finishes every ad at once, so 500 + 200 = 700, and the reload keeps it.
        Play("BtnAds");
        Assert.Equal(700, StaticData.nbGem);
        Play("wait 0.5", "BtnMenu", "wait 1");
        Assert.Equal(700, StaticData.nbGem);
    }

    [Fact]
    public void TypedNameIsCleanedShownAndSaved()
    {
        Home();
        // The typed text starts with a space, and the expected name drops that space and the "!!"
        // and ends after "of the".
        Play("BtnSettings", "wait 0.1", "name.OpenKeyboard", "wait 0.1", "type  Sir Lancelot!! of the Round Table", "wait 0.1");
        Assert.Equal("Sir Lancelot of the", StaticData.username);
        Assert.Equal(StaticData.username, Text("name"));
        Assert.Contains("username=Sir Lancelot of the", File.ReadAllText(prefs));
        // An email is kept exactly as typed.
        Play("email.OpenKeyboard", "wait 0.1", "type lancelot@camelot.example", "wait 0.1");
        Assert.Equal("lancelot@camelot.example", StaticData.email);
    }

    [Fact]
    public void MusicFollowsTheSceneAndClicksAreHeard()
    {
        Home();
        SoundControler s = Find("Sound").GetComponent<SoundControler>();
        Assert.Same(s.music1, s._music.clip);
        Assert.True(s._music.isPlaying);
        Play("BtnClosePanel", "wait 0.1");
        // After a panel closes and a tenth of a second passes, the click flag is expected to be
        // false.
        Assert.False(SoundControler.playClic);
        Play("BtnDown 1", "wait 0.1", "BtnUp 1", "BtnClash", "wait 1");
        Assert.Same(s.music2, s._music.clip);
        Assert.True(s._music.isPlaying);
    }

    [Fact]
    public void FpsCounterShowsTheFrameRate()
    {
        Home();
        Play("wait 2");
        Assert.Matches(@"^\d+ FPS LOW:\d+ AVG:\d+ \d+$", Text("fps"));
        Assert.InRange(FPS.moyFPS, 30, 70);
    }

    [Fact]
    public void KeyPSavesAScreenshot()
    {
        // The working directory moves to a fresh temporary folder, so the screenshot is the only
        // file there, and it is set back before the checks.
        string folder = Directory.CreateTempSubdirectory().FullName, before = Directory.GetCurrentDirectory();
        Directory.SetCurrentDirectory(folder);
        Home();
        Play("key P", "wait 0.1");
        Directory.SetCurrentDirectory(before);
        Assert.Matches(@"^\d+\.png$", Path.GetFileName(Assert.Single(Directory.GetFiles(folder))));
    }

    [Fact]
    public void EscapeQuits()
    {
        Home();
        Play("key Escape", "wait 0.1");
        Assert.True(Engine.quit);
    }

    [Fact]
    public void CubeButtonFillsTheFieldWithMovingCubes()
    {
        // Scene 4 starts directly, with no sign-in.
        Player.Start(4);
        Play("wait 0.1", "BtnCube");
        Assert.Equal(1000, Count("cube"));
        Transform cube = Find("cube(Clone)").transform;
        float x = cube.position.x;
        Play("wait 0.2");
        // 1000 cubes appear, and a clone's x falls within 0.2 seconds.
        Assert.True(cube.position.x < x);
    }

    [Fact]
    public void SavedPreferencesComeBackAtTheNextRun()
    {
        (StaticData.score, StaticData.score7d, StaticData.sound, StaticData.music, StaticData.ads, StaticData.nbGame) = (7, 3, 0, 0, 1, 4);
        (StaticData.username, StaticData.email, StaticData.top10) = ("Arthur", "arthur@camelot.example", "Arthur 7");
        // Relaunch and Engine.Reset come between saving and loading, so LoadData starts from the
        // file alone.
        StaticData.SaveData(0);
        Relaunch();
        Engine.Reset();
        StaticData.LoadData();
        // nbGame saved as 4 loads as 5, counting the new run, and the other values come back
        // unchanged.
        Assert.Equal((7, 3, 0, 0, 1, 5), (StaticData.score, StaticData.score7d, StaticData.sound, StaticData.music, StaticData.ads, StaticData.nbGame));
        Assert.Equal(("Arthur", "arthur@camelot.example", "Arthur 7"), (StaticData.username, StaticData.email, StaticData.top10));
    }
}
