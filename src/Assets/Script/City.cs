/*
 * Runs the town hub. On start it restores HP to the maximum and refills skill uses for the current
 * level. Its buttons switch between the shop, save, adventure and status panels and hand off to
 * Shop, Adventure and Status, while Update redraws the level, HP and gold line every frame. Saving
 * goes from YesSave to the PlaySave coroutine, which calls Save.SaveToLocal behind the Wait
 * overlay.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class City : MonoBehaviour
{
    public AudioClip SE;
    AudioSource audioSource;
    public Text status;
    public Text save;

    // Use this for initialization
    void Start()
    {
        audioSource = gameObject.GetComponent<AudioSource>();
        Save.sa.status[0] = Save.sa.status[1];
        // Resets skill uses to the per-level maximums from the skill table; these are the counts
        // that Battle.OnDo spends.
        for (int i = 0; i < 6; i++){
            Status.skill[i] = int.Parse(Database.SDatas[Save.sa.Level][i]);
        }
    }

    public void OnShop()
    {
        audioSource.PlayOneShot(SE); 
        transform.Find("Shop").gameObject.SetActive(true);
        transform.Find("Save").gameObject.SetActive(false);
        transform.Find("Adventure").gameObject.SetActive(false);
        transform.Find("Status").gameObject.SetActive(false);
        GameObject.Find("City").GetComponent<Shop>().ButtonChange();
        save.text = string.Empty;
    }
    public void OnSave()
    {
        audioSource.PlayOneShot(SE); 
        transform.Find("Shop").gameObject.SetActive(false);
        transform.Find("Save").gameObject.SetActive(true);
        transform.Find("Adventure").gameObject.SetActive(false);
        transform.Find("Status").gameObject.SetActive(false);
        transform.Find("Save/Select").gameObject.SetActive(true);
        save.text = "要存档吗？";
    }
    public void OnAdventure()
    {
        audioSource.PlayOneShot(SE); 
        transform.Find("Shop").gameObject.SetActive(false);
        transform.Find("Save").gameObject.SetActive(false);
        transform.Find("Adventure").gameObject.SetActive(true);
        transform.Find("Status").gameObject.SetActive(false);
        GameObject.Find("City").GetComponent<Adventure>().ButtonChange();
        save.text = string.Empty;
    }
    /// <summary>
    /// Opens the status panel on top without hiding the other panels.
    /// </summary>
    public void OnStatus()
    {
        audioSource.PlayOneShot(SE); 
        transform.Find("Status").gameObject.SetActive(true);
        GameObject.Find("Window").GetComponent<Status>().Stat();
        save.text = string.Empty;
    }
    public void YesSave()
    {
        audioSource.PlayOneShot(SE); 
        transform.Find("Save/Select").gameObject.SetActive(false);

        // Wait blocks further input until PlaySave finishes.
        transform.Find("Wait").gameObject.SetActive(true);
        StartCoroutine("PlaySave");
    }
    public void NoSave()
    {
        audioSource.PlayOneShot(SE); 
        transform.Find("Save").gameObject.SetActive(false);
        save.text = string.Empty;
    }

    IEnumerator PlaySave()
    {
        save.text = "正在存档・・・";
        GameObject.Find("City").GetComponent<Save>().SaveToLocal();
        // The save call has already returned, so the one-second pause only keeps the saving
        // message on screen.
        yield return new WaitForSeconds(1.0f);
        save.text = "存档完毕";
        transform.Find("Wait").gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        status.text =  "Lv" + Save.sa.Level + "　HP" + Save.sa.status[0] + "　" + Save.sa.money + "G";
    }
}
