/*
 * Fills the status screen with both weapon levels, use counts from the static skill array and the
 * EXP still needed.
 */
using UnityEngine;
using UnityEngine.UI;

public class Status : MonoBehaviour
{
    public Text Item1,Item2,EXP;
    public static int[] skill = new int[6];
    public Text[] Skill = new Text[6];
    public void Stat()
    {
        Item1.text = "Lv" + Save.sa.weapon[0];
        Item2.text = "Lv" + Save.sa.weapon[1];
        for(int i = 0; i < 6; i++)
        {
            // A skill shows only when its entry in the SDatas row for the current Level is above
            // 0.
            if(int.Parse(Database.SDatas[Save.sa.Level][i]) > 0)
            {
                transform.Find(i.ToString()).gameObject.SetActive(true);
                Skill[i].text = skill[i] +"回";
            }
        }
        EXP.text = "升级还需EXP　" + Save.sa.exp;
    }
}
