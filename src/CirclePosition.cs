	/*
	 * Spawns Marker prefabs at nombreObjets even steps around a flat circle of radius rayon
	 * centred on the world origin, each rotated to face outward.
	 */
	using System;using System.Collections;
	using UnityEngine;

	public class CirclePosition : MonoBehaviour  {
		public float nombreObjets = 8f;//6-10
		public float rayon = 2f;
		void Start ()
		{
			Vector3 center = new Vector3(0f,0f,0f);
			for (float i = 0; i < nombreObjets; i++){
				Vector3 eachobjectpos = Vector3.forward;
				// With 8 objects the step is 45 degrees; a fractional count such as 8.5 runs the
				// loop 9 times.
				float angle = i * (360f/nombreObjets);
				eachobjectpos = Quaternion.Euler(0f, angle, 0f)*eachobjectpos;
				eachobjectpos *= rayon;
				Instantiate(Resources.Load("Marker"), center+eachobjectpos,  Quaternion.LookRotation(eachobjectpos-center));
			}	
		}
	}
