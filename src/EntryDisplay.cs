/*
 * Writes one leaderboard row into three TextMeshPro fields and colours all three alike: the
 * player's own row in _mineColor and others in _othersColor. Text and colour are set by separate
 * calls.
 */
using TMPro;
using UnityEngine;

/// <summary>
/// One leaderboard line. Rank 0 and score -1 are shown blank.
/// </summary>
public class EntryDisplay : MonoBehaviour
{
    public TextMeshPro _rank;
    public TextMeshPro _name;
    public TextMeshPro _score;

    public Color _mineColor;
    public Color _othersColor;

    public void SetEntry(int rank_, string name_, int score_)
    {
        _rank.text = (rank_ == 0) ? string.Empty : rank_.ToString();
        _name.text = name_;
        _score.text = (score_ == -1) ? string.Empty : score_.ToString();
    }

    public void SetMine(bool mine_)
    {
        Color color = mine_ ? _mineColor : _othersColor;
        _rank.color = color;
        _name.color = color;
        _score.color = color;
    }
}
