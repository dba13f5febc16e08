/*
 * Plain data record of a game: its name, its ID and a probability value, all set by the
 * constructor.
 */
using UnityEngine;

public class GamesInfo
{
    public string GameName { get; set; }
    public string GameID { get; set; }
    public float Probability { get; set; }

    public GamesInfo(string gameName, string gameID, float probability)
    {
        GameName = gameName;
        GameID = gameID;
        Probability = probability;
    }
}
