/*
 * Serializable selection and parenting options for printers, plus an overlap record pairing a pool
 * id with an intersection strength.
 */
using UnityEngine;

namespace PelbeRa.Decals {
	[System.Serializable]
	public enum PrintSelection {
		All,
		Random,
		Layer,
		Tag
	}

	[System.Serializable]
	public enum PrintParent {
		Default,
		Surface
	}

	[System.Serializable]
	public struct PrinterOverlap {
		public int poolId;
		public float intersectionStrength;
	}

}
