/*
 * Checks GlobalManager's rune, star, rank and experience rules, and GameData's lookups, against a
 * fresh temporary data folder. xUnit builds a new instance for each test, so before every test the
 * constructor resets Runtime, points it at that folder and writes a default save through
 * initUserData. Saved reads the save back from GameData, and Dispose clears the cached user data
 * and deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// Issue 3: the profile rules of GlobalManager and the lookups of GameData that the jobs rest on.
public class ProfileRulesTests : IDisposable
{
    readonly string data = Path.Combine(Path.GetTempPath(), "rules-" + Guid.NewGuid().ToString("N"));

    public ProfileRulesTests()
    {
        Runtime.Reset();
        Runtime.persistentDataPath = data;
        GlobalManager.language = Language.English;
        GlobalManager.userData = null;
        GameData.initUserData();
    }

    public void Dispose()
    {
        GlobalManager.userData = null;
        Directory.Delete(data, true);
    }

    static UserData Saved
    {
        get { return GameData.getData<UserData>(); }
    }

    [Fact]
    public void RunesAddFlatAndScaledBonusesToACopyOfTheRow()
    {
        var row = GameData.getSingleData<TankData>(1);
        int power = row.Power, life = row.Life, shoot = row.ShootSpeed, move = row.MoveSpeed;
        GlobalManager.getUserData().Runes = new List<UserRune>
        {
            new UserRune { Index = 0, RuneID = 1 }, new UserRune { Index = 1, RuneID = 1 },
            new UserRune { Index = 2, RuneID = 3 }, new UserRune { Index = 3, RuneID = 4 },
        };

        for (int spawn = 0; spawn < 2; spawn++)
        {
            // Applying the runes twice must give the same bonuses, and the table row must keep its
            // power, so each spawn starts from unbuffed values.
            var tank = GlobalManager.ApplyRuneBuff(row);
            Assert.Equal(power + 6, tank.Power);
            Assert.Equal(life + 15, tank.Life);
            Assert.Equal((int)(move * 1.05), tank.MoveSpeed);
            Assert.Equal(shoot, tank.ShootSpeed);
        }
        Assert.Equal(power, GameData.getSingleData<TankData>(1).Power);
    }

    [Fact]
    public void StarsStayWithinTheLadder()
    {
        // Stars below zero stop at 0, and two gains of 30 stop at 36.
        GlobalManager.AddStar(-3);
        Assert.Equal(0, Saved.Rank);
        GlobalManager.AddStar(30);
        GlobalManager.AddStar(30);
        Assert.Equal(36, Saved.Rank);
    }

    [Theory]
    [InlineData(11, "Corporal")]
    [InlineData(12, "Sergeant")]
    [InlineData(99, "General")]
    public void RankTitleIsTheHighestRowReached(int rank, string title)
    {
        Assert.Equal(title, GlobalManager.GetRankTitle(rank));
    }

    [Fact]
    public void ExperienceCarriesOverSeveralLevelsAndStopsAtTheCap()
    {
        GlobalManager.getUserData();
        // 55 experience from level 1 spends 20 and then 30 on two levels, leaving 5 at level 3.
        GlobalManager.AddLevelExperience(20 + 30 + 5);
        Assert.Equal(3, Saved.Level);
        Assert.Equal(5, Saved.Experience);

        // At the level 30 cap, added experience is dropped rather than kept.
        GlobalManager.userData.Level = 30;
        GlobalManager.AddLevelExperience(500);
        Assert.Equal(30, Saved.Level);
        Assert.Equal(0, Saved.Experience);
    }

    [Fact]
    public void TextsAndRowsAreFoundByKey()
    {
        Assert.Equal("Start", GameData.getText("21"));
        Assert.Null(GameData.getText("no such key"));
        Assert.Equal(3, GameData.getSingleData<LadderLevelData>(3).ID);
        Assert.Null(GameData.getSingleData<LadderLevelData>(99));
    }

    [Fact]
    public void AnExistingSaveIsKept()
    {
        // A second initUserData keeps the existing save, so the 7 gold added stays on top of the
        // starting 100.
        GlobalManager.AddGold(7);
        GameData.initUserData();
        Assert.Equal(107, Saved.Gold);
    }
}
