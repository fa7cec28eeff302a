/*
 * Writes the hole number, par and shot count into three labels, showing shot 1 as "Tee". For
 * example, SetInfo(3, "4", 2) displays 3, 4 and 2.
 */
using UnityEngine;
using UnityEngine.UI;
using IxroNix;

public class GameplayHoleInfoUI : UIGenericPanel
{
    // Public    
    // ----------------------
    
    // Private
    // ----------------------
    [SerializeField]
    private Text hole;
    [SerializeField]
    private Text par;
    [SerializeField]
    private Text shot;

    public void SetInfo(int hole, string par, int shot)
    {
        this.hole.text = hole.ToString();
        this.par.text = par;
        this.shot.text = shot == 1 ? "Tee" : shot.ToString();
    }

}
