/*
 * Logs the client in to PlayFab on Start, then asks WalletManager to read the balance; other
 * scripts reach it through the static Instance. The login id comes from the PLAYFAB_PLAYER
 * environment variable, or else from a random id kept for the life of the process.
 * ExecuteCloudScript and UpdateUserdata build their request at once but send it from a coroutine
 * that waits frame by frame until the client reports a login, so they can be called before login
 * has finished. Cloud script answers are wrapped in CloudScriptResult, which reads fields and
 * numbers out of the JSON without throwing when they are missing.
 */
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;

/// <summary>
/// Logs in to PlayFab when it starts and runs the calls other scripts make on the player's account:
/// cloud scripts and user data. Calls made before the login has finished wait for it.
/// </summary>
public class PlayFabManager : MonoBehaviour
{
    /// <summary>
    /// Set by Awake, or found lazily by the Instance getter when asked for before any Awake has
    /// run.
    /// </summary>
    private static PlayFabManager _Instance;
    /// <summary>
    /// Static so that a manager created again in the same process reuses the generated id and logs
    /// in to the same account instead of creating a new one.
    /// </summary>
    private static string _ProcessPlayerId;

    /// <summary>
    /// Any value set in the inspector is overwritten by Start whenever the client is not yet logged
    /// in.
    /// </summary>
    public string _CustomId;

    public static PlayFabManager Instance
    {
        get
        {
            // Unity's overloaded equality also treats a destroyed manager as null, so a new one is
            // looked up.
            if (_Instance == null)
            {
                _Instance = FindObjectOfType<PlayFabManager>();
            }
            return _Instance;
        }
    }

    void Awake()
    {
        // The most recently awakened manager wins, replacing any earlier instance.
        _Instance = this;
    }

    void Start()
    {
        // A session that is already logged in is reused as it is, so only the wallet is read
        // again.
        if (PlayFabClientAPI.IsClientLoggedIn())
        {
            RefreshWallet();
            return;
        }
        // Separate processes on one machine can log in as different players by setting this
        // variable; if it is missing or empty, the per-process id is used.
        _CustomId = Environment.GetEnvironmentVariable("PLAYFAB_PLAYER");
        if (string.IsNullOrEmpty(_CustomId))
        {
            if (_ProcessPlayerId == null)
            {
                // Guid format N gives 32 hex digits without hyphens, and 12 of them are kept, so
                // the id is always 19 characters long.
                _ProcessPlayerId = "player-" + Guid.NewGuid().ToString("N").Substring(0, 12);
            }
            _CustomId = _ProcessPlayerId;
        }
        // CreateAccount makes an id the service has not seen create a new account, which the
        // result reports as NewlyCreated.
        var request = new LoginWithCustomIDRequest { CustomId = _CustomId, CreateAccount = true };
        PlayFabClientAPI.LoginWithCustomID(request,
            (result) =>
            {
                Debug.Log("PlayFab logged in as " + _CustomId + " (" + result.PlayFabId + (result.NewlyCreated ? ", new account)" : ")"));
                // The wallet can only be read after login, so it is refreshed here rather than in
                // WalletManager's own start-up.
                RefreshWallet();
            },
            (error) => Debug.Log("PlayFab login failed: " + error.ErrorMessage));
    }

    void RefreshWallet()
    {
        if (WalletManager.Instance != null)
        {
            WalletManager.Instance.RefreshWallet();
        }
    }

    /// <summary>
    /// Because StartCoroutine runs the body up to its first yield, the call happens synchronously
    /// when the client is already logged in. Otherwise it is checked again once per frame, and the
    /// wait stops if this behaviour is destroyed or its GameObject is deactivated.
    /// </summary>
    IEnumerator WhenLoggedIn(Action call)
    {
        while (!PlayFabClientAPI.IsClientLoggedIn())
        {
            yield return null;
        }
        call();
    }

    /// <summary>Runs a cloud script; onResult gets the script's answer (not called when the call fails).</summary>
    public void ExecuteCloudScript(string functionName, object args, Action<CloudScriptResult> onResult)
    {
        var request = new ExecuteCloudScriptRequest { FunctionName = functionName, FunctionParameter = args };
        StartCoroutine(WhenLoggedIn(() => PlayFabClientAPI.ExecuteCloudScript(request,
            (result) =>
            {
                // FunctionResult arrives as a plain object, so it is serialized again into a
                // JsonElement. A script that returned nothing gives a JSON null element, which has
                // no fields and prints as null.
                var answer = new CloudScriptResult(JsonSerializer.SerializeToElement(result.FunctionResult));
                Debug.Log("Cloud script " + functionName + " answered " + answer);
                // onResult is invoked without a null check, so callers must pass one.
                onResult(answer);
            },
            (error) => Debug.Log("Cloud script " + functionName + " failed: " + error.ErrorMessage))));
    }

    /// <summary>Writes user data; isPublic makes the values readable by other players, else they are private.</summary>
    public void UpdateUserdata(Dictionary<string, string> data, Action onSuccess, Action onError, bool isPublic)
    {
        // The data is copied into a new dictionary, so the caller can change its own dictionary
        // while the request is still waiting for login.
        var request = new UpdateUserDataRequest
        {
            Data = new Dictionary<string, string>(data),
            Permission = isPublic ? UserDataPermission.Public : UserDataPermission.Private
        };
        StartCoroutine(WhenLoggedIn(() => PlayFabClientAPI.UpdateUserData(request,
            (result) =>
            {
                Debug.Log("PlayFab user data saved: " + string.Join(", ", request.Data.Keys));
                // Both callbacks are optional, unlike onResult in ExecuteCloudScript.
                if (onSuccess != null)
                {
                    onSuccess();
                }
            },
            (error) =>
            {
                Debug.Log("PlayFab user data not saved: " + error.ErrorMessage);
                if (onError != null)
                {
                    onError();
                }
            })));
    }
}

/// <summary>A cloud script's JSON answer: fields by name and the number a field holds.</summary>
public class CloudScriptResult
{
    /// <summary>
    /// A default JsonElement has the kind Undefined; the indexer uses that kind to mean the field
    /// is absent.
    /// </summary>
    private readonly JsonElement _Element;

    public CloudScriptResult(JsonElement element)
    {
        _Element = element;
    }

    public bool HasField(string name)
    {
        JsonElement value;
        // A non-object answer such as a number, array or null never has fields.
        return _Element.ValueKind == JsonValueKind.Object && _Element.TryGetProperty(name, out value);
    }

    public CloudScriptResult this[string name]
    {
        get
        {
            // A missing field or a lookup on a non-object leaves the default element, so chained
            // lookups never throw. For example, r["a"]["b"] on {"x":1} gives a result whose
            // numericValue is 0 and whose text is empty.
            JsonElement value = default(JsonElement);
            if (_Element.ValueKind == JsonValueKind.Object)
            {
                _Element.TryGetProperty(name, out value);
            }
            return new CloudScriptResult(value);
        }
    }

    public double numericValue
    {
        // Anything that is not a number reads as 0, so a missing field looks like a real 0;
        // HasField tells the two apart.
        get { return _Element.ValueKind == JsonValueKind.Number ? _Element.GetDouble() : 0; }
    }

    public override string ToString()
    {
        // GetRawText throws on an Undefined element, hence the check. A string field is returned
        // with its JSON quotes.
        return _Element.ValueKind == JsonValueKind.Undefined ? string.Empty : _Element.GetRawText();
    }
}
