/*
 * Checks the rules that the jobs rest on: the soldier spiral, time formatting, a server that
 * cannot be reached, refused actions, a lost battle, which scene each level range uses, and muted
 * sound. Each test starts from the launch state that GameTest restores.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The rules, branches and error paths that the jobs rest on.
public class RuleTests : GameTest
{
    [Fact]
    public void SpiralGoesRoundTheCentreRingByRingWithoutRepeating()
    {
        List<(int, int)> places = new List<(int, int)>();
        for (int n = 1; n < 200; n++)
        {
            FindNextPos.Pos(n);
            places.Add((FindNextPos.posX, FindNextPos.posY));
        }
        // Place 1 is (-1, 0), the ring of eight around the centre closes at (-1, -1), and place 9
        // starts the next ring at (-2, -1).
        Assert.Equal(new[] { (-1, 0), (-1, 1), (0, 1), (1, 1), (1, 0), (1, -1), (0, -1), (-1, -1), (-2, -1) }, places.Take(9));
        // None of the 199 places repeats, and none is the centre.
        Assert.Equal(places.Count, places.Distinct().Count());
        Assert.DoesNotContain((0, 0), places);
    }

    [Fact]
    public void TimeIsFormattedInDaysHoursMinutesOrSeconds()
    {
        // 183600 s gives "2d 3h", 3660 s gives "1H 1m" with a capital H, 65 s gives "1m 5s", and
        // anything under a minute shows seconds only.
        Assert.Equal(("2d 3h", "1H 1m", "1m 5s", "59s"), (StaticData.FormatTime(2 * 86400 + 3 * 3600), StaticData.FormatTime(3660), StaticData.FormatTime(65), StaticData.FormatTime(59)));
    }

    [Fact]
    public void UnreachableServerIsLoggedAndTheGameStaysOnSceneZero()
    {
        Player.Start(0);
        // The WWW stub reads this variable when it builds a request, so the sign-in request made
        // during the wait goes to port 1 on loopback.
        Environment.SetEnvironmentVariable("UNITY_WWW_SERVER", "http://127.0.0.1:1");
        Play("wait 1");
        Assert.Equal(0, Engine.scene);
        Assert.Contains("#Init#ManageUser:", log.ToString());
    }

    [Fact]
    public void MistakesChangeNothing()
    {
        Home();
        Controler c = Castle;
        StaticData.nbGem = 1;
        Play("BtnDown 1", "wait 0.2", "BtnUp 1");
        StaticData.nbGem = 50;
        Play("BtnUpgrade castle", "BtnValidUpgrade");
        // With 1 gem no knight is bought, and 50 gems do not cover the upgrade's 100, so nothing
        // is paid.
        Assert.Equal((0, 50), (StaticData.nbKnight, StaticData.nbGem));
        Assert.True(c.btnUpgradeCastle.activeSelf);
        StaticData.nbGem = 500;
        // Zero capacity refuses the archer, and with no troops the clash does not start.
        StaticData.maxTroups = 0;
        Play("BtnDown 2", "wait 0.2", "BtnUp 2", "BtnClash", "wait 0.5");
        Assert.Equal((0, 500, true), (StaticData.nbArcher, StaticData.nbGem, Controler.isMyHome));
        string name = StaticData.username;
        Play("BtnSettings", "wait 0.1", "name.OpenKeyboard", "wait 0.1", "type x", "wait 0.1");
        // A one-letter name is refused, so the old name stays and the field is emptied.
        Assert.Equal((name, string.Empty), (StaticData.username, Text("name")));
        Assert.False(File.Exists(prefs));
        // No refused action saves preferences or loads a scene beyond the one Home loaded.
        Assert.Equal(1, log.ToString().Split("Loading scene 1").Length - 1);
    }

    [Fact]
    public void BattleIsLostWhenEveryOwnSoldierIsDead()
    {
        Home();
        Play("BtnDown 1", "wait 0.1", "BtnUp 1", "BtnClash", "wait 1", "BtnAttack 1");
        Controler c = Castle;
        Until(() => c.panelLost.gameObject.activeSelf, 40);
        Assert.True(c.panelLost.gameObject.activeSelf);
        Assert.False(c.panelWin.gameObject.activeSelf);
        // One knight loses against five defenders: the blue bar is empty, and 500 minus the
        // knight's 1 gem leaves 499, with no reward.
        Assert.Equal((0f, 499), (c.lifeBlue.localScale.x, StaticData.nbGem));
        Play("BtnEnd", "BtnMenu", "wait 1");
        Assert.False(c.panelLost.gameObject.activeSelf);
        Assert.Equal((0, 499), (StaticData.nbKnight, StaticData.nbGem));
    }

    [Fact]
    public void EachLevelRangeHasItsSceneAndLevelsFiveToNineAttackFromTheWest()
    {
        Home();
        Play("BtnDown 1", "wait 0.1", "BtnUp 1", "BtnDown 2", "wait 0.1", "BtnUp 2", "wait 0.3");
        Play("BtnClash", "wait 1");
        // Each return and clash meets a higher level: 1 in scene 1, then 6 in scene 2, then 12 in
        // scene 3.
        Assert.Equal((1, 1), (Engine.scene, StaticData.redLevel));
        Play("BtnMenu", "wait 1", "BtnClash", "wait 1");
        Assert.Equal((2, 6), (Engine.scene, StaticData.redLevel));
        Assert.Equal(StaticData.MaxTower(6), Castle.towers.Count(t => t.gameObject.activeSelf));
        Play("BtnAttack 1");
        // Against level 6 the soldiers start west of x = -50, and against level 12 they start east
        // of x = 50.
        Assert.True(Castle.listBlue[0].tr.position.x < -50);
        Play("BtnMenu", "wait 1", "BtnClash", "wait 1");
        Assert.Equal((3, 12), (Engine.scene, StaticData.redLevel));
        Play("BtnAttack 2");
        Assert.True(Castle.listBlue[0].tr.position.x > 50);
    }

    [Fact]
    public void SoundOffLeavesTheSoundsUnplayedAndMusicOffStaysOffInBattle()
    {
        Home();
        StaticData.sound = 0;
        StaticData.music = 0;
        SoundControler s = Find("Sound").GetComponent<SoundControler>();
        Play("BtnDown 1", "wait 0.1", "BtnUp 1", "wait 0.1");
        // With sound off, the click flag is still set, and with music off, the music stays
        // stopped.
        Assert.True(SoundControler.playClic);
        Assert.False(s._music.isPlaying);
        Play("BtnClash", "wait 1");
        // The clash swaps in music2 but does not play it.
        Assert.Same(s.music2, s._music.clip);
        Assert.False(s._music.isPlaying);
    }
}
