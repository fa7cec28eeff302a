// Stand-in for the PlayFab client SDK (PlayFab.PlayFabClientAPI): each call is served by PlayFabService and answered on a later frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using PlayFab.ClientModels;
using UnityEngine;

namespace PlayFab
{
    public static class PlayFabClientAPI
    {
        private static string _customId;
        private static int _session;

        static PlayFabClientAPI()
        {
            Host.Resetting += LogOut;
        }

        public static bool IsClientLoggedIn()
        {
            return _customId != null;
        }

        private static void LogOut()
        {
            _customId = null;
            _session++;
        }

        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            string customId = request.CustomId;
            int session = ++_session;
            Serve(session, resultCallback, errorCallback, () => PlayFabService.Transact(store =>
            {
                if (string.IsNullOrEmpty(customId))
                {
                    throw new ServiceError("Invalid input parameters: CustomId is required");
                }
                StoredPlayer player;
                bool created = false;
                if (!store.Players.TryGetValue(customId, out player))
                {
                    if (request.CreateAccount != true)
                    {
                        throw new ServiceError("User not found");
                    }
                    player = new StoredPlayer { PlayFabId = Guid.NewGuid().ToString("N").Substring(0, 16).ToUpperInvariant() };
                    player.VirtualCurrency[PlayFabService.Currency] = PlayFabService.StartingCredits;
                    store.Players[customId] = player;
                    created = true;
                }
                return new LoginResult { PlayFabId = player.PlayFabId, NewlyCreated = created };
            }), () => _customId = customId);
        }

        public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            string name = request.DisplayName;
            Call(resultCallback, errorCallback, (store, player) =>
            {
                if (name == null || name.Length < 3 || name.Length > 25)
                {
                    throw new ServiceError("Invalid display name: it must be between 3 and 25 characters");
                }
                if (store.Players.Values.Any(p => p != player && string.Equals(p.DisplayName, name, StringComparison.OrdinalIgnoreCase)))
                {
                    throw new ServiceError("Name not available: " + name);
                }
                player.DisplayName = name;
                return new UpdateUserTitleDisplayNameResult { DisplayName = name };
            });
        }

        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Dictionary<string, string> data = new Dictionary<string, string>(request.Data ?? new Dictionary<string, string>());
            string permission = (request.Permission ?? UserDataPermission.Private).ToString();
            Call(resultCallback, errorCallback, (store, player) =>
            {
                foreach (KeyValuePair<string, string> entry in data)
                {
                    player.Data[entry.Key] = new StoredValue { Value = entry.Value, Permission = permission };
                }
                player.DataVersion++;
                return new UpdateUserDataResult { DataVersion = player.DataVersion };
            });
        }

        public static void GetUserInventory(GetUserInventoryRequest request, Action<GetUserInventoryResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(resultCallback, errorCallback, (store, player) =>
                new GetUserInventoryResult { VirtualCurrency = new Dictionary<string, int>(player.VirtualCurrency) });
        }

        public static void AddUserVirtualCurrency(AddUserVirtualCurrencyRequest request, Action<ModifyUserVirtualCurrencyResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            string currency = request.VirtualCurrency;
            int amount = request.Amount;
            Call(resultCallback, errorCallback, (store, player) => Modify(player, currency, amount));
        }

        public static void SubtractUserVirtualCurrency(SubtractUserVirtualCurrencyRequest request, Action<ModifyUserVirtualCurrencyResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            string currency = request.VirtualCurrency;
            int amount = request.Amount;
            // The balance may drop below zero here, because Modify adds the negated amount without
            // a check, whereas PlayFab refuses a subtraction larger than the balance with an
            // InsufficientFunds error.
            Call(resultCallback, errorCallback, (store, player) => Modify(player, currency, -amount));
        }

        private static ModifyUserVirtualCurrencyResult Modify(StoredPlayer player, string currency, int change)
        {
            if (currency != PlayFabService.Currency)
            {
                throw new ServiceError("Invalid virtual currency: " + currency);
            }
            player.VirtualCurrency.TryGetValue(currency, out int balance);
            balance += change;
            player.VirtualCurrency[currency] = balance;
            return new ModifyUserVirtualCurrencyResult { VirtualCurrency = currency, Balance = balance, BalanceChange = change };
        }

        public static void ExecuteCloudScript(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            string function = request.FunctionName;
            Call(resultCallback, errorCallback, (store, player) =>
            {
                // Only these two names are answered, by fixed logic that grants RewardCredits once
                // per function and player, whereas PlayFab runs the title's uploaded CloudScript.
                if (function != "RequestSurveyReward" && function != "LinkFaceBookRewards")
                {
                    throw new ServiceError("Cloud script function not found: " + function);
                }
                object answer;
                if (player.RewardsGranted.Contains(function))
                {
                    answer = new { Error = "RewardAlreadyGranted" };
                }
                else
                {
                    int credits = PlayFabService.RewardCredits;
                    player.RewardsGranted.Add(function);
                    Modify(player, PlayFabService.Currency, credits);
                    answer = new { Success = new { GolfCreditsAdded = credits } };
                }
                return new ExecuteCloudScriptResult { FunctionName = function, FunctionResult = JsonSerializer.SerializeToElement(answer) };
            });
        }

        private static void Call<T>(Action<T> resultCallback, Action<PlayFabError> errorCallback, Func<Store, StoredPlayer, T> work)
        {
            string customId = _customId;
            Serve(_session, resultCallback, errorCallback, () =>
            {
                if (customId == null)
                {
                    throw new ServiceError("Must be logged in to call this method");
                }
                return PlayFabService.Transact(store => work(store, store.Find(customId)));
            }, null);
        }

        private static void Serve<T>(int session, Action<T> resultCallback, Action<PlayFabError> errorCallback, Func<T> work, Action onSuccess)
        {
            T result = default(T);
            PlayFabError error = null;
            try
            {
                result = work();
            }
            catch (ServiceError e)
            {
                // Only ErrorMessage is filled, whereas PlayFab's errors also carry an error code
                // and an HTTP status, so code that branches on those finds them unset here.
                error = new PlayFabError { ErrorMessage = e.Message };
            }
            // The store has already changed before the API call returns, and only the callback
            // waits for a later frame, whereas the SDK sends an HTTP request and the service
            // applies it afterwards. If a reset or a newer login changes _session in between, the
            // answer is dropped and neither callback runs.
            Host.Post(() =>
            {
                if (session != _session)
                {
                    return;
                }
                if (error != null)
                {
                    if (errorCallback != null)
                    {
                        errorCallback(error);
                    }
                    else
                    {
                        Debug.Log("PlayFab error: " + error.ErrorMessage);
                    }
                    return;
                }
                if (onSuccess != null)
                {
                    onSuccess();
                }
                if (resultCallback != null)
                {
                    resultCallback(result);
                }
            });
        }
    }
}
