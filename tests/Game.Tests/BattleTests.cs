/*
 * These tests cover the offline Melee battle in two ways. Screen behaviour is scripted through
 * PlayerRun.Shows: PlayerRun.ToMelee is followed by axis, pointer, wait and show commands run with
 * --offline, and each "show" yields one screen snapshot checked by index. World behaviour loads
 * the Melee scene in-process through the Melee helper, advances time with Runtime.Frame and
 * Runtime.Run, and asserts directly on Tank, Enemy and UI components. Pointer comes from InProcess
 * through the static using. ShootAt and Sound are shared steps built on that helper.
 */
using System.Linq;
using BelvoTix;
using RangerNet;
using UnityEngine;
using Xunit;
using static InProcess;

// Issue 8: the battle core of an offline Melee match. What the screen shows runs through the player;
// what needs the world (where a shell lands, life, experience) runs in-process on the Melee scene of
// the player's table.
public class BattleTests
{
    // The scene a second after it starts, with its five AI tanks standing still.
    static MeleeController Melee(int rank = 0, params int[] runes)
    {
        // The callback edits the save before loading: it sets the Rank and turns each rune id into
        // a UserRune whose Index is its position in the argument list.
        InProcess.Load("Melee", ModeCategory.Melee, save =>
        {
            save.Rank = rank;
            save.Runes = runes.Select((id, i) => new UserRune { Index = i, RuneID = id }).ToList();
        });
        var cb = GameObject.Find("Controller").GetComponent<MeleeController>();
        // Disabling each enemy's Enemy component keeps the AI tanks from moving or shooting, so
        // life and position change only through the test.
        cb.enemys.ForEach(e => e.enabled = false);
        // Instantiates the Sound prefab, which Sound() later finds by its tag.
        Object.Instantiate(Resources.Load<GameObject>("Sound"));
        return cb;
    }

    static Tank PlayerTank(MeleeController cb)
    {
        return cb.character.GetComponent<Tank>();
    }

    // Aims as the fire button does, with the enemy standing where the target mark shows, then fires.
    static void ShootAt(Enemy enemy)
    {
        // Press at 0, then drag to 200. The extra frame places the target mark before its position
        // is read.
        Pointer("down", 0);
        Pointer("drag", 200);
        Runtime.Frame();
        var mark = GameObject.Find("UI/FirePanel").GetComponent<FirePanel>().targetMark.transform.position;
        // Puts the enemy at the mark's x and z with y 0.01, then releases to fire. Run(2) gives
        // the shell time to land.
        enemy.transform.position = new Vector3(mark.x, 0.01f, mark.z);
        Pointer("up", 200);
        Runtime.Run(2);
    }

    static string Sound()
    {
        // Returns the clip name of the tagged Sound object's AudioSource, the way the tests read
        // which sound was set last.
        return GameObject.FindGameObjectWithTag("Sound").GetComponent<AudioSource>().clip.name;
    }

    [Fact]
    public void JoystickShowsTheMovementImage()
    {
        using (var run = PlayerRun.Returning())
        {
            // shows[1] is taken while the axis is held at (0.6, 0.8) and must list movementImage
            // under the player's tank canvas. shows[2], after the axis returns to 0, must not.
            var shows = run.Shows(PlayerRun.ToMelee + "axis 0.6 0.8\nwait 0.5\nshow\naxis 0 0\nwait 0.1\nshow", "--offline");
            Assert.Matches("Tanks/Tank1\\(Clone\\)/uiCanvas\n  nicName: \"Ace\"\n(  .*\n)*  movementImage: \\[movement\\]", shows[1]);
            Assert.DoesNotContain("movementImage", shows[2]);
        }
    }

