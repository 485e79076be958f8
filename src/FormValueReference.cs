/*
 * Serializable set of per-form tuning values (speeds, damage, regeneration, collider, camera zoom
 * and height, and animations), spaced into groups in the inspector.
 */
using UnityEngine;
[System.Serializable]
public class FormValueReference {
	[Space(8)]
	public float WalkingSpeed;
    public float walkingAnimSpeed;
	public float FollowingSpeed;
	public float DamageScale;
	public float HpRegenerationSpeed;
	public Vector2 ColliderSize;
	public Vector2 ColliderOffset;

	[Space(8)]
	public float ZoomDistance;

	[Space(8)]
	public float HeightDistance;

	[Space(8)]
	public SpriteAnimation[] Animations;
}
