// Stand-in for the Android Play services types (Com.Google.Android.Gms.Common.Api) that the Play Games
// Stats interfaces name: types only, as nothing calls a member.
namespace Com.Google.Android.Gms.Common.Api
{
	public class Status
	{
	}

	public interface PendingResult<R> where R : Result
	{
	}

	public class GoogleApiClient
	{
	}
}