    [Fact]
    public void RunesSetTheSpeedTheJoystickDrivesAtWithTheEngineSound()
    {
        // Rune 4 raises MoveSpeed to 210.
        var tank = PlayerTank(Melee(0, 4));
        Assert.Equal(210, tank.MoveSpeed);
        CnControls.CnInputManager.SetAxis("Vertical", 1);
        float path = 0;
        for (int i = 0; i < 50; i++)
        {
            var from = tank.transform.position;
            Runtime.Frame();
            path += Vector3.Distance(from, tank.transform.position);
        }
        CnControls.CnInputManager.SetAxis("Vertical", 0);
        // Over 50 frames the tank covers 10.4 to 10.6 units, about 0.21 per frame for a MoveSpeed
        // of 210. The engine clip plays while driving and stops one frame after the axis is
        // released.
        Assert.InRange(path, 10.4f, 10.6f);
        Assert.Equal("tank-engine", tank.audioSource.clip.name);
        Assert.True(tank.audioSource.isPlaying);
        Runtime.Frame();
        Assert.False(tank.audioSource.isPlaying);
    }

    [Fact]
    public void FireButtonAimsThenFiresOncePerCooldown()
    {
        using (var run = PlayerRun.Returning())
        {
            // Press shows the slider at 10 with no mark. Dragging to 200 gives 28.92 and shows the
            // mark. Releasing fires, and an immediate second press shows nothing because of the
            // cooldown. After 1.5 s a press shows the slider at 10 again.
            var shows = run.Shows(PlayerRun.ToMelee + "pointer down UI/FirePanel 0 0\nshow\npointer drag UI/FirePanel 0 200\nshow\n" +
                "pointer up UI/FirePanel 0 200\npointer down UI/FirePanel 0 0\nshow\npointer up UI/FirePanel 0 0\nwait 1.5\n" +
                "pointer down UI/FirePanel 0 0\nshow", "--offline");
            Assert.Contains("slider: slider 10", shows[1]);
            Assert.DoesNotContain("TargetMark", shows[1]);
            Assert.Contains("slider: slider 28.92", shows[2]);
            Assert.Contains("TargetMark(Clone): [target]", shows[2]);
            Assert.DoesNotContain("slider", shows[3]);
            Assert.DoesNotContain("TargetMark", shows[3]);
            Assert.Contains("slider: slider 10", shows[4]);
        }
    }

    [Fact]
    public void ShellLandsAtTheAimedRangeUnderGravity25()
    {
        var tank = PlayerTank(Melee());
        tank.Fire(20, 1);
        var shell = GameObject.FindGameObjectWithTag("Bullet").GetComponent<Rigidbody>();
        var start = shell.transform.position;
        Runtime.Run(3);
        var blast = SceneTable.Find("Explosions/Shell(Clone)").transform.position;
        // The horizontal distance from the shell's start to the explosion must be 20 to 21 units
        // for Fire(20, 1), and the shell object must be gone.
        Assert.InRange(Vector3.Distance(new Vector3(blast.x, 0, blast.z), new Vector3(start.x, 0, start.z)), 20, 21);
        Assert.True(shell == null);
    }

    [Fact]
    public void ShellsOnAnEnemyTakeLifeAndTheKillCountsForTheShooter()
    {
        var cb = Melee();
        var tank = PlayerTank(cb);
        tank.MagneticRange = 0;
        var enemy = cb.enemys[0];
        ShootAt(enemy);
        // One hit takes 25 life, and the health bar's fill is Life/LifeBase to three decimals.
        Assert.Equal(enemy.LifeBase - 25, enemy.Life);
        Assert.Equal((float)enemy.Life / enemy.LifeBase, enemy.GetComponent<TankHealth>().fillImage.fillAmount, 3);
        // At 25 per hit, the ten shots in all remove up to 250 life. The loop stops as soon as the
        // enemy is deactivated.
        for (int i = 0; i < 9 && enemy.gameObject.activeSelf; i++)
        {
            ShootAt(enemy);
        }
        Assert.False(enemy.gameObject.activeSelf);
        Assert.Equal("1", GameObject.Find("UI/killCountText").GetComponent<UnityEngine.UI.Text>().text);
        // The kill gives the shooter 40 score and 40 experience and plays first-blood. After 2.5 s
        // the enemy is active again with full life.
        Assert.Equal(40, tank.TotalScore);
        Assert.Equal(40, tank.Experience);
        Assert.Equal("first-blood", Sound());
        Runtime.Run(2.5f);
        Assert.True(enemy.gameObject.activeSelf);
        Assert.Equal(enemy.LifeBase, enemy.Life);
    }

