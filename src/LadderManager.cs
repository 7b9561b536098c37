using System.Linq;
using TMPro;
using UnityEngine;

/// <summary>
/// Singleton. Shows the pass-the-headset ranking, best player first.
/// </summary>
public class LadderManager : MonoBehaviour
{
    public static LadderManager instance { get; private set; }

    public TextMeshPro[] _lines;

    private Animator _animator;

    void Awake()
    {
        if (instance != null)
        {
            DestroyImmediate(this);
            return;
        }

        instance = this;
    }

    void Start()
    {
        _animator = GetComponent<Animator>();
    }

    public void ShowBoard()
    {
        // Players are numbered from 1. Equal scores keep the player order.
        int[] players = Enumerable.Range(1, Globals.numberOfPlayers)
            .OrderByDescending(player => Globals.multiplayerScores[player - 1])
            .ToArray();

        // Lines past the player count are blanked, and players past the line count are left out.
        for (int i = 0; i < _lines.Length; i++)
        {
            if (i < players.Length)
            {
                // Scores 5, 9, 9 read "1. Player 2: 9", "2. Player 3: 9", "3. Player 1: 5".
                _lines[i].text = (i + 1) + ". Player " + players[i] + ": " + Globals.multiplayerScores[players[i] - 1];
            }
            else
            {
                _lines[i].text = string.Empty;
            }
        }

        // _animator is set in Start, so this throws if it is called before Start.
        _animator.SetBool("Show", true);
        OculusUIManager.instance.OpenMenu("HideLadderMenu");
    }

    public void HideMenu()
    {
        _animator.SetBool("Show", false);
    }
}
