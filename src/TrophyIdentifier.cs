/*
 * Tags a trophy with an inspector id and can put one material into every material slot of all its
 * child mesh renderers.
 */
using UnityEngine;

public class TrophyIdentifier : MonoBehaviour 
{

	public int _id;
	
	Transform _tr{ get; set; }
	MeshRenderer[] _renderers;
	
	void Awake () 
	{
		_tr = transform;
		_renderers = _tr.GetComponentsInChildren<MeshRenderer> ();
	}
	
	public void SetMaterial(Material mat_)
	{
		if (_renderers == null) 
			return;

		for (int i = 0; i < _renderers.Length; i++) 
		{
			Material[] mats = this._renderers[i].materials;

			for(int j = 0; j < mats.Length; j++)
				mats[j] = mat_;

			// The materials getter returns a copy, so the edited array must be assigned back.
			this._renderers[i].materials = mats;
		}
	}
}
