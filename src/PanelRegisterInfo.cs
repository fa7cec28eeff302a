/*
 * Collects the player's display name, location and zip during registration and lets registration
 * continue only once all three are accepted. Location and zip are stored in PlayerPrefs and sent
 * through PlayFabManager as soon as they are entered. The name is accepted only if PlayFab takes
 * it as the title display name, and a coroutine animates a status line while that call is pending.
 * FinishRegistering reads the three flags and either invokes OnContinueRegistering or reports the
 * first missing item.
 */
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class PanelRegisterInfo : MonoBehaviour{
    
    /// <summary>
    /// Each flag is set by its matching Update method and read only by FinishRegistering; the
    /// username flag becomes true only in the success callback.
    /// </summary>
    bool validUsername  = false;
    bool validLocation  = false;
    bool validZip       = false;
    public InputField _ProfileName;
    public InputField _ProfileLoc;
    public InputField _ProfileZip;

    public Action OnContinueRegistering;

    public Text notifyText;
    
    // Use this for initialization
    void Start () {
        
	}
    
	// Update is called once per frame
	void Update () {
	}

    public void UpdateLocation() {
        // Any text, including an empty field, marks the location as valid.
        validLocation = true;

        PlayerPrefs.SetString( "_PlayerLoc", _ProfileLoc.text );

        Dictionary<string, string> commandParams = new Dictionary<string, string>();
        commandParams.Add("userloc", _ProfileLoc.text);

        PlayFabManager.Instance.UpdateUserdata(commandParams, null, null, true);
    }

    public void UpdateZipcode() {
        validZip = true;
        PlayerPrefs.SetString("_PlayerZip", _ProfileZip.text);

        Dictionary<string, string> commandParams = new Dictionary<string, string>();
        commandParams.Add("userzip", _ProfileZip.text);

        PlayerManager.defaultZipcode = _ProfileZip.text;
        PlayFabManager.Instance.UpdateUserdata(commandParams, null, null, true);
    }

    public void UpdateName(){
        StartCoroutine( CheckUsername() );
    }

    IEnumerator CheckUsername() {
        // Reset first so FinishRegistering refuses to continue while a check is pending or after a
        // rejected name.
        validUsername = false;

        var request = new UpdateUserTitleDisplayNameRequest();
        request.DisplayName = _ProfileName.text;

        // Cleared by whichever callback fires, which ends the waiting loop below.
        var checkingName = true;

        PlayFabClientAPI.UpdateUserTitleDisplayName( request,
           ( result ) => {
               Debug.Log( "valid username hooo " + result.DisplayName );
               validUsername = true;
               notifyText.text = "Username accepted";
               checkingName = false;

               PlayerPrefs.SetString( "_PlayerName", result.DisplayName );
           },
           ( error ) => {
               validUsername = false;
               checkingName = false;
               notifyText.text = "Username taken already";
           } );

        while( checkingName ) {
            // Cycles from zero to four dots, advancing twice per second: at Time.time 3.2, 6.4
            // truncates to 6 and 6 % 5 gives one dot.
            int dotCount = (int)( Time.time * 2.0f ) % 5;
            notifyText.text = "Checking username";
            for ( int i = 0; i < dotCount; i++ ) {
                notifyText.text += ".";
            }
            // Waits one frame; once a callback has cleared checkingName, its message stays on
            // screen.
            yield return 1;
        }

        yield break;
    }

    public void FinishRegistering() {
        if ( validUsername && validLocation && validZip ) {
            if ( OnContinueRegistering != null ) {
                Debug.Log( "Callback yooooooooo" );
                OnContinueRegistering.Invoke();
            }
        } else if ( !validUsername ) {
            notifyText.text = "Please enter a valid username";
        } else if ( !validLocation ) {
            // With location and zip both missing, this reads "Please enter a valid location and
            // zip".
            notifyText.text = "Please enter a valid location" + ( !validZip ? " and zip" : string.Empty );
        } else if ( !validZip ) {
            notifyText.text = "Please enter a valid zip";
        }
    }
}
