/*
 * Checks rules in the shipped data that gameplay code depends on, and each test starts from
 * EngineHost.Reset with a new directory from TestData.NewDir. Waves are replayed through a copy of
 * the spawn loop, and each of the thirteen saucer kinds is built and checked. The basic attack and
 * every skill are upgraded until NextLevel gives -1, and one more Upgrade at the top is expected
 * to change nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Models;
using SkillGroup;
using UnityEngine;
using Xunit;

/// <summary>The rules the jobs rest on in the shipped data: waves, saucer kinds, upgrade tables.</summary>
public class DataTests
{
    [Fact]
    public void EveryWaveSpawnsUntilItsBudgetIsSpentWithoutRunningOutOfKinds()
    {
        EngineHost.Reset(TestData.NewDir());
        int maxWave = WaveData.GetMaxWave();
        Assert.Equal(9, WaveData.GetMaxStage());
        for (int id = 1; id <= maxWave; id++)
        {
            var wave = new WaveData(id);
            Assert.True(wave.totalHp > 0 && wave.interval > 0, "wave " + id);
            // The spawn loop of NormalGameController.Update: kinds with amount > 0 first, then those below 0.
            float budget = wave.totalHp;
            int spawned = 0;
            // Spawning goes on while the budget is not negative, so a spawn that lands exactly on
            // zero is followed by another: totalHp 10 with kinds of hp 5 spawns three, and the
            // budget goes 10, 5, 0, then -5.
            while (budget >= 0)
            {
                // The list is rebuilt on each pass, with positive amounts first and negative ones
                // only when none is positive. The pick is round-robin on spawned, so the fifth
                // spawn (spawned 4) over three kinds takes the second.
                var types = Array.FindAll(wave.ufoTypes, t => t.amount > 0);
                if (types.Length == 0) types = Array.FindAll(wave.ufoTypes, t => t.amount < 0);
                // A kind whose amount is exactly 0 is in neither list, so a wave whose kinds all
                // sit at 0 fails here.
                Assert.True(types.Length > 0, "wave " + id + " ran out of kinds");
                var data = Array.Find(Ufo.GetDatas(), d => d.id == types[spawned % types.Length].type);
                budget -= data.hp;
                types[spawned % types.Length].amount--;
                spawned++;
            }
            // Every tenth wave (10, 20, ...) must include kind 13.
            if (id % 10 == 0)
                Assert.Contains(wave.ufoTypes, t => t.type == 13);
        }
    }

    [Fact]
    public void EachOfTheThirteenKindsIsMadeWithItsFeatures()
    {
        EngineHost.Reset(TestData.NewDir());
        var cam = new GameObject("cam").AddComponent<Camera>();
        var expected = new Dictionary<int, Type[]>();
        foreach (int k in new[] { 1, 2, 5, 8, 9, 10, 12 }) expected[k] = new[] { typeof(UfoMove), typeof(UfoNormalSuck) };
        foreach (int k in new[] { 3, 6 }) expected[k] = new[] { typeof(UfoTransportSuck) };
        foreach (int k in new[] { 4, 7 }) expected[k] = new[] { typeof(UfoMove), typeof(UfoSwitchSuck) };
        expected[11] = new[] { typeof(UfoMove), typeof(UfoShakeSuck) };
        expected[13] = new[] { typeof(UfoSwitchEye), typeof(UfoMove), typeof(UfoNormalSuck) };

        for (int kind = 1; kind <= 13; kind++)
        {
            var ufo = Ufo.Create(kind, cam, (s, h, st) => { }, u => { });
            Assert.NotNull(ufo);
            Assert.Equal(Array.Find(Ufo.GetDatas(), d => d.id == kind).hp, ufo.hp);
            // The feature types are compared as ordered sequences, so each expected array also
            // fixes the order in which getAllFeatures returns them.
            Assert.Equal(expected[kind], ufo.getAllFeatures().Select(f => f.GetType()));
            // The highest layer among the saucer's child colliders must be the Ufo layer; Max
            // throws for a saucer with no colliders.
            Assert.Equal(LayerMask.NameToLayer("Ufo"), ufo.GetComponentsInChildren<Collider>().Select(c => c.gameObject.layer).Max());
        }
    }

    [Fact]
    public void TheBasicAttackStopsAtItsTopLevelAndPricesTheNextLevel()
    {
        EngineHost.Reset(TestData.NewDir());
        var rows = BasicAttackData.Get();
        int top = rows.Max(r => r.level);
        while (BasicAttackData.NextLevel() != -1)
        {
            int next = BasicAttackData.CurrentLevel() + 1;
            // The price is read before the upgrade and the power after it, both from the row of
            // the level being reached.
            Assert.Equal(rows.Single(r => r.level == next).price, BasicAttackData.NextPrice());
            BasicAttackData.Upgrade();
            Assert.Equal(rows.Single(r => r.level == next).power, BasicAttackData.CurrentDamage());
        }
        BasicAttackData.Upgrade();
        Assert.Equal(top, BasicAttackData.CurrentLevel());
        Assert.Equal(-1, BasicAttackData.NextPrice());

        // A saved level above the table's top reads as the top.
        Prefs.SetInt(ResourcesManager.SaveKey.BasicSkill, top + 2);
        Assert.Equal(new[] { -1, -1 }, new[] { BasicAttackData.NextLevel(), BasicAttackData.NextPrice() });
        Assert.Equal(rows.Single(r => r.level == top).power, BasicAttackData.CurrentDamage());
    }

    [Fact]
    public void EachSkillStopsAtItsTopLevelAndPricesTheNextLevel()
    {
        EngineHost.Reset(TestData.NewDir());
        var skills = new SkillManager();
        foreach (var type in skills.AllSkill())
        {
            Assert.Equal(0, skills.CurrentLevelOf(type));
            while (skills.NextLevelOf(type) != -1)
            {
                var next = skills.NextPowerOf(type);
                Assert.Equal(skills.CurrentLevelOf(type) + 1, next.level);
                skills.Upgrade(type);
                Assert.Equal(next.level, skills.CurrentLevelOf(type));
            }
            int top = skills.CurrentLevelOf(type);
            skills.Upgrade(type);
            // A new SkillManager must report the same top level, so the extra Upgrade at the top
            // must not raise the level that any SkillManager reads.
            Assert.Equal(top, new SkillManager().CurrentLevelOf(type));
            Assert.Null(skills.NextPowerOf(type));
        }
    }
}
