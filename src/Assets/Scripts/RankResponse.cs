/*
 * Rank reply: the rank as text and a Close array of entries.
 */
using System;

[Serializable]
public class RankResponse
{
    public string Rank;
    public RankData[] Close;
}
