/*
 * Runs a two-item weapon shop priced from row 0 of Database.BDatas, indexed by the next weapon
 * level. ButtonChange refreshes the labels and hides the confirm button, OnShop1 and OnShop2 pick
 * an item and show it, and OnBuy spends Save.sa.money.
 */
using UnityEngine;
using UnityEngine.UI;

public class Shop : MonoBehaviour
{
    public Text txt;
    public Text[] pricetxt = new Text[3];
    public Button[] button = new Button[3];
    public AudioClip SE,BUY;
    public AudioSource audioSource;
    int Select;
    int[] price = new int[2];
    public GameObject obj;
    void Start()
    {
    }
    public void ButtonChange()
    {
        Select = 0;
        obj.transform.localPosition = new Vector3(0,500,0);
        for(int i = 0; i < 2; i++)
        {
            // Level 2 shows price BDatas[0][3]; level 6 or more disables the button.
            if(Save.sa.weapon[i] < 6)
            {
                pricetxt[i].text = Database.BDatas[0][Save.sa.weapon[i]+1];
            }
            else
            {
                button[i].interactable = false;
                pricetxt[i].text = "售罄";
            }
        }
        transform.Find("Shop/決定").gameObject.SetActive(false);
    }
    public void ShopSelect()
    {
        // Select 1 puts the marker at x=-100 and Select 2 at x=100.
        obj.transform.localPosition = new Vector3(-100+(Select-1) * 200,220,0);
        audioSource.PlayOneShot(SE);
        transform.Find("Shop/決定").gameObject.SetActive(true);
    }
    public void OnShop1()
    {
        Select = 1;
        ShopSelect();
    }
    public void OnShop2()
    {
        Select = 2;
        ShopSelect();
    }
    public void OnBuy()
    {
        // Select is 1-based, so Select-1 is the weapon slot.
        if(Save.sa.money >= int.Parse(Database.BDatas[0][Save.sa.weapon[Select-1]+1]))
        {
            Save.sa.money -= int.Parse(Database.BDatas[0][Save.sa.weapon[Select-1]+1]);
            Save.sa.weapon[Select-1]++;
            audioSource.PlayOneShot(BUY);
            ButtonChange();
        }
    }
    void Update()
    {
        
    }
}
