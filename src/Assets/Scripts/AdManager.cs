/*
 * Shows a banner ad in timed cycles after the first round. Start enables cycling only when the
 * screen height exceeds 500, a ScoreManager-tagged object exists and its Round is above 1. From
 * then on, Update swaps between shown and hidden every 27 seconds. Each showing starts WaitForAds,
 * and destroying the object hides the banner.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.Advertisements;

public class AdManager : MonoBehaviour
{
    private float _timeToHide;
    private float _timeToShow;
    private bool _showing;
    private bool _disable = true;
    // Start is called before the first frame update
    void Start()
    {
        Advertisement.Initialize("YOUR_GAME_ID", false);

        GameObject gameManager = GameObject.FindGameObjectWithTag("ScoreManager");
        // A missing ScoreManager leaves _disable true, so Update never touches the banner.
        if (Screen.currentResolution.height > 500 && gameManager != null && gameManager.GetComponent<ScoreManager>().Round > 1)
        {
            _disable = false;
            _showing = true;
            // The 27-second hide timer starts now, not when the banner appears, so a slow
            // placement shortens its visible time.
            _timeToHide = Time.time + 27f;

            StartCoroutine("WaitForAds");
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (!_disable && _showing && _timeToHide < Time.time)
        {
            _showing = false;
            _timeToShow = Time.time + 27f;
            Advertisement.Banner.Hide(true);
        }
        else if (!_disable && !_showing && _timeToShow < Time.time)
        {
            _showing = true;
            _timeToHide = Time.time + 27f;
            StartCoroutine("WaitForAds");
        }

    }

    private void OnDestroy()
    {
        Advertisement.Banner.Hide(true);
    }

    public IEnumerator WaitForAds( ) {
        // Polls every 0.25 seconds until the placement reports ready, then shows the banner once.
        while (!Advertisement.IsReady("RankingSwap")) {
            yield return new WaitForSeconds(0.25f);
        }

        Advertisement.Banner.Show("RankingSwap");
    }
    /// <summary>
    /// Reflects into the editor's internal GameView type, so it needs the UnityEditor assembly to
    /// be loadable.
    /// </summary>
    public static Vector2 GetMainGameViewSize()
    {
        System.Type T = System.Type.GetType("UnityEditor.GameView,UnityEditor");
        System.Reflection.MethodInfo GetSizeOfMainGameView = T.GetMethod("GetSizeOfMainGameView", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
        System.Object Res = GetSizeOfMainGameView.Invoke(null, null);
        return (Vector2)Res;
    }
}
