/*
 * Option enums for the decal system, covering point or area casting, collision timing, fade
 * triggers, fade types and wrap modes, gloss, masking rules, projection kind, rotation source,
 * shader and rendering path, and transparency.
 */
using UnityEngine;

namespace PelbeRa.Decals {
	public enum CastMethod {
		Point,
		Area
	}

	public enum CollisionCondition {
		Enter,
		Delay,
		Constant,
		Exit
	}

	public enum FadeMethod {
		OnEnable,
		OnInvoke
	}

	public enum FadeType {
		Alpha,
		Scale,
		Both
	}

	public enum FadeWrapMode {
		Once,
		Clamp,
		Loop,
		PingPong
	}

	public enum GlossType {
		Shine,
		Dull
	}

	public enum MaskMethod {
		DrawOnEverythingExcept,
		OnlyDrawOn
	}

	public enum ProjectionType {
		Decal,
		OmniDecal
	}

	public enum RotationSource {
		Velocity,
		Random
	}

	public enum ShaderReplacement {
		Standard,
		Mobile,
		VR
	}

	public enum SystemPath {
		Forward,
		Deferred
	}

	public enum TransparencyType {
		Cutout,
		Blend
	}

}
