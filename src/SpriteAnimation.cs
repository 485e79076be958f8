/*
 * Serializable data for one named sprite-frame animation, with its playback speed and
 * AnimationType tag.
 */
using UnityEngine;

[System.Serializable]
public class SpriteAnimation
{
	public string name;
	public Sprite[] sprite;
	
	public float speed;
	public AnimationType animationType;
}

public enum AnimationType{
	Indle,
	Walking,
	Atack,
	Swimming,
	Dead,
	Spawn,
	Dive,
	Ascent,
	Jump
}
