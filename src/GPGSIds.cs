/// <summary>
/// Constant id string for the score leaderboard, kept in one static class.
/// </summary>
public static class GPGSIds {
	public const string leaderboard_score = "LEADERBOARD_ID_PLACEHOLDER"; // score
}
