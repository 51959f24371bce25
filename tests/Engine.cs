using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts from an empty engine: no objects, time 0, prefs and rooms cleared.</summary>
public abstract class EngineTest : IDisposable
{
	protected EngineTest()
	{
		EngineLoop.Reset();
		RoomMultiplayerMenu.roomAllowedWeapons = RoomMultiplayerMenu.AllWeapons;
	}

	public void Dispose()
	{
		EngineLoop.Reset();
	}

	/// <summary>Nothing the run logged is an error.</summary>
	protected static void NoErrors()
	{
		Assert.DoesNotContain(Debug.Output, l => l.StartsWith("Error"));
	}
}
