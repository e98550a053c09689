/*
 * Leaderboard reply read through JsonUtility: an array of RankData entries.
 */
using System;

[Serializable]
public class LeaderboardResponse
{
    public RankData[] Values;
}
