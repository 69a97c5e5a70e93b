/*
 * Named shader property entry tagged as a color, a float or both. Each constructor sets the tag
 * from the arguments it takes and starts the entry disabled.
 */
using UnityEngine;

namespace PelbeRa.Decals {
	[System.Serializable]
	public enum PropertyType {
		Color,
		Float,
		Combo
	}

	[System.Serializable]
	public struct ProjectionProperty {

		public string name;
		public int nameID;
		public PropertyType type;
		public Color color;
		public float value;
		public bool enabled;

		/// <summary>
		/// Color form: value is set to 0.
		/// </summary>
		public ProjectionProperty (string Name, int ID, Color Color) {
			this.name = Name;
			this.nameID = ID;
			this.type = PropertyType.Color;
			this.color = Color;
			this.value = 0f;
			this.enabled = false;
		}

		/// <summary>
		/// Float form: color is set to white because a struct constructor must assign every field.
		/// </summary>
		public ProjectionProperty (string Name, int ID, float Value) {
			this.name = Name;
			this.nameID = ID;
			this.type = PropertyType.Float;
			this.color = Color.white;
			this.value = Value;
			this.enabled = false;
		}

		/// <summary>
		/// Combo form keeps both the given color and value.
		/// </summary>
		public ProjectionProperty (string Name, int ID, Color Color, float Value) {
			this.name = Name;
			this.nameID = ID;
			this.type = PropertyType.Combo;
			this.color = Color;
			this.value = Value;
			this.enabled = false;
		}
	}

}
