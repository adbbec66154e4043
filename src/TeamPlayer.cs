/*
 * Immutable pair of a player's id and display name, set once at construction.
 */
using UnityEngine;

public class TeamPlayer
{
    public string id { get; private set; }
    public string name { get; private set; }


    public TeamPlayer(string playerId, string playerName)
    {
        id = playerId;
        name = playerName;
    }
}
