/*
 * Fills the after-round summary screen once, in Start. It finds the object tagged ScoreManager,
 * reads the round's score, word counts and best word from its ScoreManager component, writes each
 * into its Text label, and tints the main camera with the stored theme colour.
 */
using UnityEngine;

using UnityEngine.UI;
using System;

public class AfterRound : MonoBehaviour
{
    public GameObject ScoreText, FoundText, BonusText, MissedText, TotalFoundText, TotalMissedText, BestWordText;
    private ScoreManager _scoreManager;
    // Start is called before the first frame update
    void Start()
    {
        // Start throws if no object has the ScoreManager tag or that object lacks the component.
        // The labels are set only here, so later changes to the scores are not shown.
        GameObject gameManager = GameObject.FindGameObjectWithTag("ScoreManager");
        _scoreManager = gameManager.GetComponent<ScoreManager>();

        ScoreText.GetComponent<Text>().text = _scoreManager.Score.ToString();
        FoundText.GetComponent<Text>().text = String.Format("Words Found: {0}", _scoreManager.WordsFound.ToString());
        BonusText.GetComponent<Text>().text = String.Format("Bonus: {0}", _scoreManager.WordsBonus.ToString());
        MissedText.GetComponent<Text>().text = String.Format("Words Missed: {0}", _scoreManager.WordsMissed.ToString());
        TotalFoundText.GetComponent<Text>().text = String.Format("Total Found: {0}", _scoreManager.TotalFound.ToString());
        TotalMissedText.GetComponent<Text>().text = String.Format("Total Missed: {0}", _scoreManager.TotalMissed.ToString());
        BestWordText.GetComponent<Text>().text = String.Format("Best Word: {0}", _scoreManager.BestWord.ToString());

        // sets the background colour for play area
        Camera.main.backgroundColor = _scoreManager.Theme;
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
