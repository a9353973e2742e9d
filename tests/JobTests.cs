/*
 * End-to-end tests that run the game frame by frame against an in-process Server on a free
 * loopback port, with the game's WWW requests sent there through WWW_BASE. Each test gets a fresh
 * server, a new random localID and reset StaticData fields. It then either loads level 0 and waits
 * for the home screen to show the server's gems, or writes a clash into StaticData and loads level
 * 1. RunUntil steps the program until a condition holds or a deadline passes, so HTTP answers and
 * coroutine-driven changes are awaited rather than assumed.
 */
using System;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

public class JobTests
{
    Server server;

    /// <summary>
    /// xUnit builds a new instance for each test, so this runs before every test. It destroys
    /// objects left by the previous test and takes a free port by binding port 0 and releasing it
    /// before Server binds it. It also resets the StaticData fields and the processor count that
    /// earlier tests may have changed.
    /// </summary>
    public JobTests()
    {
        foreach (GameObject go in Engine.objects.ToArray()) UnityEngine.Object.Destroy(go);
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        server = new Server(port);
        Environment.SetEnvironmentVariable("WWW_BASE", "http://127.0.0.1:" + port);
        StaticData.localID = Guid.NewGuid().ToString("N");
        StaticData.myLevelOld = -1;
        StaticData.lastManageUser = 0;
        StaticData.bonus = 0;
        Controler.isMyHome = true;
        SystemInfo.processorCount = Environment.ProcessorCount;
    }

    Player Me
    {
        get { return server.players[StaticData.localID]; }
    }

    /// <summary>
    /// Tests the condition once more after the loop, so the result reflects the last Step, and a
    /// timeout returns false instead of throwing. RunUntil(() =&gt; false, 1) simply runs the game
    /// for one wall-clock second.
    /// </summary>
    static bool RunUntil(Func<bool> condition, int seconds = 10)
    {
        DateTime end = DateTime.Now.AddSeconds(seconds);
        while (!condition() && DateTime.Now < end) Program.Step();
        return condition();
    }

    /// <summary>
    /// Seeds the server's player with id 1 before loading. The wait ends only once the displayed
    /// gem count equals the seeded value, not a default.
    /// </summary>
    Controler Home(int knights = 0, int gems = 500, int level = 1)
    {
        server.players[StaticData.localID] = new Player { id = 1, knights = knights, gems = gems, level = level };
        Program.Load(0);
        Program.Step();
        Assert.True(RunUntil(() => Engine.level > 0 && Program.controler.txtNbGem[0].text == "x " + gems));
        return Program.controler;
    }

    [Fact]
    public void StartShowsTheServersGemsAndTroopsInTheCastleOfThePlayersLevel()
    {
        // A level-6 castle is expected to load scene 2, with one listBlue entry for each of the 40
        // knights the server reports.
        Controler home = Home(40, 500, 6);
        Assert.Equal(2, Engine.level);
        Assert.Equal("x 40", home.txtNbKnigh[0].text);
        Assert.Equal("level 6", home.txtCastleLevel.text);
        Assert.Equal("/ " + StaticData.MaxTroups(6), home.txtMaxTroups[0].text);
        Assert.Equal(40, home.listBlue.Count);
        Assert.True(home.panelMenu.activeSelf);
    }

    [Theory]
    [InlineData(500, 50, 450)]
    [InlineData(10, 10, 0)]
    public void HoldingTrainBuysKnightsWithGemsUpToTheTroopCapacity(int gems, int knights, int gemsLeft)
    {
        // With 500 gems the count stops at 50 and leaves 450, so the limit must be the troop cap,
        // since the gems would allow 500. With 10 gems it stops at 10 and leaves 0. The extra
        // second checks that no more are bought, and the server's totals are checked only after
        // BtnUp.
        Controler home = Home(0, gems);
        home.BtnDown(1);
        Assert.True(RunUntil(() => StaticData.nbKnight == knights));
        RunUntil(() => false, 1);
        Assert.Equal(knights, StaticData.nbKnight);
        Assert.Equal(gemsLeft, StaticData.nbGem);
        Assert.Equal(knights, home.listBlue.Count);
        home.BtnUp(1);
        Assert.True(RunUntil(() => Me.knights == knights));
        Assert.Equal(gemsLeft, Me.gems);
    }

    [Fact]
    public void EachMenuButtonOpensItsOwnPanelAndCloseShutsThemAll()
    {
        Controler home = Home();
        Transform[] panels = { home.panelUnits, home.panelShop, home.panelCastle, home.panelSetting, home.panelGems, home.panelUpgrade };
        // Buttons line up with panels by index: after button b, panel b must be the only open one.
        Action[] buttons = { () => home.BtnTrain(1), () => home.BtnShop(1), () => home.BtnCastle(1), home.BtnSettings, home.BtnBuyGems, () => home.BtnUpgrade("castle") };
        for (int b = 0; b < buttons.Length; b++)
        {
            buttons[b]();
            for (int p = 0; p < panels.Length; p++) Assert.Equal(p == b, panels[p].gameObject.activeSelf);
        }
        home.BtnClosePanel();
        Assert.All(panels, panel => Assert.False(panel.gameObject.activeSelf));
    }

