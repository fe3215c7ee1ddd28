// Stand-in for the sign-in and leaderboard SDK (GooglePlayGames). No server: sign-in succeeds for one
// local player, ReportScore keeps the best score per board and answers true, and the leaderboard UI
// logs the board and its scores.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames.BasicApi
{
	public struct PlayGamesClientConfiguration
	{
		public class Builder
		{
			public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration();
		}
	}
}

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform, ILocalUser
	{
		public static bool DebugLogEnabled;
		public static PlayGamesPlatform Instance { get; private set; }

		readonly Dictionary<string, long> bestScores = new Dictionary<string, long>();

		public static void InitializeInstance(PlayGamesClientConfiguration configuration)
		{
			if (Instance == null)
				Instance = new PlayGamesPlatform();
		}

		/// <summary>Makes it Social's active platform.</summary>
		public static PlayGamesPlatform Activate()
		{
			InitializeInstance(new PlayGamesClientConfiguration());
			Social.Active = Instance;
			return Instance;
		}

		public ILocalUser localUser => this;

		public void Authenticate(Action<bool> callback)
		{
			Engine.Answer(() =>
			{
				Debug.Log("Play Games: signed in as the local player");
				callback(true);
			});
		}

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			Engine.Answer(() =>
			{
				if (!bestScores.TryGetValue(board, out long best) || score > best)
					bestScores[board] = score;
				Debug.Log("Play Games: score " + score + " reported to " + board);
				callback(true);
			});
		}

		public void ShowLeaderboardUI(string board)
		{
			Debug.Log("Play Games: leaderboard " + board + ": " + (bestScores.TryGetValue(board, out long best) ? "local player " + best : "no scores"));
		}
	}
}
