/*
 * Ball object pool shared through static lists. Awake hides every PoolItem under the Pool-tagged
 * object and puts it in the dead pool. CreateItem shows one of a requested type and moves it to
 * the active pool; DestroyItem hides it, resets it and moves it back. Awake also gives each ball's
 * sphere collider to the net cloth, and copies the editor colors into static fields. PhaseManager
 * polls DidAllBallsTouchTheFloor.
 */
using UnityEngine;
using System.Collections.Generic;

public class PoolManager : MonoBehaviour
{	
	/// <summary>
	/// CreateItem and DestroyItem move items between these two lists.
	/// </summary>
	public static List<PoolItem> _activePool    { get; private set; }
	public static List<PoolItem> _deadPool      { get; private set; }

	/// <summary>
	/// Static, so the net is looked up once and kept across PoolManager instances.
	/// </summary>
	static Cloth _netCloth = null;
    public Color _comboFeedbackColorEditor;
    public Color _swishFeedbackColorEditor;
    public Color _goldenFeedbackColorEditor;
    public Color _rugbyFeedbackColorEditor;
    public Color _rimshotFeedbackColorEditor;

    public static Color _comboFeedbackColor;
    public static Color _swishFeedbackColor;
    public static Color _goldenFeedbackColor;
    public static Color _rugbyFeedbackColor;
    public static Color _rimshotFeedbackColor;
	
	/*
	 * Creates all lists.
	 * Fills the dead pool with game objects.
	 * Prepares the net gameobject.
	 */
	void Awake()
	{
		_activePool = new List<PoolItem>();
		_deadPool   = new List<PoolItem>();

        _comboFeedbackColor     = _comboFeedbackColorEditor;
        _swishFeedbackColor     = _swishFeedbackColorEditor;
        _goldenFeedbackColor    = _goldenFeedbackColorEditor;
        _rugbyFeedbackColor     = _rugbyFeedbackColorEditor;
        _rimshotFeedbackColor   = _rimshotFeedbackColorEditor;

		GameObject pool = GameObject.FindWithTag("Pool");
        if (pool == null)
        {
            Debug.LogError("No pool found.");
            DestroyImmediate(this);
            return;
        }

		List<ClothSphereColliderPair> spheres = new List<ClothSphereColliderPair>();
		foreach (PoolItem pItem in pool.GetComponentsInChildren<PoolItem>(true))
		{
			// Switched on so GetComponentInChildren, which skips inactive objects by default, can
			// find its sphere collider.
			if (!pItem.gameObject.activeSelf) pItem.gameObject.SetActive(true);

			SphereCollider col = pItem.GetComponentInChildren<SphereCollider>();
			if (col != null)
				spheres.Add(new ClothSphereColliderPair(col, null));

			pItem.gameObject.SetActive(false);

			if (!pItem.gameObject.activeSelf)
			{
				pItem._gameObject = pItem.gameObject;
				pItem._transform = pItem.transform;
				pItem._rigidbody = pItem.GetComponent<Rigidbody>();
				pItem._ballScript = pItem.GetComponent<BallLife>();
				Transform bonusTransform = pItem._transform.Find("BonusParticle");
				pItem._bonusParticle = (bonusTransform != null) ? bonusTransform.gameObject : null;
				if(pItem._bonusParticle != null) { pItem._bonusParticle.SetActive(false); }
				// A ball left as BallType.Error is still pooled, but CreateItem refuses that type,
				// so it is never spawned.
				if(pItem._ballType == BallType.Error) { Debug.LogError("Missing ball type on " +pItem.name); }
				_deadPool.Add(pItem);
			}
		}


		if (_netCloth == null)
		{
			GameObject net = GameObject.FindWithTag("NetCloth");
		    if (net != null)
			{
				_netCloth = net.GetComponent<Cloth>();			
			}
		}

		if (_netCloth != null)
			_netCloth.sphereColliders = spheres.ToArray();
	}

    public static bool DestroyItemFromBallLife(BallLife script_)
    {
        foreach (PoolItem current in _activePool)
        {
            if (current._ballScript == script_)
            {
                // Returning at once matters: DestroyItem removes from _activePool, which would
                // break the foreach if it went on.
                DestroyItem(current);
                return true;
            }
        }

        Debug.Log("Couldn't destroy " + script_.name);
        return false;
    }

	/*
	 * Takes an element from the dead pool and makes it active.
	 * type_ allows to select a certain type of ball.
	 */
	public static PoolItem CreateItem(BallType type_)
	{
		if (type_ == BallType.Error)
		{
			Debug.LogError("Trying to create an error object.");
			return null;
		}

		PoolItem item = null;
		// Takes the first dead item of that type. It returns null when none of that type is free,
		// so callers must handle an exhausted pool.
		foreach (PoolItem current in _deadPool)
		{
			if (current._ballType == type_)
			{
				item = current;
				break;
			}
		}

		if (item != null)
		{
			item._gameObject.SetActive(true);
			_deadPool.Remove(item);
			_activePool.Add(item);

			return item;
		}

		return null;
	}

	/*
	 * Kills an item.
	 * Hides it.
	 * Puts it back into the dead pool (the deactivated one).
	 * Also resets some specific scripts and physic components.
	 */
	public static void DestroyItem(PoolItem item_)
	{
		// A second DestroyItem on the same ball finds it missing here and only logs a warning.
		if (!_activePool.Contains(item_))
		{
			Debug.LogWarning("You tried to kill a non-living object.");
			return;
		}
		
		if (_deadPool.Contains(item_))
		{
			Debug.LogWarning("You tried to kill a dead object.");
			return;
		}

		if (item_._gameObject != null) item_._gameObject.SetActive(false);
		if (item_._rigidbody != null) 
		{
			// Zeroed so a respawned ball doesn't keep its old motion.
			item_._rigidbody.velocity = Vector3.zero;
			item_._rigidbody.angularVelocity = Vector3.zero;
		}
		if (item_._ballScript != null) item_._ballScript.Reset();

        if (item_._bonusParticle != null) { item_._bonusParticle.SetActive(false); }

		_activePool.Remove(item_);
		_deadPool.Add(item_);
	}

	public static bool DidAllBallsTouchTheFloor() {
		foreach (PoolItem currentBall in _activePool){
			if (currentBall._ballScript != null){
				// A ball counts as settled once it has scored or touched terrain. Balls without a
				// script are logged and skipped, and an empty active pool returns true.
				if (!currentBall._ballScript.hasScored &&
					currentBall._ballScript.terrainTouchCount == 0){
					return false;
				}
			}
			else{
				Debug.LogError("No script attached to ball " + currentBall.name);
			}
		}
		return true;
	}
}
