/*
 * Holds a table's game mode and ante, and derives the buy-in (50 antes), the minimum bet (the
 * ante) and the maximum bet. In no-limit mode GetMaxBet allows the whole wallet balance. In
 * pot-limit mode it caps the bet at the pot, or at the ante when the pot is empty.
 */
using System;
using UnityEngine;

[Serializable]
public struct SessionSettings
{
    public enum GameMode
    {
        NOLIMIT,
        POTLIMIT
    }

    // Public    
    // ----------------------

    // Private
    // ----------------------

    [SerializeField]
    private GameMode gameMode;
    [SerializeField]
    private int ante;

    /// <summary>
    /// These fields are not serialized, so they carry values only from the constructor or
    /// GetMaxBet.
    /// </summary>
    private int minBet;
    private int maxBet;

    public SessionSettings(GameMode gameMode, int ante)
    {
        this.gameMode = gameMode;
        this.ante = ante;
        this.minBet = ante;
        this.maxBet = ante;
    }

    public int Ante
    {
        get { return ante; }
    }
    public int BuyIn
    {
        get { return ante * 50; }
    }
    public int MinBet
    {
        get { return minBet; }
    }
    

    public int GetMaxBet(GameState.Player player)
    {
        if (gameMode == SessionSettings.GameMode.NOLIMIT)
        {
            maxBet = WalletManager.Instance.GetCreditsBalance();
            return maxBet;
        }
        else
        {
            // Example: a balance of 500 and a pot of 300 give 300; a balance of 200 and a pot of
            // 300 give 200.
            maxBet = WalletManager.Instance.GetCreditsBalance() > SessionManager.Instance.GetGamestate().pot ? SessionManager.Instance.GetGamestate().pot : WalletManager.Instance.GetCreditsBalance();

            if ( SessionManager.Instance.GetGamestate().pot == 0 )
            {
                maxBet = ante;
            }
            return maxBet;
        }
    }
}
