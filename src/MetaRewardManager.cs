using UnityEngine;
using System.Collections;

/// <summary>
/// This class is used to give out extra rewards to the player that are not menitoned in the TitleData
/// The player's reward account will be assessed, and if it is her first time filling out a survey
/// or linking her account with facebook than she will receive a reward via the cloudscript RequestSurveyReward or LinkFaceBookRewards respectively
/// </summary>
internal class MetaRewardManager : SingletonBehaviour<MetaRewardManager>
{

    protected override void Init()
    {
        // Checks both rewards at start-up; the callbacks here only log the outcome.
        OnSurveyComplete(i => Debug.Log("Receive reward for survey " + i), () => Debug.Log("No Reward for survey"));
        OnFaceBookLink(i => Debug.Log("Receive reward for facebookLink " + i), () => Debug.Log("No Reward for facebooklink"));
    }

    public void OnSurveyComplete(System.Action<int> OnReward, System.Action OnNoReward)
    {
        StartCoroutine(CheckSurveyReward(OnReward, OnNoReward));
    }

    public void OnFaceBookLink(System.Action<int> OnReward, System.Action OnNoReward)
    {
        StartCoroutine(CheckFacebookReward(OnReward, OnNoReward));
    }

    public IEnumerator CheckSurveyReward(System.Action<int> OnReward, System.Action OnNoReward)
    {
        // Polls once per frame until the PlayFab client is logged in, because the cloud script
        // call needs a session.
        while (!PlayFab.PlayFabClientAPI.IsClientLoggedIn())
        {
            yield return 1;
        }
        PlayFabManager.Instance.ExecuteCloudScript("RequestSurveyReward", null, (result) =>
        {
            // A response with a "Success" field means credits were granted; any other response
            // goes to OnNoReward.
            if (result.HasField("Success"))
            {
                // Reads the credit count from Success.GolfCreditsAdded and truncates it to an int.
                int golfCreditsAdded = (int)result["Success"]["GolfCreditsAdded"].numericValue;
                Debug.Log(golfCreditsAdded + " golfCredits added");
                OnReward(golfCreditsAdded);
                // Refreshes the wallet so the new credits show; here the callback runs before the
                // refresh, whereas the Facebook path refreshes first.
                WalletManager.Instance.RefreshWallet();
            }
            else
            {
                OnNoReward();
            }
        });
    }

    public IEnumerator CheckFacebookReward(System.Action<int> OnReward, System.Action OnNoReward)
    {
        while (!PlayFab.PlayFabClientAPI.IsClientLoggedIn())
        {
            yield return 1;
        }
        PlayFabManager.Instance.ExecuteCloudScript("LinkFaceBookRewards", null, (result) =>
        {
            if (result.HasField("Success"))
            {
                int golfCreditsAdded = (int)result["Success"]["GolfCreditsAdded"].numericValue;
                Debug.Log(golfCreditsAdded + " golfCredits added");
                WalletManager.Instance.RefreshWallet();
                OnReward(golfCreditsAdded);
            }
            else
            {
                OnNoReward();
            }
        });
    }



}
