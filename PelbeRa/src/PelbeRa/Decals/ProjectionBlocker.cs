/*
 * Empty component whose RequireComponent attribute makes Unity keep a Camera on the same object.
 */
using UnityEngine;

namespace PelbeRa.Decals {
	[RequireComponent (typeof (Camera))]
	public class ProjectionBlocker : MonoBehaviour {

	}

}
