/*
 * One leaderboard entry, with the rank held as text, not a number.
 */
using System;

[Serializable]
public class RankData
{
    public string Id;
    public string Name;
    public string Rank;
    public int Score;
}