    [Fact]
    public void KillTipsShowText45AndTheSoundOfEachKillCategory()
    {
        var cb = Melee();
        var tank = PlayerTank(cb);
        // Four kills in a row, each dealing the enemy's whole life, play first-blood, double-kill,
        // triple-kill and unstoppable in that order.
        var sounds = cb.enemys.Take(4).Select(e =>
        {
            e.TakeDamage(e.Life, tank);
            return Sound();
        }).ToList();
        Assert.Equal(new[] { "first-blood", "double-kill", "triple-kill", "unstoppable" }, sounds);
        var tip = SceneTable.Find("UI/Prefabs/KillTips(Clone)/Text").GetComponent<UnityEngine.UI.Text>().text;
        Assert.Equal("Ace <color=#00ffffff>destroyed</color> " + cb.enemys[0].NickName, tip);
        // 13.1 s later, killing the fifth enemy plays shut-down. After another second, enemy 0
        // killing the player plays it too.
        Runtime.Run(13.1f);
        cb.enemys[4].TakeDamage(1000, tank);
        Assert.Equal("shut-down", Sound());
        var other = cb.enemys[0];
        Runtime.Run(1);
        tank.TakeDamage(1000, other);
        Assert.Equal("shut-down", Sound());
    }

    [Fact]
    public void AiEnemiesFillTheRoomAndKillThePlayer()
    {
        using (var run = PlayerRun.Returning(save => save.Rank = 36))
        {
            var shows = run.Shows(PlayerRun.ToMelee + "show\nwait 25\nshow", "--offline");
            // At Rank 36 the top panel has six sort rows, and five lines start with "Enemy-".
            // After 25 s the AI has destroyed the player once and the reset panel explains it.
            Assert.Contains("topPanel/BattleTopItem(Clone)[5]/txtSort: \"6\"", shows[1]);
            Assert.Equal(5, shows[1].Split('\n').Count(l => l.StartsWith("Enemy-")));
            Assert.Contains("deadCountText: \"1\"", shows[2]);
            Assert.Contains("resetPanel/txtInfo: \"Your tank was destroyed.\"", shows[2]);
        }
    }

    [Fact]
    public void EnemyStrengthFollowsTheRank()
    {
        foreach (var rank in new[] { 0, 36 })
        {
            var cb = Melee(rank);
            foreach (var e in cb.enemys)
            {
                var data = GameData.getSingleData<EnemyData>(e.ID);
                // abilityRate must be within 0.2 of 0.55 at rank 0 and of 1.4 at rank 36. LifeBase
                // is the data Life times that rate, truncated: Life 400 at 0.55 gives 220.
                // Accuracy is 15 at rank 0 and 0 at rank 36.
                Assert.InRange(e.abilityRate, (rank == 0 ? 0.55f : 1.4f) - 0.2f, (rank == 0 ? 0.55f : 1.4f) + 0.2f);
                Assert.Equal((int)(data.Life * e.abilityRate), e.LifeBase);
                Assert.Equal(rank == 0 ? 15f : 0f, e.shootAccuracy);
            }
        }
    }

