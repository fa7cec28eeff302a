/*
 * Yield instruction that holds a coroutine until the shared Photon clock passes duration seconds.
 */
using UnityEngine;

public class WaitForPhotonTime : CustomYieldInstruction {
    private double endTime;
    public WaitForPhotonTime(float duration) {
        this.endTime = PhotonNetwork.time + duration;
    }
    public override bool keepWaiting {
        get { return PhotonNetwork.time < this.endTime; }
    }
}
