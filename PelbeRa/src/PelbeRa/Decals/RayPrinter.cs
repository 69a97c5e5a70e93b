using UnityEngine;

namespace PelbeRa.Decals {
	/*
	 *	The basic printer. Used for shooting decals in a specific direction. 
	*/

	public class RayPrinter : Printer {

		public LayerMask layers;

		//print in the direction of a ray
		public void PrintOnRay (Ray Ray, float RayLength, Vector3 DecalUp = default (Vector3)) {
			// Default(Vector3) is zero, which LookRotation cannot use as up, so world up is
			// substituted.
			if( DecalUp == Vector3.zero) {
				DecalUp = Vector3.up;
			}
			RaycastHit hit;
			if( Physics.Raycast (Ray, out hit, RayLength, layers.value)) {
				Print (hit.point, Quaternion.LookRotation (-hit.normal, DecalUp), hit.transform, hit.collider.gameObject.layer);
			}
		}

	}

}
