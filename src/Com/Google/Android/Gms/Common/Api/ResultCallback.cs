/*
 * Generic callback interface that is handed a finished result of type R.
 */
namespace Com.Google.Android.Gms.Common.Api {

	public interface ResultCallback<R> where R : Result {
		void onResult(R result);
	}
}
