/*
 * Interface that loads player statistics asynchronously through an API client, optionally forcing
 * a reload.
 */
using Com.Google.Android.Gms.Common.Api;

namespace Com.Google.Android.Gms.Games.Stats {

	public interface Stats {
		PendingResult<Stats_LoadPlayerStatsResult> loadPlayerStats(GoogleApiClient apiClient, bool forceReload);
	}
}
