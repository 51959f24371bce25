/// <summary>
/// The match mode the room menu runs. AI reads it to decide whom it may chase.
/// </summary>
public enum MenuMode {
	Deathmatch
}
