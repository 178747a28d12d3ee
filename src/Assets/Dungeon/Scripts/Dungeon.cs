/*
 * Runs one dungeon run. Start picks the background and music from Adventure.DSelect and builds a
 * shuffled list of encounter codes, one per step, with fixed codes in the last two slots. The
 * button handlers show or hide the Status, Back, Heel and Wait panels and start coroutines by
 * their string names, so those strings must match the method names. Move advances the distance
 * counter root by 10 and reads the encounter for the new position, which leads to DropIn for
 * rewards, BattleIn for a fight, or nothing. Win and Lose end a fight by updating the shared
 * Save.sa data and then resume the dungeon, chain the final fight, load Ending or fade back to
 * City.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.SceneManagement;

public class Dungeon : MonoBehaviour
{
    public SpriteRenderer BackImag, EmenyImag;
    public Image DropImag;
    public AudioSource audioSource;
    /// <summary>
    /// Indices as used below: 0 menu click, 1 step, 2 gold, 3 heal, 4 victory, 5 level up, 6
    /// defeat, 7 dungeon clear.
    /// </summary>
    public AudioClip[] SE = new AudioClip[8];
    public AudioClip[] DBGM = new AudioClip[6];
    public AudioClip[] BBGM = new AudioClip[3];
    public Sprite[] DBack = new Sprite[7];
    public Sprite[] DDrop = new Sprite[2];
    public Sprite[] DEnemy = new Sprite[25];

    private int Select;
    /// <summary>
    /// Static, so other classes can read the current enemy number without an instance, and the
    /// value outlives scene loads.
    /// </summary>
    public static int EnemyNo = 0;
    /// <summary>
    /// One encounter code per step, in walking order; the dungeon length read in Start must not
    /// exceed these 25 slots.
    /// </summary>
    private int[] Encounter = new int[25];

    public GameObject Drop, Enemy;
    /// <summary>
    /// Distance walked in metres, raised by 10 per completed move.
    /// </summary>
    private int root;
    public Text dungeonroot, dungeondrop, status, heel;

    //Status用配列数
    //0-現在のHP、1-最大HP
    //2-現在のSP、3-最大SP
    //4-攻撃力、5-守備力、6-魔力、7-耐性

    void Start()
    {
        // DSelect counts dungeons from 1, while the sprite and clip arrays are 0-based.
        BackImag.sprite = DBack[Adventure.DSelect - 1];
        audioSource.clip = DBGM[Adventure.DSelect - 1];

        //現在ダンジョンの情報取得
        int Leng = int.Parse(Database.DDatas[Adventure.DSelect][0]);

        //マップ構成
        int i = 0;
        System.Random random = new System.Random();
        int j = 1;
        // j is the current encounter type (columns 1 to 3 of the dungeon row) and k is how many of
        // that type are still to be placed.
        int k = int.Parse(Database.DDatas[Adventure.DSelect][j]);
        for (i = 0; i < Leng; i++)
        {
            if (i < Leng - 2)
            {
                // Skips types whose count is used up. When all three are spent, j reaches 4 and
                // every remaining slot gets code 4. Example: counts 2, 1, 0 and length 6 give 1,
                // 1, 2, 4, then 5 and 6.
                while (k == 0 && (j < 4))
                {
                    j++;
                    if (j < 4)
                    {
                        k = int.Parse(Database.DDatas[Adventure.DSelect][j]);
                    }
                }
                Encounter[i] = j;
                k--;
            }
            else if (i == Leng - 2)
            {
                Encounter[i] = 5;   //宝箱
            }
            else
            {
                Encounter[i] = 6;   //ボス
            }
        }

        //いい感じにシャッフルしていく
        for (i = 0; i < Leng - 2; i++)
        {
            // Fisher–Yates shuffle over the first Leng-2 slots only. Next's upper bound is
            // exclusive, so the last two slots keep codes 5 and 6.
            int swapIndex = random.Next(i, Leng - 2);
            int temp = Encounter[swapIndex];
            Encounter[swapIndex] = Encounter[i];
            Encounter[i] = temp;
        }

        audioSource.Play();
    }

    IEnumerator SceneChange()
    {
        AsyncOperation async = SceneManager.LoadSceneAsync("City");
        while (async.isDone == false)
        {
            // Logs the load progress once per frame until the load finishes.
            Debug.Log(async.progress * 100 + "%");
            yield return null;
        }
        yield return async;
    }

    public void OnMove()
    {
        //ステータスと帰還ボタンを消す
        transform.Find("Status").gameObject.SetActive(false);
        transform.Find("Back").gameObject.SetActive(false);
        transform.Find("Heel").gameObject.SetActive(false);
        // Parks the drop image at its start height so DropIn can slide it up from there.
        Drop.transform.localPosition = new Vector3(0, -120, 0);

        audioSource.PlayOneShot(SE[1]);
        dungeondrop.text = string.Empty;
        // StartCoroutine with a string finds the coroutine by name, so renaming Move breaks this
        // call.
        StartCoroutine("Move");
    }

    public void OnHeel()
    {
        //ステータスと帰還ボタンを消す
        transform.Find("Status").gameObject.SetActive(false);
        transform.Find("Back").gameObject.SetActive(false);

        audioSource.PlayOneShot(SE[0]);
        // skill[1] is the number of heal uses left; YesHeel only becomes reachable while it is
        // positive.
        if(Status.skill[1] > 0)
        {
            dungeondrop.text = "要用技能回血吗？";
            transform.Find("Heel").gameObject.SetActive(true);
        }
        else
        {
            dungeondrop.text = "治疗术的使用次数已耗尽";
        }
    }

    public void YesHeel()
    {
        audioSource.PlayOneShot(SE[3]);
        Status.skill[1]--;
        // Status index 1 is copied into index 0, which restores current HP to its maximum.
        Save.sa.status[0] = Save.sa.status[1];
        transform.Find("Heel").gameObject.SetActive(false);
        dungeondrop.text = "HP回复了";
    }

    public void NoHeel()
    {
        audioSource.PlayOneShot(SE[0]);
        transform.Find("Heel").gameObject.SetActive(false);
        dungeondrop.text = string.Empty;
    }

    public void OnBack()
    {
        audioSource.PlayOneShot(SE[0]);

        dungeondrop.text = "要回城吗？";
        transform.Find("Heel").gameObject.SetActive(false);
        transform.Find("Status").gameObject.SetActive(false);
        transform.Find("Back").gameObject.SetActive(true);
    }

    public void YesBack()
    {
        audioSource.PlayOneShot(SE[0]);
        transform.Find("Back").gameObject.SetActive(false);
        transform.Find("Fade").gameObject.SetActive(true);
        StartCoroutine("SceneChange");
    }

    public void NoBack()
    {
        audioSource.PlayOneShot(SE[0]);
        transform.Find("Back").gameObject.SetActive(false);
        dungeondrop.text = string.Empty;
    }

    IEnumerator Move()
    {
        //移動表示
        transform.Find("Wait").gameObject.SetActive(true);
        audioSource.PlayOneShot(SE[1]);
        // Ten steps at 0.2 seconds each take 2 seconds and add 10 m to root.
        for (int i = 0; i < 10; i++)
        {
            //移動GUI表示
            root++;
            // After the move root is a multiple of 10, so the switch reads slot root/10-1; the
            // first move gives root 10 and slot 0.
            yield return new WaitForSeconds(0.2f);
        }

        //移動終了後、現在位置のEncounterを見て処理
        switch (Encounter[(root / 10) - 1])
        {
            //1-空箱　2-戦闘　3-回復　4-空き
            case 1:
                DropImag.sprite = DDrop[0];
                StartCoroutine("DropIn");
                break;
            case 2:
                // Range(1, 4) with ints yields 1 to 3. For dungeon 2 that gives enemies 5 to 7.
                EnemyNo = UnityEngine.Random.Range(1, 4) + ((Adventure.DSelect - 1) * 4);
                StartCoroutine("BattleIn");
                break;
            case 3:
                DropImag.sprite = DDrop[1];
                StartCoroutine("DropIn");
                break;
            case 4:
                // Code 4 has no event and just ends the move.
                transform.Find("Wait").gameObject.SetActive(false);
                break;
            case 5:
                transform.Find("Wait").gameObject.SetActive(false);
                // Code 5 only shows a message and ends the move without starting a coroutine.
                dungeondrop.text = "你有股不详的预感";
                break;
            case 6:
                //中ボス出現
                EnemyNo = Adventure.DSelect * 4;
                // DSelect*4 (for example 8 for dungeon 2) is the one number per dungeon that the
                // random roll above never produces.
                StartCoroutine("BattleIn");
                break;
        }
    }

    IEnumerator DropIn()
    {
        //図がせり上がる
        for (int i = 0; i < 10; i++)
        {
            // Over ten frames the image rises 30 units per frame, from -120 to 150.
            Drop.transform.localPosition = new Vector3(0, -120 + (i * 30), 0);
            yield return null;
        }

        switch (Encounter[(root / 10) - 1])
        {
            //空箱/戦闘/回復
            case 1:
                // Example: dungeon 2 gives a base of 25; the 0.8–1.2 factor and the int cast then
                // give 20 to 30 gold.
                int gold = 15 * Adventure.DSelect - 5;
                gold = (int)(gold * UnityEngine.Random.Range(0.8f, 1.2f));
                dungeondrop.text = gold + "G到手！";
                Save.sa.money += gold;
                Save.sa.money = Mathf.Clamp(Save.sa.money, 0, 9999);
                audioSource.PlayOneShot(SE[2]);
                break;
            case 3:
                dungeondrop.text = "HP完全回复了！";
                Save.sa.status[0] = Save.sa.status[1];
                audioSource.PlayOneShot(SE[3]);
                break;
        }

        transform.Find("Wait").gameObject.SetActive(false);
    }

    IEnumerator BattleIn()
    {
        // Enemy 25 gets its own track, multiples of 4 (bosses) get the boss track, and all others
        // get the normal battle track.
        if (EnemyNo == 25)
        {
            audioSource.clip = BBGM[2];
        }
        else
        {
            if (EnemyNo % 4 != 0)
            {
                audioSource.clip = BBGM[0];
            }
            else
            {
                audioSource.clip = BBGM[1];
            }
        }

        audioSource.Play();
        // Enemy numbers start at 1, so sprite index is EnemyNo-1.
        EmenyImag.sprite = DEnemy[EnemyNo - 1];
        for (int i = 0; i < 6; i++)
        {
            // Raises the enemy one unit per frame, from y -3 to 2.
            Enemy.transform.position = new Vector3(0, -3 + i, 0);
            yield return null;
        }

        //戦闘に移行
        dungeondrop.text = Database.EDatas[EnemyNo][0] + "出现了！";
        // Column 0 of an enemy row is its name and column 1 its HP; columns 5 and 6 are used in
        // Win as EXP and gold.
        Battle.HP = int.Parse(Database.EDatas[EnemyNo][1]);
        transform.Find("Battle").gameObject.SetActive(true);
        transform.Find("Wait").gameObject.SetActive(false);
    }

    IEnumerator Win()
    {
        dungeondrop.text = "打倒了怪物！";
        Enemy.transform.position = new Vector3(0, -4, 0);
        audioSource.PlayOneShot(SE[4]);
        yield return new WaitForSeconds(1.5f);

        // exp holds the points still needed for the next level, so the reward is subtracted.
        Save.sa.exp -= int.Parse(Database.EDatas[EnemyNo][5]);
        Save.sa.money += int.Parse(Database.EDatas[EnemyNo][6]);
        dungeondrop.text += "\n" + Database.EDatas[EnemyNo][5] + "EXP获得了" + "\n" + Database.EDatas[EnemyNo][6] + "G入手";
        Save.sa.money = Mathf.Clamp(Save.sa.money, 0, 9999);

        //レベルアップチェック
        if (Save.sa.exp <= 0 && Save.sa.Level < 30)
        {
            audioSource.PlayOneShot(SE[5]);
            // Plain assignment here replaces the reward lines written above.
            dungeondrop.text = "升级啦！";

            // Leftover negative exp carries into the next level, so one win can give several
            // levels.
            while (Save.sa.exp <= 0 && Save.sa.Level < 30)
            {
                Save.sa.Level++;

                Save.sa.status[0] += 5;
                Save.sa.status[1] += 5;

                // Example: reaching level 3 adds 10 + 5 × 1 = 15; reaching level 2 adds 10, since
                // 0 to the power 2.2 is 0.
                Save.sa.exp += 10 + 5 * (int)Mathf.Pow(Save.sa.Level - 2f, 2.2f);

                if (int.Parse(Database.SDatas[Save.sa.Level][6]) > 0)
                {
                    dungeondrop.text += "\n学会了新的技能！";
                }
            }

            // At the level cap the remaining requirement is reset to 0.
            if (Save.sa.Level == 30)
            {
                Save.sa.exp = 0;
            }

            yield return new WaitForSeconds(1.5f);
        }

        //各フィールド条件

        //夢島
        if (EnemyNo == 24)
        {
            // Enemy 24 is tested before the multiple-of-4 branch, or it would count as a dungeon
            // clear. Instead, the background changes and fight 25 starts at once.
            BackImag.sprite = DBack[6];
            dungeondrop.text = "你以为这种程度的实力就能干掉老子吗！";
            yield return new WaitForSeconds(2f);
            EnemyNo = 25;
            StartCoroutine("BattleIn");
        }
        else if (EnemyNo == 25)
        {
            SceneManager.LoadScene("Ending");
        }
        else if (EnemyNo % 4 != 0)
        {
            // A normal enemy was beaten: hide the panels and return to the dungeon music.
            transform.Find("Wait").gameObject.SetActive(false);
            transform.Find("Battle").gameObject.SetActive(false);
            audioSource.clip = DBGM[Adventure.DSelect - 1];
            audioSource.Play();
        }
        else
        {
            audioSource.PlayOneShot(SE[7]);
            dungeondrop.text = "过关了！";

            // The chapter only advances when the newest unlocked dungeon is cleared; replaying an
            // earlier one changes nothing.
            if (Save.sa.chapter == Adventure.DSelect)
            {
                Save.sa.chapter++;
            }

            yield return new WaitForSeconds(4);
            transform.Find("Fade").gameObject.SetActive(true);
            StartCoroutine("SceneChange");
        }
    }

    public IEnumerator Lose()
    {
        // Stops the battle music so the defeat sound plays alone before the 7-second wait and the
        // return to City.
        audioSource.Stop();
        audioSource.PlayOneShot(SE[6]);
        dungeondrop.text = "你战败了・・・";

        yield return new WaitForSeconds(7f);
        transform.Find("Fade").gameObject.SetActive(true);
        StartCoroutine("SceneChange");
    }

    public void OnStatus()
    {
        audioSource.PlayOneShot(SE[0]);
        transform.Find("Status").gameObject.SetActive(true);
        transform.Find("Back").gameObject.SetActive(false);
        transform.Find("Heel").gameObject.SetActive(false);
        // Asks the Status component on the Window object to fill the panel that was just shown.
        GameObject.Find("Window").GetComponent<Status>().Stat();
    }

    void Update()
    {
        // Redrawn every frame, so changes to root, heal count, HP, level and money appear without
        // explicit refresh calls.
        dungeonroot.text = root + "m";
        heel.text = "回復　" + Status.skill[1];

        status.text = "Lv" + Save.sa.Level + "　HP" + Save.sa.status[0] + "　" + Save.sa.money + "G";
    }
}
