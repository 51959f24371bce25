// Blank placeholder art for the start's scenes: textures, sprites, fonts, clips with a length.
using UnityEngine;

public static class Art
{
	public static Texture2D Texture(string name)
	{
		var texture = new Texture2D(8, 8);
		texture.name = name;
		return texture;
	}

	public static Sprite Sprite(string name) { return new Sprite(name); }

	public static Font Font(string name) { return new Font(name); }

	public static AudioClip Sound(string name, float length = 1f) { return new AudioClip(name, length); }

	public static AnimationClip Clip(string name, float length = 1f) { return new AnimationClip(name, length); }
}
