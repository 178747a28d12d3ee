/*
 * Tests drive the game through Player as typed commands and check the text it prints plus its
 * static state: Save.sa, Battle.HP, Dungeon.EnemyNo, Status.skill and scene objects. Capture
 * points Player.Out at a fresh writer. NewGame gives each test its own persistentDataPath, which
 * can be seeded with a save JSON, before Player.Start runs. Send then feeds commands in order.
 * Fight and the Database rows supply the expected numbers, so most checks are computed from data
 * rather than fixed values.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays through the console player: its scene builders, its frame loop and typed commands.
public class GameTests
{
    /// <summary>
    /// Player.Out is left pointing at this writer afterwards, so output between captures lands in a
    /// writer nobody reads.
    /// </summary>
    static string Capture(System.Action play)
    {
        var output = new StringWriter();
        Player.Out = output;
        play();
        return output.ToString();
    }

    /// <summary>
    /// All commands share one capture, so the returned text covers the whole sequence and cannot be
    /// split by command.
    /// </summary>
    static string Send(params string[] commands) => Capture(() => { foreach (var c in commands) Player.Command(c); });

    static string NewGame(string saveJson = null)
    {
        // A GUID folder per game means no save from an earlier test is found, so Start sees a
        // first play unless saveJson is given.
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "rpg-test-" + System.Guid.NewGuid());
        if (saveJson != null)
        {
            // File.WriteAllText does not create folders, so the SaveFile folder is made first.
            Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "SaveFile"));
            File.WriteAllText(SaveFile(), saveJson);
        }
        return Capture(Player.Start);
    }

    /// <summary>
    /// Depends on persistentDataPath, so it is only meaningful after NewGame has set it.
    /// </summary>
    static string SaveFile() => Path.Combine(Application.persistentDataPath, "SaveFile", "SaveDate.json");

    /// <summary>
    /// Looks under the root object named after the current scene, so the same path resolves
    /// differently in City and Dungeon.
    /// </summary>
    static GameObject Child(string path) => GameObject.Find(SceneManager.Current).transform.Find(path).gameObject;

    // A level-30 hero walks the dungeon (1 unless named) until a battle starts, which is then fought against the given enemy.
    static void Fight(int enemy, int dungeon = 1)
    {
        NewGame();
        Save.sa.Level = 30;
        // Chapter 6 opens every map up to 6: the chapter test shows chapter n showing map n and
        // not n+1.
        Save.sa.chapter = 6;
        Send("click", "OnAdventure", "OnMove" + dungeon, "OnOK");
        while (!Child("Battle").activeSelf) Send("OnMove");
        // Set after the battle has begun, so later turns read this enemy's EDatas row; HP 99999
        // keeps it alive so each hit can be measured as a drop in HP.
        Dungeon.EnemyNo = enemy;
        Battle.HP = 99999;
    }

    /// <summary>
    /// Column use across these tests: 0 name, 1 HP, 2 attack, 3 defence, 5 exp, 6 gold.
    /// </summary>
    static int Enemy(int column) => int.Parse(Database.EDatas[Dungeon.EnemyNo][column]);

    // Damage formula of Battle.Damage: (attack x 4 - defence x 2) x 0.9 to 1.1, at least 1.
    static void AssertDamage(int damage, int attack, int defence)
    {
        int basis = attack * 4 - defence * 2;
        // The minus one allows for truncation. Example: attack 30 and defence 10 give basis 100,
        // so damage must lie between 89 and 110.
        Assert.InRange(damage, System.Math.Max(1, (int)(basis * 0.9) - 1), (int)(basis * 1.1));
    }

    [Fact]
    public void NewGameWritesSaveAndContinueLoadsIt()
    {
        Assert.Contains("Title", NewGame());
        var saved = JsonUtility.FromJson<Save.SaveDate>(File.ReadAllText(SaveFile()));
        // status[0] is current HP and status[1] is maximum HP, as the heal checks below also rely
        // on.
        Assert.Equal((1, 50, 50, 1), (saved.Level, saved.status[0], saved.status[1], saved.chapter));
        string city = Send("click");
        Assert.Equal("City", SceneManager.Current);
        Assert.Contains("City.status: Lv1　HP50　0G", city);

        // A seeded save is read on Start, and the City then shows its level, HP and gold.
        NewGame("{\"Level\":5,\"Play\":true,\"chapter\":3,\"status\":[10,70],\"weapon\":[2,1],\"exp\":40,\"money\":123}");
        Assert.Equal((5, 3, 2, 123), (Save.sa.Level, Save.sa.chapter, Save.sa.weapon[0], Save.sa.money));
        Assert.Contains("City.status: Lv5　HP70　123G", Send("click"));
    }

    [Fact]
    public void StoryPlaysOnceOnFirstPlay()
    {
        NewGame();
        string first = Send("click");
        Assert.Contains("+City/Stoper", first);
        Assert.Contains("Story.story: 这是一个剑与魔法的世界", first);
        // Three story steps end the story, remove the Stoper overlay and set Play so the story is
        // not shown again.
        Assert.Contains("-City/Stoper", Send("OnStory", "OnStory", "OnStory"));
        Assert.True(Save.sa.Play);
    }

    [Fact]
    public void ShopSellsUpgradesForGold()
    {
        NewGame();
        Send("click");
        Assert.Contains("Shop.pricetxt[0]: " + Database.BDatas[0][1], Send("OnShop"));
        int price = int.Parse(Database.BDatas[0][1]);
        Save.sa.money = price + 1;
        // Money is one more than the price, so the first buy leaves 1 G. The second buy changes
        // nothing, as long as the next level costs more than 1.
        Send("OnShop1", "OnBuy");
        Assert.Equal((1, 1), (Save.sa.weapon[0], Save.sa.money));
        Send("OnShop1", "OnBuy");
        Assert.Equal((1, 1), (Save.sa.weapon[0], Save.sa.money));

        // At level 6 the second item shows as sold out, and its buy button is disabled.
        Save.sa.weapon[1] = 6;
        Assert.Contains("Shop.pricetxt[1]: 售罄", Send("OnShop"));
        Assert.False(GameObject.Find("City").GetComponent<Shop>().button[1].interactable);
    }

    [Fact]
    public void SaveWritesCurrentState()
    {
        NewGame();
        Send("click");
        Save.sa.money = 321;
        // Carriage returns are stripped so the check does not depend on line endings. The two save
        // messages must be on adjacent lines.
        Assert.Matches("City.save: 正在存档・・・\n[^\n]*City.save: 存档完毕\n", Send("OnSave", "YesSave").Replace("\r", ""));
        Assert.Equal(321, JsonUtility.FromJson<Save.SaveDate>(File.ReadAllText(SaveFile())).money);
    }

    [Fact]
    public void StatusShowsItemsSkillsAndExp()
    {
        NewGame();
        Save.sa.Level = 3;
        Save.sa.weapon = new[] { 2, 1 };
        Send("click");
        string status = Send("OnStatus");
        // At level 3 with items {2,1}, the skill counts are 3 and 1, window 1 is shown, and 10 EXP
        // is still needed.
        foreach (var line in new[] { "Status.Item1: Lv2", "Status.Item2: Lv1", "Status.Skill[0]: 3回", "Status.Skill[1]: 1回", "+City/Status/Window/1", "Status.EXP: 升级还需EXP　10" })
            Assert.Contains(line, status);
        Assert.DoesNotContain("Window/2", status);
    }

    [Fact]
    public void AdventureOpensDungeonsByChapter()
    {
        NewGame();
        Save.sa.chapter = 3;
        Send("click");
        string map = Send("OnAdventure");
        Assert.Contains("+City/Adventure/3", map);
        Assert.DoesNotContain("+City/Adventure/4", map);
        Assert.Contains("Adventure.Map: " + Database.TDatas[0][3], Send("OnMove3"));
        Assert.Contains("Dungeon", Send("OnOK"));
        Assert.Equal(("Dungeon", 3), (SceneManager.Current, Adventure.DSelect));
    }

    [Fact]
    public void DungeonWalkHealAndBack()
    {
        NewGame();
        Save.sa.Level = 30;
        Send("click", "OnAdventure", "OnMove1", "OnOK");
        var row = Database.DDatas[1];
        var squares = new int[5];
        // row[0] is the dungeon length in squares, and row[1..3] count the gold, enemy and heal
        // squares. Example: {10,3,4,1} means 8 walked squares, all of them special, giving counts
        // {0,3,4,1,0}.
        for (int m = 1; m <= int.Parse(row[0]) - 2; m++)
        {
            string move = Send("OnMove");
            Assert.Contains("Dungeon.dungeonroot: " + m * 10 + "m", move);
            // Each square is classified by its message. squares[4] catches any square that is none
            // of the three, and it must stay 0.
            if (move.Contains("G到手！")) squares[1]++;
            else if (move.Contains("出现了！")) squares[2]++;
            else if (move.Contains("HP完全回复了！")) squares[3]++;
            else squares[4]++;
            // At level 30 one attack is expected to end each battle, so the walk can go on.
            if (Child("Battle").activeSelf) Send("OnAtack");
        }
        Assert.Equal(new[] { 0, int.Parse(row[1]), int.Parse(row[2]), int.Parse(row[3]), 0 }, squares);
        // The square after the counted ones prints the warning, and the next move meets enemy 4.
        Assert.Contains("Dungeon.dungeondrop: 你有股不详的预感", Send("OnMove"));

        Save.sa.status[0] = 1;
        int heals = Status.skill[1];
        Send("OnHeel", "YesHeel");
        // Healing from 1 HP restores the maximum and uses one heal.
        Assert.Equal((Save.sa.status[1], heals - 1), (Save.sa.status[0], Status.skill[1]));
        Status.skill[1] = 0;
        Assert.Contains("Dungeon.dungeondrop: 治疗术的使用次数已耗尽", Send("OnHeel"));

        Assert.Contains("Dungeon.dungeondrop: " + Database.EDatas[4][0] + "出现了！", Send("OnMove"));
        Assert.Equal(4, Dungeon.EnemyNo);
        Send("OnBack", "YesBack");
        Assert.Equal("City", SceneManager.Current);
    }

    [Fact]
    public void AttackAndSkillsDoWhatBattleSays()
    {
        Fight(1);
        // The damage checks treat the hero's attack as equal to Level. Skill 1 and the state from
        // skill 3 each add 4, and skill 6 adds 10.
        int attack = Save.sa.Level, defence = Enemy(3);
        string atack = Send("OnAtack");
        AssertDamage(99999 - Battle.HP, attack, defence);
        Assert.Contains(Database.EDatas[1][0] + "发动了攻击！", atack);

        int hp = Battle.HP, fires = Status.skill[0];
        Send("OnSkill", "OnSkill1", "OnDo");
        AssertDamage(hp - Battle.HP, attack + 4, defence);
        Assert.Equal(fires - 1, Status.skill[0]);

        hp = Battle.HP;
        Send("OnSkill", "OnSkill6", "OnDo");
        AssertDamage(hp - Battle.HP, attack + 10, defence);

        Save.sa.status[0] = 1;
        Send("OnSkill", "OnSkill2", "OnDo");
        Assert.Equal(Save.sa.status[1] - 1, Save.sa.status[0]);

        // Skill 3 shows the self-state marker, and the next plain attack is checked with attack
        // plus 4.
        Assert.Contains("+Dungeon/自分ステート", Send("OnSkill", "OnSkill3", "OnDo"));
        hp = Battle.HP;
        Send("OnAtack");
        AssertDamage(hp - Battle.HP, attack + 4, defence);

        Status.skill[0] = 0;
        Assert.Contains("Battle.Battletxt: 使用次数已耗光！", Send("OnSkill", "OnSkill1", "OnDo"));
    }

    [Fact]
    public void BarrierStopsFireFlareAndDeath()
    {
        Fight(19);   // its actions: Fire, Barrier, Flare
        // Full HP lets the hero survive the enemy's turns while the Barrier is up.
        Save.sa.status[0] = Save.sa.status[1];
        Assert.Contains("施放了火焰魔法！ 但被光之壁挡住了！", Send("OnSkill", "OnSkill4", "OnDo"));
        Send("OnAtack");
        int hp = Battle.HP;
        string death = Send("OnSkill", "OnSkill5", "OnDo");
        Assert.Contains("你施放了即死魔法！ 但被光之壁挡住了！", death);
        Assert.Contains("施放了核爆术！ 但被光之壁挡住了！", death);
        // Neither the hero's death spell nor the enemy's flare changes either HP while the Barrier
        // holds.
        Assert.Equal((hp, Save.sa.status[1]), (Battle.HP, Save.sa.status[0]));
    }

    [Fact]
    public void DeathKillsUnlessImmune()
    {
        Fight(4);
        Assert.Contains("似乎不吃这招，被免疫了", Send("OnSkill", "OnSkill5", "OnDo"));
        // Switching enemy mid-battle to one without immunity lets the death spell end the battle.
        Dungeon.EnemyNo = 1;
        Assert.Contains("被你秒杀了！", Send("OnSkill", "OnSkill5", "OnDo"));
        Assert.False(Child("Battle").activeSelf);
    }

    [Fact]
    public void DefenseQuartersDamage()
    {
        Fight(24);   // a strong attacker against a level-1 hero
        Save.sa.Level = 1;
        Save.sa.status[0] = Save.sa.status[1] = 999;
        // A level-1 hero's defence of 1 takes 2 off. Example: attack 100 gives 398, and defending
        // quarters it to between 88 and 109.
        int full = Enemy(2) * 4 - 2;
        Send("OnDefense");
        Assert.InRange(999 - Save.sa.status[0], (int)(full * 0.9) / 4 - 1, (int)(full * 1.1) / 4);
    }

    [Fact]
    public void WinGivesExpGoldAndLevels()
    {
        Fight(3);
        Save.sa.Level = 1;
        Save.sa.exp = 1;
        int money = Save.sa.money;
        Battle.HP = 1;
        Assert.Contains("升级啦！", Send("OnAtack"));
        // EXP counts down to the next level, and 10 is added on reaching level 2. Example: a 5 EXP
        // gain from 1 leaves 6.
        Assert.Equal((2, 1 - Enemy(5) + 10, money + Enemy(6)), (Save.sa.Level, Save.sa.exp, Save.sa.money));
        Assert.False(Child("Battle").activeSelf);
    }

    [Fact]
    public void BossRaisesChapter()
    {
        Fight(4);
        Save.sa.chapter = 1;
        Battle.HP = 1;
        Assert.Contains("过关了！", Send("OnAtack"));
        // Beating enemy 4 at chapter 1 moves to chapter 2 and returns to the City.
        Assert.Equal(("City", 2), (SceneManager.Current, Save.sa.chapter));
    }

    [Fact]
    public void DefeatGoesBackToCity()
    {
        Fight(1);
        Save.sa.status[0] = 1;
        Assert.Contains("Dungeon.dungeondrop: 你战败了・・・", Send("OnAtack"));
        Assert.Equal("City", SceneManager.Current);
    }

    [Fact]
    public void DemonLordsLeadToEnding()
    {
        Fight(24, 6);
        Battle.HP = 1;
        Send("OnAtack");
        // Killing enemy 24 brings enemy 25 at the full HP from its data row.
        Assert.Equal((25, int.Parse(Database.EDatas[25][1])), (Dungeon.EnemyNo, Battle.HP));
        Battle.HP = 1;
        Assert.Contains("Ending", Send("OnAtack"));
        // 700 frames are enough for the End object to scroll to y 0.
        for (int i = 0; i < 700; i++) Host.Frame();
        Assert.Equal(0f, GameObject.Find("End").transform.localPosition.y);
    }

    [Fact]
    public void MainCameraCentresNineBySixteenOnLandscape()
    {
        Screen.width = 1920;
        Screen.height = 1080;
        NewGame();
        Screen.width = 1080;
        Screen.height = 1920;
        var rect = GameObject.Find("Main Camera").GetComponent<Camera>().rect;
        // The aspect ratio captured at Start is 16:9 landscape. The width is 0.5625/1.7778=0.3164
        // and x is 0.3418. The screen is switched to portrait afterwards to show the rect still
        // uses the landscape values.
        float width = 9f / 16f / (1920f / 1080f);
        Assert.Equal((1 - width) / 2, rect.x, 4);
        Assert.Equal(width, rect.width, 4);
    }
}