    [Fact]
    public void CastleUpgradeTakesTheGemsAndCountsDownOnlyWhenAffordable()
    {
        // Level 1 costs 200 gems and 240 s, shown as 4m 00s. With 199 gems the panel stays open
        // and no countdown appears. With 500, 300 are left locally, and Me.gems confirms the
        // server also took 200.
        Controler home = Home();
        home.BtnUpgrade("castle");
        Assert.Equal("200", home.txtUpgradePrice.text);
        Assert.Equal("Upgrade time : 4m 00s", home.txtUpgradeTime.text);
        StaticData.nbGem = 199;
        home.BtnValidUpgrade();
        Assert.True(home.panelUpgrade.gameObject.activeSelf);
        Assert.False(home.txtCastleTime.transform.parent.gameObject.activeSelf);

        StaticData.nbGem = 500;
        home.BtnValidUpgrade();
        Assert.Equal(300, StaticData.nbGem);
        Assert.False(home.btnUpgradeCastle.activeSelf);
        Assert.True(home.txtCastleTime.transform.parent.gameObject.activeSelf);
        Assert.True(RunUntil(() => home.txtCastleTime.text == "Upgrade ready in\n3m 59s"));
        Assert.Equal(300, Me.gems);
    }

    [Fact]
    public void AWatchedAdCreditsItsBonusAtTheNextManageUser()
    {
        // The stub ad always reports Finished. The server adds the bonus field to its gems, so 500
        // + 10 gives 510.
        Controler home = Home();
        home.BtnAds();
        StaticData.lastManageUser = 0;
        Assert.True(RunUntil(() => home.txtNbGem[0].text == "x 510"));
        Assert.Equal(510, Me.gems);
    }

    [Fact]
    public void AClashAgainstTheServersCastleIsWonAndPaysTheGemsShown()
    {
        // No other player holds knights, so the server answers the type-0 call with its own castle
        // of 10 * level = 10 defenders. A type-1 report adds 2 gems per knight killed, so 2 * 10 =
        // 20 and 500 + 20 = 520. The battle runs in real frames, hence the 60 s limit.
        Home(50).BtnClash();
        Assert.True(RunUntil(() => !Controler.isMyHome && Program.controler.listRed.Count == 10));
        Controler clash = Program.controler;
        clash.BtnAttack(1);
        Assert.Equal(50, clash.listBlue.Count);
        Assert.True(RunUntil(() => clash.panelWin.gameObject.activeSelf || clash.panelLost.gameObject.activeSelf, 60));
        Assert.True(clash.panelWin.gameObject.activeSelf);
        Assert.Equal("x 20", clash.txtGain[0].text);
        Assert.Equal(520, StaticData.nbGem);
        Assert.True(RunUntil(() => Me.gems == 520 && Me.knights == 0));

        clash.BtnEndBonus();
        Assert.Equal(10, StaticData.bonus);
    }

    [Fact]
    public void MenuBringsTheHomeCastleBackFromAClash()
    {
        Home(5).BtnClash();
        Assert.True(RunUntil(() => !Controler.isMyHome && Program.controler.panelClash.activeSelf));
        Program.controler.BtnMenu();
        Assert.True(RunUntil(() => Controler.isMyHome && Program.controler.listBlue.Count == 5));
        Assert.True(Program.controler.panelMenu.activeSelf);
        Assert.False(Program.controler.panelClash.activeSelf);
    }

    /// <summary>
    /// Builds a clash without the server by writing red level 1 and both knight counts into
    /// StaticData, loading scene 1, waiting for one tower and all defenders, then starting the
    /// attack.
    /// </summary>
    static Controler Clash(int redKnights, int knights)
    {
        Controler.isMyHome = false;
        StaticData.redLevel = 1;
        StaticData.redKnight = redKnights;
        StaticData.nbKnight = knights;
        Program.Load(1);
        Program.Step();
        Assert.True(RunUntil(() => Program.controler.listTowers.Count == 1 && Program.controler.listRed.Count == redKnights));
        Program.controler.BtnAttack(1);
        return Program.controler;
    }

    [Theory]
    [InlineData(1)]
    [InlineData(3)]
    public void EveryKnightFightsTheDefenderItReachesWhateverTheProcessorCount(int processors)
    {
        SystemInfo.processorCount = processors;
        Controler clash = Clash(1, 3);
        // Two knights are frozen at speed 0 and the third is set 5 units from the defender. Under
        // both processor counts it must switch to attacking within 5 s.
        clash.listBlue[0]._controlUnit.speed = clash.listBlue[1]._controlUnit.speed = 0;
        Units knight = clash.listBlue[2];
        knight.tr.position = clash.listRed[0].tr.position + new Vector3(5, 0, 0);
        Assert.True(RunUntil(() => knight._controlUnit.mvt == Typemvt.attacking, 5));
    }

    [Fact]
    public void ATowerArrowHitsAKnightWithinItsRange()
    {
        Controler clash = Clash(0, 1);
        Units knight = clash.listBlue[0];
        // There are no defenders, and the knight stands 10 units from the tower. Its life starts
        // at 45 and must drop in whole multiples of 14.
        knight.tr.position = knight.pos = clash.towers[0].position + new Vector3(10, 0, 0);
        Assert.True(RunUntil(() => knight._controlUnit.life < 45, 5));
        Assert.Equal(0, (45 - knight._controlUnit.life) % 14);
    }
}
