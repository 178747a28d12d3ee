/*
 * Loads save data, then the database, from the Title object on Awake. After the splash screen
 * finishes, a click plays a sound, shows Fade and loads the City scene asynchronously.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Title : MonoBehaviour
{
    public AudioClip SE;
    private AudioSource audioSource;
    void Awake()
    {
        audioSource = gameObject.GetComponent<AudioSource>();
        GameObject.Find("Title").GetComponent<Save>().LoadLocalStageData();
        GameObject.Find("Title").GetComponent<Database>().Load();
    }

    IEnumerator SceneChange()
    {
        var async = SceneManager.LoadSceneAsync("City");
        // Logs progress and waits one frame per pass until loading is done.
        while (!async.isDone)
        {
            Debug.Log(async.progress * 100f + "%");

            yield return null;
        }

        yield return async;
    }
    void Update()
    {
        if(Input.GetMouseButtonDown(0) && UnityEngine.Rendering.SplashScreen.isFinished)
        {
            audioSource.PlayOneShot(SE);
            transform.Find("Fade").gameObject.SetActive(true);
            StartCoroutine("SceneChange");
        }        
    }
}
