/*
 * Shows the ranking screen using the leaderboard cached on the persistent ScoreManager. Start
 * reads the player's id, name and hash from PlayerPrefs. A fresh list is fetched only when the
 * current score beats the player's cached entry. Otherwise the cached list is drawn at once.
 * UpdateLeaderboard replaces the cached list and then draws it, and Update spins the loader or
 * scrolls toward the player's row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class Leaderboard : MonoBehaviour
{
    private const string URL = "https://leaderboard-api.example";

    private ScoreManager _scoreManager;
    private Guid _playerId;
    private string _playerName;
    private string _playerHash;
    private bool _loading = false;
    private bool _scrollDown = false;
    private float _targetScrollPosition = 0f;
    private float _timeToScroll;

    public GameObject Scroll;
    public GameObject LoadingSpinner;
    public GameObject LeaderboardRowPrefab;

    // Start is called before the first frame update
    void Start()
    {
        GameObject gameManager = GameObject.FindGameObjectWithTag("ScoreManager");
        _scoreManager = gameManager.GetComponent<ScoreManager>();

        // PlayerPrefs returns an empty string for a missing key, and the Guid constructor throws
        // on an empty or malformed string.
        _playerId = new Guid(PlayerPrefs.GetString("PlayerId"));
        _playerName = PlayerPrefs.GetString("PlayerName");
        _playerHash = PlayerPrefs.GetString("PlayerHash");

        // A player with no cached entry counts as -1, so any score of zero or more triggers a
        // fetch.
        if ((_scoreManager.Leaderboard.FirstOrDefault(o => o.Id == _playerHash)?.Score ?? -1) < _scoreManager.Score)
        {
            _loading = true;
            StartCoroutine("UpdateLeaderboard");
        }
        else
        {
            DisplayLeaderboard();
        }
    }

    /// <summary>
    /// Builds one prefab row per entry, with three Text children in the order rank, name and score.
    /// </summary>
    private void DisplayLeaderboard() 
    {
        string output = string.Empty;
        int prevRank = 0;
        int count = 0;

        foreach(var item in _scoreManager.Leaderboard)
        {
            // Ranks are ordinal strings such as "15th". Dropping the last two characters gives the
            // number, so any other format makes int.Parse throw. When the number jumps past the
            // previous one plus one, a dashed filler row marks the gap. For example, 3rd followed
            // by 15th gets a filler, and a first entry of 5th gets one at the top.
            if ((int.Parse(item.Rank.Substring(0, item.Rank.Length - 2))) > prevRank + 1)
            {
                output += "---- : ---- : ----\n";
                GameObject row = Instantiate(LeaderboardRowPrefab, transform, false);
                var rowElements = row.GetComponentsInChildren<Text>();

                rowElements[0].text = "----";
                rowElements[1].text = "---- ---- ----";
                rowElements[2].text = "----";
            }

            prevRank = (int.Parse(item.Rank.Substring(0, item.Rank.Length - 2)));
            output += item.Rank + " : " + item.Name + " : " + item.Score + "\n";
            GameObject itemRow = Instantiate(LeaderboardRowPrefab, transform, false);
            var itemRowElements = itemRow.GetComponentsInChildren<Text>();

            itemRowElements[0].text = item.Rank;
            itemRowElements[1].text = item.Name;
            itemRowElements[2].text = item.Score.ToString();

            if (item.Id == _playerHash)
            {
                itemRow.transform.GetChild(0).gameObject.SetActive(true);
                // count includes only real entries, not filler rows. With count 15 of 30 entries,
                // the target is max(1 - 0.5 - 0.2, 0) = 0.3, where 1 is the top of the ScrollRect
                // and 0 the bottom.
                if (count > 10)
                {
                    _targetScrollPosition = Mathf.Max(1 - (float)count / _scoreManager.Leaderboard.Count - 0.2f, 0f);
                    _scrollDown = true;
                    _timeToScroll = Time.time + 2f;
                    Debug.Log(_targetScrollPosition);
                }
            }

            count++;
        }

        Debug.Log(output);
        LoadingSpinner.SetActive(false);
    }

    /// <summary>
    /// Positions ending in 11, 12 or 13 take "th" before the last-digit rules apply, so 112 gives
    /// "112th" and 21 gives "21st".
    /// </summary>
    private string GetRankText(int rank)
    {
        string text = rank.ToString();

        if (text.Length >= 2 && text.Substring(text.Length - 2, 2) == "11") 
        {
            text += "th";
        }
        else if (text.Length >= 2 && text.Substring(text.Length - 2, 2) == "12")
        {
            text += "th";
        } 
        else if (text.Length >= 2 && text.Substring(text.Length - 2, 2) == "13")
        {
            text += "th";
        }
        else if (text.Last() == '1') 
        {
            text += "st";
        }
        else if (text.Last() == '2')
        {
            text += "nd";
        }
        else if (text.Last() == '3')
        {
            text += "rd";
        }
        else 
        {
            text += "th";
        }

        return text;
    }

    IEnumerator UpdateLeaderboard()
    {
        var requestUrl = $"{URL}/api/scores/leaderboard/{_playerId.ToString()}";
        Debug.Log(requestUrl);
        var www = UnityWebRequest.Get(requestUrl);
        yield return www.SendWebRequest();

        // On failure, the cached list is shown instead, so the screen still fills.
        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log(www.error);
            DisplayLeaderboard();
            _loading = false;
        }
        else
        {
            Debug.Log("Leaderboard Updated!");
            List<RankData> leaderboard = JsonUtility.FromJson<LeaderboardResponse>(www.downloadHandler.text).Values.ToList();

            // If the server list lacks the player, they are appended one place after the highest
            // parsed rank, or at 1st if the list is empty, with the local score.
            if (!leaderboard.Any(i => i.Id == _playerHash))
            {
                int rank = leaderboard.Any() ? leaderboard.Max(i => int.Parse(i.Rank.Substring(0, i.Rank.Length - 2))) + 1 : 1;
                leaderboard.Add(new RankData() 
                { 
                    Id = _playerHash, 
                    Name = _playerName + " (You)", 
                    Rank = GetRankText(rank), 
                    Score = _scoreManager.Score 
                });
            } 
            else
            {
                leaderboard.First(i => i.Id == _playerHash).Name += " (You)";
            }

            // Storing the result on the ScoreManager lets a later visit skip the fetch unless the
            // score improves again.
            _scoreManager.Leaderboard = leaderboard.ToList();

            DisplayLeaderboard();
            // DisplayLeaderboard hides the spinner before this flag stops its rotation.
            _loading = false;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (_loading)
        {
            var eulerAngles = LoadingSpinner.GetComponent<RectTransform>().localEulerAngles;
            // Spins the loader at 360 degrees per second.
            eulerAngles.z += Time.deltaTime * 360;
            LoadingSpinner.GetComponent<RectTransform>().localEulerAngles = eulerAngles;
        }
        else if (_scrollDown && Time.time > _timeToScroll)
        {
            // The stop check runs before this frame's Lerp, so one more step is still applied
            // after the position gets within 0.01.
            if (Mathf.Abs(Scroll.GetComponent<ScrollRect>().verticalNormalizedPosition - _targetScrollPosition) < 0.01f)
            {
                _scrollDown = false;
            }

            Scroll.GetComponent<ScrollRect>().verticalNormalizedPosition = Mathf.Lerp(Scroll.GetComponent<ScrollRect>().verticalNormalizedPosition, _targetScrollPosition, Time.deltaTime * 3f);
        }
    }
}
