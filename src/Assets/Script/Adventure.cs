/*
 * Drives the adventure destination menu: ButtonChange resets the cursor and shows one button per
 * unlocked chapter, the OnMove handlers record the chosen destination and move the cursor over it,
 * and OnOK plays a sound, shows the fade overlay and loads the Dungeon scene in the background.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.SceneManagement;

public class Adventure : MonoBehaviour
{
    /// <summary>
    /// Static, so the chosen destination survives this component and the scene change; 0 means
    /// nothing has been picked yet.
    /// </summary>
    public static int DSelect = 1;
    public AudioClip SE;
    public AudioSource audioSource;
    public GameObject obj;
    public Text Map;

    // Use this for initialization
    void Start()
    {
    }

    public void ButtonChange()
    {
        DSelect = 0;
        // A y of 500 parks the cursor off the visible grid until a destination is picked.
        obj.transform.localPosition = new Vector3(0.0f, 500.0f, 0.0f);
        transform.Find("Adventure/決定").gameObject.SetActive(false);
        // Button n shows only when chapter is above n-1, so chapter 3 reveals buttons 1 to 3.
        transform.Find("Adventure/1").gameObject.SetActive(Save.sa.chapter > 0);
        transform.Find("Adventure/2").gameObject.SetActive(Save.sa.chapter > 1);
        transform.Find("Adventure/3").gameObject.SetActive(Save.sa.chapter > 2);
        transform.Find("Adventure/4").gameObject.SetActive(Save.sa.chapter > 3);
        transform.Find("Adventure/5").gameObject.SetActive(Save.sa.chapter > 4);
        transform.Find("Adventure/6").gameObject.SetActive(Save.sa.chapter > 5);
    }

    IEnumerator SceneChange()
    {

        AsyncOperation async = SceneManager.LoadSceneAsync("Dungeon");
        Movieint.amiu.playMovieInterstitial();
        Movieint.amiu.initializeMovieInterstitial();

        while (!async.isDone)
        {
            Debug.Log(async.progress * 100 + "%");
            yield return null;
        }
        yield return async;
    }
    public void MoveSelect()
    {
        // The grid has three columns 140 apart starting at x -140, and integer division by 4 picks
        // the row. DSelect 5 gives x 0, y 140; DSelect 3 gives x 140, y 290.
        obj.transform.localPosition = new Vector3(-140.0f + (DSelect - 1) % 3 * 140.0f, 290.0f - DSelect / 4 * 150.0f, 0.0f);

        audioSource.PlayOneShot(SE);

        // Row 0 of the text table holds one description per destination, indexed by DSelect.
        Map.text = Database.TDatas[0][DSelect];
        transform.Find("Adventure/決定").gameObject.SetActive(true);
    }
    public void OnMove1()
    {
        DSelect = 1;
        MoveSelect();
    }
    public void OnMove2()
    {
        DSelect = 2;
        MoveSelect();
    }
    public void OnMove3()
    {
        DSelect = 3;
        MoveSelect();
    }
    public void OnMove4()
    {
        DSelect = 4;
        MoveSelect();
    }
    public void OnMove5()
    {
        DSelect = 5;
        MoveSelect();
    }
    public void OnMove6()
    {
        DSelect = 6;
        MoveSelect();
    }
    public void OnOK()
    {
        audioSource.PlayOneShot(SE);

        transform.Find("Fade").gameObject.SetActive(true);
        StartCoroutine("SceneChange");
    }

    // Update is called once per frame
    void Update()
    {
    }
}
