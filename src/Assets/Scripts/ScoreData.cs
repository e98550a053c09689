/*
 * A score with its id and name, serialisable for JsonUtility.
 */
using System;

[Serializable]
public class ScoreData
{
    public string Id;
    public string Name;
    public int Score;
}
