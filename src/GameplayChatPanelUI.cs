/*
 * A chat panel that has only the behaviour it inherits from its base panel.
 */
using UnityEngine;
using UnityEngine.UI;
using IxroNix;

public class GameplayChatPanelUI : UIGenericPanel
{
    // Public    
    // ----------------------
    // Private
    // ----------------------
}
