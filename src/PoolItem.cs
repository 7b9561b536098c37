/*
 * Holds a pooled ball's type, bonus flag and cached component references, filled in by
 * PoolManager.
 */
using UnityEngine;

public class PoolItem : MonoBehaviour {

    public BallType _ballType;

    public bool _containsBonus;
    public GameObject _gameObject  { get; set; }
    public Transform _transform;
    public Rigidbody _rigidbody;
    public BallLife _ballScript;
    public GameObject _bonusParticle;
}