    [Fact]
    public void CubesGiveExperienceAndLevelUpsOfferBaseAbilitiesAndSkills()
    {
        var cb = Melee();
        var tank = PlayerTank(cb);
        // A cube 5 units away is picked up within 0.5 s, giving 10 experience and 10 score. A fill
        // of 0.2 means 10 of the 50 needed for level 2.
        var cube = RangerNetwork.InstantiateSceneObject("ExperienceCube", tank.transform.position + new Vector3(5, 0, 0));
        Runtime.Run(0.5f);
        Assert.True(cube == null);
        Assert.Equal(10, tank.Experience);
        Assert.Equal(10, tank.TotalScore);
        Assert.True(tank.GetComponent<TankFX>().itemPickFX.activeSelf);
        Assert.Equal(0.2f, tank.levelProgress.fillAmount, 3);

        // The extra 40 makes 50 and reaches level 2, which offers three base abilities. Clicking
        // one closes the panel and raises that ability to 1.
        tank.AddTankExperience(40);
        Runtime.Frame();
        var buttons = GameObject.Find("UI/baseAbilityPanel").GetComponentsInChildren<BaseAbilityButton>();
        Assert.Equal("2", tank.levelText.text);
        Assert.Equal(3, buttons.Length);
        var id = buttons[0].ID;
        buttons[0].Click();
        Assert.Null(GameObject.Find("UI/baseAbilityPanel"));
        Assert.Equal(1, tank.baseAbilityDic[id]);

        // The next 60 offers two skills. Levelling one hides both level-up buttons and adds a
        // single HealAbility.
        tank.AddTankExperience(60);
        var skills = GameObject.Find("UI/abiltyPanel").GetComponentsInChildren<AbilityButton>();
        Assert.Equal(new[] { "Repair", "Fire Suppression" }, skills.Select(s => s.txtTitle.text));
        Assert.True(skills.All(s => s.levelUpButton.activeSelf));
        skills[0].LevelUpClick();
        Assert.True(skills.All(s => !s.levelUpButton.activeSelf));
        Assert.Equal("1", skills[0].txtLevel.text);
        Assert.IsType<HealAbility>(tank.Abilitys.Single());
        tank.AddLife(-50);
        int life = tank.Life;
        // Two clicks add only 30 life, because the first click starts the cooldown shown by
        // coolingImage, which clears within 17 s.
        skills[0].Click();
        skills[0].Click();
        Assert.Equal(life + 30, tank.Life);
        Assert.True(skills[0].coolingImage.gameObject.activeSelf);
        Runtime.Run(17);
        Assert.False(skills[0].coolingImage.gameObject.activeSelf);

        // With two base abilities left below level 3, the next level up offers those two.
        foreach (var key in tank.baseAbilityDic.Keys.Skip(2).ToList())
        {
            tank.baseAbilityDic[key] = 3;
        }
        tank.LevelUp();
        Runtime.Frame();
        Assert.Equal(2, GameObject.Find("UI/baseAbilityPanel").GetComponentsInChildren<BaseAbilityButton>().Length);
    }

    [Fact]
    public void SkillsLayMinesFireExtraShellsAndSpeedUp()
    {
        var cb = Melee();
        var tank = PlayerTank(cb);
        // Skill categories 1, 4 and 5 at level 1 give two suppressions, MoveSpeed 240, ShootSpeed
        // 48 and a mine.
        foreach (var category in new[] { 1, 4, 5 })
        {
            var skill = Ability.getSingle(category, 1);
            skill.ReleaseUnit = tank;
            skill.execute();
        }
        Runtime.Frame();
        Assert.Equal(2, tank.SuppressionCount);
        Assert.Equal(240, tank.MoveSpeed);
        Assert.Equal(48, tank.ShootSpeed);
        var mine = GameObject.Find("Mine(Clone)");
        var enemy = cb.enemys[0];
        int life = enemy.Life;
        // An enemy 2 units from the mine loses 20 life within one frame.
        enemy.transform.position = mine.transform.position + new Vector3(2, 0, 0);
        Runtime.Frame();
        Assert.Equal(life - 20, enemy.Life);
        tank.Fire(20, 1);
        Runtime.Run(0.45f);
        // One Fire becomes three shells within 0.45 s. After 10 s the mine, the suppressions and
        // the speed bonus are gone, and MoveSpeed is back to 200.
        Assert.Equal(3, Runtime.Roots().Count(g => g.name == "Bullet(Clone)"));
        Runtime.Run(10);
        Assert.Null(tank.GetComponentInChildren<MineGenerator>());
        Assert.Equal(0, tank.SuppressionCount);
        Assert.Equal(200, tank.MoveSpeed);
    }

