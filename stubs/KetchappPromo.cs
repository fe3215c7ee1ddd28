// Stand-in for the cross-promotion SDK: each call logs, and whether the square shows is kept.
public static class KetchappPromo
{
	public static bool squareShowing;

	public static void RequestKetchappPromo() => UnityEngine.Debug.Log("Cross-promotion: requested");
	public static void FetchKetchappSquare() => UnityEngine.Debug.Log("Cross-promotion: square fetched");

	public static void ShowKetchappSquare(float x, float y)
	{
		squareShowing = true;
		UnityEngine.Debug.Log("Cross-promotion: square shown at " + x + ", " + y);
	}

	public static void RemoveKetchappSquare()
	{
		squareShowing = false;
		UnityEngine.Debug.Log("Cross-promotion: square removed");
	}
}
