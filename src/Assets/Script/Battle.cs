/*
 * Runs a turn-based fight between the player and the current enemy. Player input (OnAtack, OnSkill
 * then OnDo, or OnDefense) shows the Wait overlay and starts an action coroutine. Each action
 * either goes through Damage or ends directly in TurnChange, which checks for defeat or victory
 * and flips turn; on the enemy's turn it starts the enemy's next action by name from its data row.
 * The fields ATK, DEF, turn, Guard and the two state arrays carry values between these steps, so
 * an action must set ATK and DEF before Damage runs.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class Battle : MonoBehaviour
{
    /// <summary>
    /// Enemy hit points. Damage subtracts from it, and TurnChange declares victory once it is at or
    /// below 0.
    /// </summary>
    public static int HP = 0;
    public Text Battletxt;
    public GameObject Enemy;
    public GameObject obj;
    public AudioSource audioSource;
    public SpriteRenderer PStateImag;
    public SpriteRenderer EStateImag;
    public Text[] Skill=new Text[6];
    public AudioClip[] BSE = new AudioClip[6];
    public Sprite[] State=new Sprite[3];
    /// <summary>
    /// The chosen skill, 1 to 6, or 0 when none is chosen; OnDo indexes Status.skill with Select-1.
    /// </summary>
    int Select;
    int ATK;
    int DEF;
    int DMG;
    bool Guard;
    /// <summary>
    /// True while the player acts. Actions shared by both sides read it to decide who attacks whom.
    /// </summary>
    bool turn = true;
    int EnemySkill;
    /// <summary>
    /// Element 0 is the state kind (1 boost, 2 barrier, 3 charged, 0 none), and element 1 counts
    /// the turns left before TurnChange clears it.
    /// </summary>
    int[] PState=new int[2];
    int[] EState = new int[2];

    // Use this for initialization
    void Start()
    {
    }

    public void OnAtack()
    {
        transform.Find("Status").gameObject.SetActive(false);
        audioSource.PlayOneShot(BSE[0]);
        transform.Find("Skill").gameObject.SetActive(false);
        transform.Find("Wait").gameObject.SetActive(true);
        StartCoroutine("Atack");
    }

    public void OnSkill()
    {
        transform.Find("Status").gameObject.SetActive(false);
        audioSource.PlayOneShot(BSE[0]);
        transform.Find("Skill").gameObject.SetActive(true);
        ButtonChange();
    }
    public void ButtonChange()
    {
        Select = 0;
        obj.transform.localPosition = new Vector3(0.0f, 500.0f, 0.0f);
        transform.Find("Skill/決定").gameObject.SetActive(false);

        // Only skills with a positive entry in the skill row for the player's level are updated,
        // and their label shows the uses left from Status.skill; other buttons keep their current
        // state.
        for (int i=0;i<6;i++){
            if (int.Parse(Database.SDatas[Save.sa.Level][i]) > 0)
            {
                transform.Find("Skill/" + (i + 1)).gameObject.SetActive(int.Parse(Database.SDatas[Save.sa.Level][0]) > 0);
                Skill[i].text = Status.skill[i] + "回";
            }
        }
    }
    public void OnSkill1()
    {
        Select = 1;
        SkillSelect();
    }
    public void OnSkill2()
    {
        Select = 2;
        SkillSelect();
    }
    public void OnSkill3()
    {
        Select = 3;
        SkillSelect();
    }
    public void OnSkill4()
    {
        Select = 4;
        SkillSelect();
    }
    public void OnSkill5()
    {
        Select = 5;
        SkillSelect();
    }
    public void OnSkill6()
    {
        Select = 6;
        SkillSelect();
    }
    public void SkillSelect()
    {
        // Same grid layout as the destination menu: Select 6 gives x 140, y 140.
        obj.transform.localPosition = new Vector3(-140.0f + (Select - 1) % 3 * 140.0f, 290.0f - Select / 4 * 150.0f, 0.0f);

        audioSource.PlayOneShot(BSE[0]);
        transform.Find("Skill/決定").gameObject.SetActive(true);
        Battletxt.text = Database.TDatas[1][Select];
    }
    public void OnDo()
    {
        audioSource.PlayOneShot(BSE[0]);
    
        // With no uses left, only a notice is shown. No coroutine starts and Wait stays hidden, so
        // the turn stays with the player.
        if (Status.skill[Select-1]>0)
        {
            Status.skill[Select-1]--;
            transform.Find("Skill").gameObject.SetActive(false);
            audioSource.PlayOneShot(BSE[0]);
            transform.Find("Wait").gameObject.SetActive(true);
            // Each case maps to a coroutine name, and those names must match the methods below.
            switch (Select){
                case 1: StartCoroutine("Fire");break;
                case 2: StartCoroutine("Heel");break;
                case 3: StartCoroutine("Boost");break;
                case 4: StartCoroutine("Barrier");break;
                case 5: StartCoroutine("Death");break;
                case 6: StartCoroutine("Flare");break;
            }
        }
        else
        {
            Battletxt.text = "使用次数已耗光！";
        }

    }
    IEnumerator Atack()
    {
        if (turn)
        {
            Battletxt.text = "你发动了攻击！";
            // The player's attack is level plus the weapon table value for weapon[0], and enemy
            // defense is column 3 of its row. On the enemy turn, column 2 is its attack and the
            // player's defense uses weapon[1].
            ATK = Save.sa.Level + int.Parse(Database.BDatas[1][Save.sa.weapon[0]]);
            DEF = int.Parse(Database.EDatas[Dungeon.EnemyNo][3]);
        }
        else
        {
            Battletxt.text = Database.EDatas[Dungeon.EnemyNo][0] + "发动了攻击！";
            ATK = int.Parse(Database.EDatas[Dungeon.EnemyNo][2]);
            DEF = Save.sa.Level + int.Parse(Database.BDatas[1][Save.sa.weapon[1]]);
        }
        yield return new WaitForSeconds(0.5f);
        StartCoroutine("Damage");
    }
    IEnumerator Fire()
    {
        audioSource.PlayOneShot(BSE[2]);
        if (turn){
            Battletxt.text = "你施放了火焰魔法！";
            // The +4 is added before Damage multiplies attack by 4, so it is worth 16 raw damage.
            ATK = Save.sa.Level + int.Parse(Database.BDatas[1][Save.sa.weapon[0]]) + 4;
            DEF = int.Parse(Database.EDatas[Dungeon.EnemyNo][3]);
        }
        else{
            Battletxt.text = Database.EDatas[Dungeon.EnemyNo][0] + "施放了火焰魔法！";
            ATK = int.Parse(Database.EDatas[Dungeon.EnemyNo][2]) + 4;
            DEF = Save.sa.Level + int.Parse(Database.BDatas[1][Save.sa.weapon[1]]);
        }
        yield return new WaitForSeconds(1.0f);

        // & binds tighter than ||, so this tests whether the target holds state 2 (barrier): the
        // enemy's on the player's turn, the player's on the enemy's turn. A blocked spell skips
        // Damage.
        if (turn & EState[0] == 2 || !turn & PState[0] == 2) {
            Battletxt.text = Battletxt.text + "\n但被光之壁挡住了！";
            yield return new WaitForSeconds(1.0f);
            TurnChange();
        } else {
            StartCoroutine("Damage");
        }
    }

    IEnumerator Heel()
    {
        audioSource.PlayOneShot(BSE[2]);
        Battletxt.text = "你施放了治疗术！";
        yield return new WaitForSeconds(1.0f);
        audioSource.PlayOneShot(BSE[3]);
        Battletxt.text = Battletxt.text + "\n你的体力恢复了！";
        // Restores HP to the maximum held in status[1].
        Save.sa.status[0] = Save.sa.status[1];
        yield return new WaitForSeconds(0.6f);
        TurnChange();
    }
    IEnumerator Boost()
    {
        audioSource.PlayOneShot(BSE[2]);
        Battletxt.text = "你使出了界王拳！";
        yield return new WaitForSeconds(1.0f);
        Battletxt.text = Battletxt.text + "\n你的能力提升了！";
        PState[0] = 1;
        // The TurnChange ending this turn drops the counter to 4. The state clears at the end of
        // the enemy turn that follows the player turn bringing it to 0.
        PState[1] = 5;
        PStateImag.sprite = State[0];
        transform.Find("自分ステート").gameObject.SetActive(true);
        audioSource.PlayOneShot(BSE[4]);
        yield return new WaitForSeconds(0.8f);
        TurnChange();
    }
    IEnumerator Barrier()
    {
        audioSource.PlayOneShot(BSE[2]);
        if (turn){
            Battletxt.text = "你施放了光之壁！";
            yield return new WaitForSeconds(1.0f);
            Battletxt.text = Battletxt.text + "\n该屏障能抵御魔法攻击！";
            PState[0] = 2;
            PState[1] = 5;
            PStateImag.sprite = State[1];
            transform.Find("自分ステート").gameObject.SetActive(true);
            audioSource.PlayOneShot(BSE[5]);
            yield return new WaitForSeconds(0.8f);
        }
        else{
            Battletxt.text = Database.EDatas[Dungeon.EnemyNo][0] + "施放了光之壁！";
            yield return new WaitForSeconds(1.0f);
            Battletxt.text = Battletxt.text + "\n该屏障能抵御魔法攻击！";
            EState[0] = 2;
            EState[1] = 5;
            EStateImag.sprite = State[1];
            transform.Find("敵ステート").gameObject.SetActive(true);
            audioSource.PlayOneShot(BSE[5]);
            Enemy.GetComponent<SpriteRenderer>().color = new Color(255.0f, 255.0f, 0.0f, 1.0f);
            yield return new WaitForSeconds(0.8f);
            Enemy.GetComponent<SpriteRenderer>().color = new Color(255.0f, 255.0f, 255.0f, 1.0f);
        }
        TurnChange();
    }
    IEnumerator Death()
    {
        audioSource.PlayOneShot(BSE[2]);
        Battletxt.text = "你施放了即死魔法！";
        yield return new WaitForSeconds(1.0f);
        if (turn & EState[0] == 2 || !turn & PState[0] == 2)
        {
            Battletxt.text = Battletxt.text + "\n但被光之壁挡住了！";
            yield return new WaitForSeconds(1.0f);
            TurnChange();
        }
        else if (int.Parse(Database.EDatas[Dungeon.EnemyNo][4]) == 1){
            Battletxt.text = Battletxt.text + "\n" + Database.EDatas[Dungeon.EnemyNo][0] + "似乎不吃这招，被免疫了";
            yield return new WaitForSeconds(0.8f);
            TurnChange();
        }
        else{
            Battletxt.text = Battletxt.text + "\n" + Database.EDatas[Dungeon.EnemyNo][0] + "被你秒杀了！";
            audioSource.PlayOneShot(BSE[1]);
            // Setting enemy HP to 0 makes the following TurnChange declare victory.
            HP = 0;
            yield return new WaitForSeconds(0.8f);
            TurnChange();
        }
    }

    IEnumerator Flare()
    {
        audioSource.PlayOneShot(BSE[2]);
        if (turn){
            Battletxt.text = "你施放了核爆术！";
            ATK = Save.sa.Level + int.Parse(Database.BDatas[1][Save.sa.weapon[0]]) + 10;
            DEF = int.Parse(Database.EDatas[Dungeon.EnemyNo][3]);
        }
        else{
            Battletxt.text = Database.EDatas[Dungeon.EnemyNo][0] + "施放了核爆术！";
            ATK = int.Parse(Database.EDatas[Dungeon.EnemyNo][2]) + 10;
            DEF = Save.sa.Level + int.Parse(Database.BDatas[1][Save.sa.weapon[1]]);
        }
        yield return new WaitForSeconds(1.0f);
        if (turn & EState[0] == 2 || !turn & PState[0] == 2)
        {
            Battletxt.text = Battletxt.text + "\n但被光之壁挡住了！";
            yield return new WaitForSeconds(1.0f);
            TurnChange();
        }
        else
        {
            StartCoroutine("Damage");
        }
    }
    IEnumerator Charge()
    {
        audioSource.PlayOneShot(BSE[4]);
        Battletxt.text = Database.EDatas[Dungeon.EnemyNo][0] + "开始积蓄力量！";
        Enemy.GetComponent<SpriteRenderer>().color = new Color(255, 0.0f, 0.0f, 1.0f);
        yield return new WaitForSeconds(0.8f);
        Enemy.GetComponent<SpriteRenderer>().color = new Color(255.0f, 255.0f, 255.0f, 1.0f);
        Battletxt.text = Battletxt.text + "\n下次攻击的伤害将变为2倍！";
        EState[0] = 3;
        // The TurnChange ending this enemy turn drops the counter to 1. The doubling therefore
        // applies to the enemy's next action, and the state clears when that turn ends.
        EState[1] = 2;
        EStateImag.sprite = State[2];
        transform.Find("敵ステート").gameObject.SetActive(true);
        yield return new WaitForSeconds(1.2f);
        TurnChange();
    }
    /// <summary>
    /// Worked example: ATK 10 and DEF 6 become 40 - 12 = 28. The random factor 0.9 to 1.1 with
    /// truncation gives 25 to 30, and the clamp to 1..999 means every hit does at least 1.
    /// </summary>
    IEnumerator Damage()
    {
        audioSource.PlayOneShot(BSE[1]);
        // Boost adds 4 before the multipliers: to the player's attack on the player's turn, and to
        // the player's defense on the enemy's turn.
        if (PState[0] == 1 && turn){
            ATK = ATK + 4;
        }
        ATK = ATK*4;
        if (PState[0] == 1 && !turn){
            DEF = DEF + 4;
        }
        DEF = DEF*2;
        DMG = ATK - DEF;
        DMG = (int)(DMG * Random.Range(0.9f,1.1f));
        DMG = Mathf.Clamp(DMG, 1, 999);

        // Guard and charge apply after the clamp, so a guarded hit of 3 becomes 0, and a doubled
        // hit can exceed 999.
        if (!turn && Guard){
            DMG = DMG / 4;
        }

        if (!turn && EState[0] == 3){
            DMG = DMG * 2;
        }
        if (turn){
            HP -= DMG;
            Battletxt.text = Battletxt.text + "\n" + Database.EDatas[Dungeon.EnemyNo][0] + "受到了\n" + DMG + "点伤害！";
            for (int i = 0; i < 6; i++)
            {
                // Alpha alternates between 0 and 1, so the enemy sprite blinks three times over
                // 0.6 s.
                Enemy.GetComponent<SpriteRenderer>().color = new Color(255.0f, 255.0f, 255.0f, i % 2);
                yield return new WaitForSeconds(0.1f);
            }
        }
        else{
            Save.sa.status[0] -= DMG;
            Battletxt.text = Battletxt.text + "\n你受到了\n" + DMG + "点伤害！";
            // Player HP is kept within 0..999 after the hit.
            Save.sa.status[0] = Mathf.Clamp(Save.sa.status[0], 0, 999);
            for (int i = 0; i < 6; i++)
            {
                yield return new WaitForSeconds(0.1f);
            }
        }

        yield return new WaitForSeconds(0.3f);
        TurnChange();
    }
    public void TurnChange()
    {
        Battletxt.text = string.Empty;
        // Player defeat is checked before enemy defeat, so the battle is lost if both are down.
        if (Save.sa.status[0]<=0)
        {
            GameObject.Find("Dungeon").GetComponent<Dungeon>().StartCoroutine("Lose");
        }
        else if (HP <= 0)
        {
            audioSource.Stop();
            // Resets the enemy's action rotation and both state kinds so the next battle starts
            // without them.
            EnemySkill = 0;
            PState[0] = 0;
            EState[0] = 0;
            transform.Find("自分ステート").gameObject.SetActive(false);
            transform.Find("敵ステート").gameObject.SetActive(false);
            GameObject.Find("Dungeon").GetComponent<Dungeon>().StartCoroutine("Win");
        }
        else if (turn)
        {
            turn = false;
            PState[1]--;
            // Enemy actions come from column 7 onward of its row and are used in order; an empty
            // column restarts the rotation at column 7. Each name must match a coroutine here,
            // such as Atack, Fire, Barrier or Charge.
            if (Database.EDatas[Dungeon.EnemyNo][7 + EnemySkill] == string.Empty)
            {
                EnemySkill = 0;
            }
            StartCoroutine(Database.EDatas[Dungeon.EnemyNo][7 + EnemySkill]);
            EnemySkill++;
        }
        else if (!turn){
            turn = true;
            EState[1]--;
            if (EState[1] <= 0)
            {
                EState[0] = 0;
                transform.Find("敵ステート").gameObject.SetActive(false);
            }
            if (PState[1] <= 0)
            {
                PState[0] = 0;
                transform.Find("自分ステート").gameObject.SetActive(false);
            }
            Guard = false;
            transform.Find("Wait").gameObject.SetActive(false);
        }
    }
    public void OnDefense()
    {
        transform.Find("Status").gameObject.SetActive(false);
        audioSource.PlayOneShot(BSE[0]);
        transform.Find("Skill").gameObject.SetActive(false);
        transform.Find("Wait").gameObject.SetActive(true);
        StartCoroutine("Defense");
    }
    IEnumerator Defense()
    {
        audioSource.PlayOneShot(BSE[0]);
        Battletxt.text = "勇者进行了防御！";
        // Guard quarters the damage of the enemy's next hit in Damage and is cleared when the
        // enemy turn ends.
        Guard = true;
        yield return new WaitForSeconds(1.0f);
        TurnChange();
    }
    // Update is called once per frame
    void Update()
    {
    }
}