    [Fact]
    public void SameCampIsSparedOnlyInTeamAndDefense()
    {
        var cb = Melee();
        var tank = PlayerTank(cb);
        var enemy = cb.enemys[0];
        // life is read before both hits of 5. Same camp loses nothing in Team and Defense, while
        // Melee takes both hits (life - 10).
        foreach (var mode in new[] { ModeCategory.Team, ModeCategory.Defense, ModeCategory.Melee })
        {
            GlobalManager.modeCategory = mode;
            tank.Camp = enemy.Camp = Camp.Red;
            int life = enemy.Life;
            enemy.TakeDamage(5, tank);
            Assert.Equal(mode == ModeCategory.Melee ? life - 5 : life, enemy.Life);
            enemy.Camp = Camp.Blue;
            enemy.TakeDamage(5, tank);
            Assert.Equal(mode == ModeCategory.Melee ? life - 10 : life - 5, enemy.Life);
        }
    }

    [Fact]
    public void ExperienceStopsAtTheLevelCap()
    {
        var tank = PlayerTank(Melee());
        tank.Level = 19;
        tank.Experience = 220;
        // At level 19, 220 + 15 experience reaches level 20 and resets experience to 0. At the
        // cap, 500 more experience changes nothing.
        tank.AddTankExperience(15);
        Assert.Equal(20, tank.Level);
        Assert.Equal(0, tank.Experience);
        tank.AddTankExperience(500);
        Assert.Equal(20, tank.Level);
        Assert.Equal(0, tank.Experience);
    }

    [Fact]
    public void BuffsReplaceTheSameSkillCategoryAndTheSameProp()
    {
        var tank = PlayerTank(Melee());
        // Skill 5 at level 1 and then at level 3 leaves one buff at level 3, so MoveSpeed is 280
        // rather than a stacked value. The ToStuct/StuctToBuff round trip keeps the buff's type
        // and level.
        foreach (var level in new[] { 1, 3 })
        {
            var skill = Ability.getSingle(5, level);
            skill.ReleaseUnit = tank;
            skill.execute();
            Runtime.Frame();
        }
        Assert.Equal(280, tank.MoveSpeed);
        var sent = Buff.StuctToBuff(Assert.Single(tank.Buffs).ToStuct());
        Assert.IsType<ViolentBuff>(sent);
        Assert.Equal(3, sent.Ability.Level);
        foreach (var prop in new[] { 5, 5, 6 })
        {
            // The second prop 5 buff replaces the first, so the list holds the skill buff (PropID
            // 0), then 5 and 6.
            tank.addLocalBuff(new AddLifeBuff { PropID = prop, EndTime = Time.time + 5 });
        }
        Assert.Equal(new[] { 0, 5, 6 }, tank.Buffs.Select(b => b.PropID));
    }

    [Fact]
    public void CanFireWaitsSixtyOverShootSpeedSeconds()
    {
        var tank = PlayerTank(Melee());
        Assert.True(tank.CanFire());
        // Firing is blocked at 1.48 s and allowed at 1.52 s, so the wait is about 1.5 s: 60 over a
        // ShootSpeed of about 40.
        tank.Fire(10, 0);
        Runtime.Run(1.48f);
        Assert.False(tank.CanFire());
        Runtime.Run(0.04f);
        Assert.True(tank.CanFire());
    }
}
