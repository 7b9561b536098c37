/*
 * Registers this object's NetworkView with the scoreboard and receives its RPCs, forwarding each
 * one to the matching ScoreBoard method on this peer.
 */
using UnityEngine;

public class ScoreboardSynchronization : MonoBehaviour
{
    void Start()
    {
        ScoreBoard.Instance.SetNetworkView(GetComponent<NetworkView>());
    }

    [RPC]
    private void DoReset()
    {
        ScoreBoard.Instance.DoReset();
    }

    [RPC]
    private void DoScore()
    {
        ScoreBoard.Instance.DoScore();
    }

    [RPC]
    private void DoUpdateTime(float remainingSeconds)
    {
        ScoreBoard.Instance.DoUpdateTime(remainingSeconds);
    }
}
