/*
 * Keeps per-run state that lasts across scene loads, because Start marks the object
 * DontDestroyOnLoad. NextRound advances the round and derives the seed from the UTC clock minus
 * OffsetTicks. It picks a random theme only while Theme is still white.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScoreManager : MonoBehaviour
{
    public int Score;
    public int WordsFound;
    public int WordsMissed;
    public int WordsBonus;
    public int TotalFound;
    public int TotalMissed;
    public int Seed;
    public string Rank = string.Empty;
    public string BestWord = string.Empty;
    public int Round;
    public long OffsetTicks;
    public List<RankData> Leaderboard = new List<RankData>();
    public Color Theme = Color.white;
    private float _previousHue;

    public void NextRound()
    {
        Round++;
        // Integer division means every call within the same 2340000057-tick span gets the same
        // seed.
        Seed = GetSeedForTicks(System.DateTimeOffset.UtcNow.Ticks - OffsetTicks);

        if (Color.white == Theme) { RandomColorChange(); }
    }

    public void RandomColorChange()
    {
        // Stepping back 0.15 to 0.95 from a hue in [0,1) gives at least -0.95, so a single +1 wrap
        // brings it back into range. For example, 0.2 minus 0.5 gives -0.3, which wraps to 0.7.
        float hue = _previousHue - Random.Range(0.15f, 0.95f);
        float saturation = 0.3f + Random.Range(0.0f, 0.05f);
        float value = 1f - Random.Range(0.0f, 0.05f);

        if (hue < 0f)
        {
            hue += 1f;
        }

        // Hues outside 0.6 to 0.9 get more saturation (0.4–0.45) and a lower value (0.85–0.9) than
        // those inside.
        if (hue < 0.6f || hue > 0.9f)
        {
            saturation = 0.4f + Random.Range(0.0f, 0.05f);
            value = 0.9f - Random.Range(0.0f, 0.05f);
        }

        Theme = Color.HSVToRGB(hue, saturation, value);
        _previousHue = hue;
    }

    private int GetSeedForTicks(long ticks)
    {
        return (int)(ticks / 2340000057L);
    }

    // Start is called before the first frame update
    void Start()
    {
        GameObject.DontDestroyOnLoad(this.gameObject);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
