/*
 * Sets up a movie interstitial ad through the AdfurikunMovieInterstitialUtility object found in
 * the scene, and runs a small state machine that can end the application. Start registers this
 * game object with the utility and initializes the interstitial. Update steps sceneState from
 * QUIT_WAIT to QUIT to END, one step per frame, and calls Application.Quit on the QUIT step.
 */
using System.Collections;
using UnityEngine;


public class Movieint : MonoBehaviour {
#region State
    enum SCENE_STATE
    {
        MAIN,
        QUIT_WAIT,
        QUIT,
        END
    }
    private SCENE_STATE sceneState;
#endregion

    /// <summary>
    /// Static, so every instance shares the utility reference found by the first lookup.
    /// </summary>
    public static AdfurikunMovieInterstitialUtility amiu;
    private bool initialized;

    // Use this for initialization
    void Start()
    {
        // Only the find-and-register step is guarded; initializeMovieInterstitial below runs on
        // every Start.
        if (!initialized)
        {
            initialized = true;

            var obj = GameObject.Find("AdfurikunMovieInterstitialUtility");
            amiu = obj.GetComponent<AdfurikunMovieInterstitialUtility>();

            // 動画インタースティシャルの表示をしているクラス名を渡す。それだけで良い。
            amiu.setMovieInterstitialSrcObject(gameObject);
        }
#region Interstitial
        amiu.initializeMovieInterstitial();
#endregion
    }

    // Update is called once per frame
    void Update () {
        switch (sceneState) {
        case SCENE_STATE.MAIN:
            break;

        case SCENE_STATE.QUIT_WAIT:
#region Interstitial
                sceneState = SCENE_STATE.QUIT;
#endregion
            break;

        case SCENE_STATE.QUIT:
            // END is set before quitting, so any later frames fall into the empty END case.
            sceneState = SCENE_STATE.END;
            Application.Quit();
            break;

        case SCENE_STATE.END:
            break;
        }
	}

#region Interstitial
    private void MovieInterstitialCallback (ArrayList vars) 
    {
        // vars is read by position as status code, app id and item code; a mismatched element type
        // makes the cast throw.
        int  statusCode = (int)vars[0];
        string appuid       = (string)vars[1];
        string itemcode     = (string)vars[2];

        switch ((AdfurikunMovieInterstitialUtility.ADF_MovieStatus)statusCode)
        {
        case AdfurikunMovieInterstitialUtility.ADF_MovieStatus.AD_LOAD_FINISH:
            break;

        case AdfurikunMovieInterstitialUtility.ADF_MovieStatus.AD_LOAD_ERROR:
            break;

        case AdfurikunMovieInterstitialUtility.ADF_MovieStatus.AD_MOVIE_FINISH:
            break;

        case AdfurikunMovieInterstitialUtility.ADF_MovieStatus.AD_DISMISS:
            break;

        case AdfurikunMovieInterstitialUtility.ADF_MovieStatus.AD_REWARD:
            break;
        }
    }
#endregion
}
