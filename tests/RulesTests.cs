/*
 * Tests StaticData's castle tables and time format, FindNextPos's placement order and ControlUnit
 * movement. The assembly attribute turns off xUnit's parallel runs because these tests and
 * JobTests share static engine and StaticData state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class RulesTests
{
    [Fact]
    public void CastleRulesGrowWithTheLevel()
    {
        Assert.Equal(1, StaticData.MaxTower(0));
        Assert.True(StaticData.MaxTroups(16) < 1000);
        for (int level = 0; level < 16; level++)
        {
            Assert.True(StaticData.MaxTroups(level + 1) > StaticData.MaxTroups(level));
            Assert.True(StaticData.MaxTower(level + 1) >= StaticData.MaxTower(level));
            Assert.True(StaticData.TimeToUpgrade(level + 1) > StaticData.TimeToUpgrade(level));
            Assert.True(StaticData.Price(level + 1) > StaticData.Price(level));
        }
    }

    [Fact]
    public void FormatTimeShowsHoursMinutesAndSeconds()
    {
        Assert.Equal("1h 02m 05s", StaticData.FormatTime(3725));
        Assert.Equal("2m 05s", StaticData.FormatTime(125));
        Assert.Equal("5s", StaticData.FormatTime(5));
    }

    [Fact]
    public void FindNextPosSpiralsOutNearestFirst()
    {
        // Each of the first MaxTroups(16) calls must give a new cell. Its ring, the larger of |x|
        // and |y|, may only stay the same or grow by one, so cells fill outward square by square.
        // Pos(1) must start again at the origin.
        HashSet<(int, int)> cells = new HashSet<(int, int)>();
        int ring = 0;
        for (int n = 1; n <= StaticData.MaxTroups(16); n++)
        {
            FindNextPos.Pos(n);
            Assert.True(cells.Add((FindNextPos.posX, FindNextPos.posY)));
            int distance = Math.Max(Math.Abs(FindNextPos.posX), Math.Abs(FindNextPos.posY));
            Assert.True(distance == ring || distance == ring + 1);
            ring = distance;
        }
        FindNextPos.Pos(1);
        Assert.Equal((0, 0), (FindNextPos.posX, FindNextPos.posY));
    }

    [Fact]
    public void ATrainedKnightReachesItsPlaceWithinMoveTimeThenStops()
    {
        foreach (GameObject go in Engine.objects.ToArray()) UnityEngine.Object.Destroy(go);
        // In the stub, timeScale 3 makes deltaTime 3 / 60 = 0.05, and moveTime is set after
        // MoveTo. After 120 frames the knight must be exactly at its target.
        Time.timeScale = 3;
        ControlUnit unit = new GameObject("knight").AddComponent<ControlUnit>();
        unit.transform.position = new Vector3(39 * 1.7f, 0, -20 * 1.7f);
        unit.MoveTo(-11 * 1.7f, 11 * 1.7f);
        unit.moveTime = 120;
        for (int frame = 0; frame < 120; frame++) Engine.Frame();
        Assert.Equal(-11 * 1.7f, unit.transform.position.x, 3);
        Assert.Equal(11 * 1.7f, unit.transform.position.z, 3);

        // With moveTime 2, ten frames move it exactly 2 * speed * deltaTime, so motion stops once
        // moveTime frames have passed.
        unit.MoveTo(100, 11 * 1.7f);
        unit.moveTime = 2;
        for (int frame = 0; frame < 10; frame++) Engine.Frame();
        Assert.Equal(-11 * 1.7f + 2 * unit.speed * Time.deltaTime, unit.transform.position.x, 3);
    }
}
