/*
 * Keeps one pooled entry row per player ID, at most four. SetPlayers first returns to the pool the
 * rows whose IDs have left the game state. It then takes rows for new connected players and
 * updates the rest. The single-player and chat calls only reach IDs that already have a row.
 */
using System.Collections.Generic;
using UnityEngine;
using IxroNix;

public class GameplayPlayerPanelUI : UIGenericPanel
{
    // Public    
    // ----------------------
    [SerializeField]
    private GameplayPlayerEntryUI defaultEntry;
    [SerializeField]
    private Gradient[] colors;

    // Private
    // ----------------------
    private GameObjectCollection<GameplayPlayerEntryUI> entryCollection;
    /// <summary>
    /// Rows are keyed by player ID rather than list slot, so a row stays with its player when the
    /// list order changes.
    /// </summary>
    private Dictionary<int, GameplayPlayerEntryUI> players = new Dictionary<int, GameplayPlayerEntryUI>(4);

    protected override void InitPanel()
    {
        base.InitPanel();
        // The pool is created here or in SetPlayers, whichever runs first.
        if(entryCollection == null)
        {
            entryCollection = new GameObjectCollection<GameplayPlayerEntryUI>(defaultEntry.gameObject, 4, GameObjectCollectionObjectState.DEACTIVATE_AND_REUSE, true);
        }
    }

    public void SetPlayers(GameState gameState)
    {
        // Removal keys are collected first because the dictionary can't change while it is being
        // enumerated.
        List<int> playersToRemove = new List<int>(4);

        if (entryCollection == null)
        {
            entryCollection = new GameObjectCollection<GameplayPlayerEntryUI>(defaultEntry.gameObject, 4, GameObjectCollectionObjectState.DEACTIVATE_AND_REUSE, true);
        }

        foreach(KeyValuePair<int, GameplayPlayerEntryUI> kvp in players)
        {
            bool remove = true;
            for (int i = 0; i < gameState.playerList.Length; i++)
            {
                if(kvp.Key == gameState.playerList[i].ID)
                {
                    remove = false;
                    break;
                }
            }

            if(remove)
            {
                playersToRemove.Add(kvp.Key);
            }
        }

        for (int i = 0; i < playersToRemove.Count; i++)
        {
            entryCollection.AddObject(players[playersToRemove[i]]);
            players.Remove(playersToRemove[i]);
        }

        for (int i = 0; i < gameState.playerList.Length; i++ )
        {
            // Example: rows for IDs 7 and 9 with a list of 9 and 12 send 7's row back to the pool,
            // update 9, and give 12 a row colored with colors[1]. A disconnected player gets no
            // new row but keeps an existing one.
            if (!players.ContainsKey(gameState.playerList[i].ID) && gameState.playerList[i].inRound != SessionManager.PlayerState.DISCONNECTED)
            {
                players.Add(gameState.playerList[i].ID, entryCollection.GetObject());
                // Colors are chosen by list slot, so colors needs as many entries as the player
                // list.
                players[gameState.playerList[i].ID].SetPlayer(gameState, gameState.playerList[i], colors[i]);
            }
            else if(players.ContainsKey(gameState.playerList[i].ID))
            {
                players[gameState.playerList[i].ID].UpdatePlayer(gameState, gameState.playerList[i]);
            }
        }
    }
    public void UpdatePlayer(GameState gameState, GameState.Player player)
    {
        if (players.ContainsKey(player.ID))
        {
            players[player.ID].UpdatePlayer(gameState, player);
        }
    }
    public void UpdatePlayerChatMsg(PhotonPlayer player, string msg)
    {
        if(players.ContainsKey(player.ID))
        {
            players[player.ID].SetPlayerChatMsg(player, msg);
        }
    }
}
