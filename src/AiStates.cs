/// <summary>
/// States of the networked AI (MultiplayerAi): Idle wanders, Attack chases its target, nul leaves
/// it doing nothing until something sets another state.
/// </summary>
public enum AiStates {
	Idle,
	Attack,
	nul
}
