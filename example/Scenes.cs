// The scenes of the start, built from the game's classes with placeholder art, the way a level holds
// them; the prefabs the game loads are registered in Resources first.
using System;
using UnityEngine;

public static partial class Scenes
{
	public static void Build(string scene, string arg)
	{
		switch (scene) {
		case "menu": Menu(); break;
		case "match": Match(arg); break;
		case "single": Single(arg); break;
		case "portal": Portal(); break;
		default: throw new ArgumentException("no scene " + scene);
		}
		EngineLoop.Step();
	}
}
