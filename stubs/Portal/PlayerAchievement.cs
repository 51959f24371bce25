// Stand-in for the id.net SDK's achievement entry (PlayerAchievement): name, description,
// difficulty and whether the user has it; icons are whatever texture the host gives, nothing is
// downloaded.
using UnityEngine;

public class PlayerAchievement {
	public enum Difficulty { Unknown, Easy, Medium, Hard }

	public string achievement;
	public string description;

	public bool HasUserUnlocked { get; set; }
	public Difficulty DifficultyValue { get; set; }
	public Texture2D IconTexture { get; set; }

	public PlayerAchievement(string achievement, string description, Difficulty difficulty) {
		this.achievement = achievement;
		this.description = description;
		DifficultyValue = difficulty;
	}

	// The SDK would download the icon here; the stand-in's icons are given by the host, so there is
	// nothing to fetch.
	public void AsyncCache(MonoBehaviour coroutineHost) {
	}
}
