// Stand-in for the id.net SDK's leaderboard row (Highscore): one player's score in one table,
// kept in memory by the Idnet stand-in.
using System;
using System.Globalization;

public class Highscore {
	public long Score { get; private set; }
	public string Nickname { get; private set; }
	public string Pid { get; private set; }
	// The date shown in the leaderboard, e.g. "05 Mar 2025".
	public string RDate { get; private set; }
	public string Table { get; private set; }
	public DateTime Date { get; private set; }

	public Highscore(long score, string nickname, string pid, string table, DateTime date) {
		Score = score;
		Nickname = nickname;
		Pid = pid;
		Table = table;
		Date = date;
		RDate = date.ToString("dd MMM yyyy", CultureInfo.InvariantCulture);
	}
}
