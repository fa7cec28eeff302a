/*
 * Sends chat text as event code 1 to every player in the current Photon room, the sender included.
 * Each chat event received goes to SessionUI and GameManager when they exist. The handler is
 * hooked up only while the component is enabled.
 */
using UnityEngine;

/// <summary>
/// Room chat: a message goes to everyone in the room as a Photon event and arrives at the SessionUI player panel
/// and the legacy GameManager table.
/// </summary>
public class PhotonChatManager : MonoBehaviour
{
    public const byte ChatEventCode = 1;

    static PhotonChatManager instance;

    public static PhotonChatManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<PhotonChatManager>();
            }
            return instance;
        }
    }

    void Awake()
    {
        instance = this;
    }

    void OnEnable()
    {
        PhotonNetwork.OnEventCall += OnPhotonEvent;
    }

    void OnDisable()
    {
        PhotonNetwork.OnEventCall -= OnPhotonEvent;
    }

    public void SubmitStringAsMessage(string msg)
    {
        if (!PhotonNetwork.inRoom)
        {
            Debug.LogWarning("Chat message not sent: not in a room");
            return;
        }
        RaiseEventOptions options = new RaiseEventOptions();
        options.Receivers = ReceiverGroup.All;
        // The true argument asks for reliable delivery.
        PhotonNetwork.RaiseEvent(ChatEventCode, msg, true, options);
    }

    void OnPhotonEvent(byte eventCode, object content, int senderId)
    {
        string msg = content as string;
        PhotonPlayer sender = PhotonPlayer.Find(senderId);
        // Other event codes, non-string content and senders PhotonPlayer.Find can't find are
        // ignored.
        if (eventCode != ChatEventCode || msg == null || sender == null)
        {
            return;
        }
        if (SessionUI.InstanceExists())
        {
            SessionUI.Instance.UpdateChatMsg(sender, msg);
        }
        if (GameManager.Instance != null)
        {
            GameManager.Instance.ReportPlayerChat(sender.ID, msg);
        }
    }
}
