/*
 * Keeps a local copy of the player's balance that changes at once. AdjustBalance updates it and
 * notifies listeners before PlayFab answers, then sends the matching add or subtract request. The
 * counters _Changes and _Pending let RefreshWallet discard a server reading that could predate
 * those local changes and fetch again. PlayFabManager calls RefreshWallet after login, and Init
 * does so only when login has already happened.
 */
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using System;

/// <summary>
/// Holds the player's golf credits: PlayFab's "GC" currency, read by RefreshWallet and changed at once
/// by AdjustBalance (PlayerManager.AdjustBank), which then tells PlayFab. Registered callbacks run after
/// every change.
/// </summary>
public class WalletManager : SingletonBehaviour<WalletManager>
{
    public const string CurrencyCode = "GC";

    /// <summary>
    /// This balance can run ahead of the server's while changes are pending.
    /// </summary>
    public int _Balance;

    private Action _OnChangedWallet;
    // Local changes made so far, and those PlayFab has not answered yet: a balance read before them is stale.
    private int _Changes;
    private int _Pending;

    protected override void Init()
    {
        if (PlayFabClientAPI.IsClientLoggedIn())
        {
            RefreshWallet();
        }
    }

    public int GetCreditsBalance()
    {
        return _Balance;
    }

    public void RegisterOnChangedWallet(Action onChanged)
    {
        // Handlers accumulate and are never removed, so a handler registered twice runs twice on
        // every change.
        _OnChangedWallet += onChanged;
    }

    public void RefreshWallet()
    {
        // Example: a refresh is sent while _Changes is 3, and AdjustBalance(-5) raises it to 4
        // before the answer arrives. The answer may not include that change, so it is thrown away
        // and a new request is sent; this repeats until no change is pending or made during a
        // request.
        int changesAtRequest = _Changes;
        PlayFabClientAPI.GetUserInventory(new GetUserInventoryRequest(),
            (result) =>
            {
                if (_Pending > 0 || changesAtRequest != _Changes)
                {
                    RefreshWallet();
                    return;
                }
                int balance;
                // If PlayFab returns no GC entry, TryGetValue leaves 0, so the balance becomes 0.
                result.VirtualCurrency.TryGetValue(CurrencyCode, out balance);
                _Balance = balance;
                Debug.Log("Wallet: " + _Balance + " credits");
                NotifyChanged();
            },
            (error) => Debug.Log("Wallet refresh failed: " + error.ErrorMessage));
    }

    public void AdjustBalance(int delta)
    {
        if (delta == 0)
        {
            return;
        }
        // The local balance changes and listeners are notified before PlayFab confirms the change.
        _Balance += delta;
        _Changes++;
        _Pending++;
        NotifyChanged();

        Action<ModifyUserVirtualCurrencyResult> onDone = (result) =>
        {
            _Pending--;
            Debug.Log("PlayFab " + CurrencyCode + " balance " + result.Balance + " (" + result.BalanceChange + ")");
        };
        Action<PlayFabError> onError = (error) =>
        {
            // After a refusal, the refresh replaces the optimistic local balance with the server's
            // value once no other change is still pending.
            _Pending--;
            Debug.Log("PlayFab refused the change of " + delta + ": " + error.ErrorMessage);
            RefreshWallet();
        };
        if (delta > 0)
        {
            PlayFabClientAPI.AddUserVirtualCurrency(new AddUserVirtualCurrencyRequest { VirtualCurrency = CurrencyCode, Amount = delta }, onDone, onError);
        }
        else
        {
            // The subtract request takes a positive amount, so the sign of delta is flipped here.
            PlayFabClientAPI.SubtractUserVirtualCurrency(new SubtractUserVirtualCurrencyRequest { VirtualCurrency = CurrencyCode, Amount = -delta }, onDone, onError);
        }
    }

    void NotifyChanged()
    {
        if (_OnChangedWallet != null)
        {
            _OnChangedWallet.Invoke();
        }
    }
}
