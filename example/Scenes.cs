// The scenes of the start, built from the game's classes with placeholder art.
using System;
using UnityEngine;

public static partial class Scenes
{
	public static void Build(string scene, string arg)
	{
		switch (scene) {
		default: throw new ArgumentException("no scene " + scene);
		}
	}
}
