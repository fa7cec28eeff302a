/*
 * Wraps the Facebook SDK behind a scene singleton. IsLoggedIn reads FB.IsLoggedIn, and
 * PromptToShareLink opens the share dialog; when the dialog returns, OnShareResult only logs the
 * result.
 */
using Facebook.Unity;
using UnityEngine;
using System;

/// <summary>
/// The game's door to Facebook: whether the player is logged in, and sharing a link to the player's feed.
/// </summary>
public class FacebookManager : MonoBehaviour
{
    private static FacebookManager _Instance;

    public static FacebookManager Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = FindObjectOfType<FacebookManager>();
            }
            return _Instance;
        }
    }

    void Awake()
    {
        _Instance = this;
    }

    public bool IsLoggedIn
    {
        get { return FB.IsLoggedIn; }
    }

    public void PromptToShareLink(string contentUrl, string title, string description, string photoUrl)
    {
        // new Uri throws on a null or relative string, so contentUrl and photoUrl must both be
        // absolute URLs.
        FB.ShareLink(new Uri(contentUrl), title, description, new Uri(photoUrl), OnShareResult);
    }

    void OnShareResult(IShareResult result)
    {
        // Cancel is checked before the error, so a cancelled share is never logged as a failure.
        if (result.Cancelled)
        {
            Debug.Log("Facebook share cancelled");
        }
        else if (!string.IsNullOrEmpty(result.Error))
        {
            Debug.Log("Facebook share failed: " + result.Error);
        }
        else
        {
            Debug.Log("Facebook share posted: " + result.PostId);
        }
    }
}
