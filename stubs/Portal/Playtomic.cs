// Stand-in for the Playtomic leaderboard API the portal SDK uses: the table name comes from the
// Idnet stand-in's current table; no network.
using System;

namespace Playtomic {
	public class PResponse {
		public bool success;

		public PResponse(bool success) {
			this.success = success;
		}
	}

	public static class LeaderboardsTable {
		// Answers at once with the table the Idnet stand-in currently shows.
		public static void GetTableName(Action<string, PResponse> callback) {
			callback(Idnet.I.LeaderboardTable, new PResponse(true));
		}
	}
}
