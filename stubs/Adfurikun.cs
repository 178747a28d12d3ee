// Stand-in for the Adfurikun movie-interstitial ad SDK: it shows no ad and lets the scripts run on.
using UnityEngine;

public class AdfurikunMovieInterstitialUtility : MonoBehaviour
{
    public enum ADF_MovieStatus { AD_LOAD_FINISH, AD_LOAD_ERROR, AD_MOVIE_FINISH, AD_DISMISS, AD_REWARD }

    public void setMovieInterstitialSrcObject(GameObject obj) { }

    public void initializeMovieInterstitial() { }

    public void playMovieInterstitial() { Debug.Log("(ad stand-in: no movie interstitial shown)"); }
}
