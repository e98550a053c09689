/*
 * Drives the button that starts the next round. On load, a theme-coloured square shrinks away
 * after 0.2 seconds, while the button stays disabled with invisible text for 3 seconds before it
 * enables and fades its text in to white. A click calls LoadScene, which picks a new random theme
 * and grows a second square until the WordSearch scene loads.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class NextRound : MonoBehaviour
{
    public GameObject Transition, LoadingTransition, ButtonText;
    private bool _transition = true, _loadingScene = false, _animatingText = false;
    private float _timerTillTransition, _timerTillAnimation;
    private ScoreManager _scoreManager;
    // Start is called before the first frame update
    void Start()
    {
        GameObject gameManager = GameObject.FindGameObjectWithTag("ScoreManager");
        _scoreManager = gameManager.GetComponent<ScoreManager>();

        Transition.SetActive(true);
        Transition.GetComponent<Image>().color = _scoreManager.Theme;
        _timerTillTransition = Time.time + 0.2f;

        GetComponent<Button>().enabled = false;
        ButtonText.GetComponent<Text>().color = Color.clear;
        _timerTillAnimation = Time.time + 3f;
    }

    // Update is called once per frame
    void Update()
    {
        if (_transition && _timerTillTransition < Time.time)
        {
            // Each frame the size moves a fraction of the remaining gap toward zero, about 0.13 of
            // it at 60 fps. The step keeps slowing, so the below-1 check is what ends the shrink.
            float newSize = Mathf.Lerp(Transition.GetComponent<RectTransform>().sizeDelta.x, 0f, Time.deltaTime * 8f);
            Transition.GetComponent<RectTransform>().sizeDelta = new Vector2(newSize, newSize);

            if (newSize < 1)
            {
                Transition.SetActive(false);
                _transition = false;
            }
        } 
        else if (_loadingScene)
        {
            // Because of the else, the loading square grows only after the opening shrink is done.
            // It aims at 4000, so it passes 1999 long before the Lerp slows to a crawl.
            float newSize = Mathf.Lerp(LoadingTransition.GetComponent<RectTransform>().sizeDelta.x, 4000f, Time.deltaTime * 4f);
            LoadingTransition.GetComponent<RectTransform>().sizeDelta = new Vector2(newSize, newSize);

            if (newSize > 1999)
            {
                SceneManager.LoadScene("WordSearch");
            }
        }

        if (!_animatingText && _timerTillAnimation < Time.time) 
        { 
            _animatingText = true;
            GetComponent<Button>().enabled = true;
        }
        else if (_animatingText) 
        {
            var color = ButtonText.GetComponent<Text>().color;

            color.r = 1f;
            color.g = 1f;
            color.b = 1f;
            color.a = Mathf.Lerp(color.a, 1f, Time.deltaTime * 3f);
            ButtonText.GetComponent<Text>().color = color;
        }
    }

    public void LoadScene() 
    {
        // The flag keeps repeat clicks from changing the theme again or resetting the square.
        if (!_loadingScene) {
            _loadingScene = true;
            _scoreManager.RandomColorChange();

            LoadingTransition.SetActive(true);
            LoadingTransition.GetComponent<Image>().color = _scoreManager.Theme;
        }
    }
}
