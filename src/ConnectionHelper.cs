/*
 * Reports to a callback whether the device can reach the internet. The static Check starts a
 * coroutine on the registered instance, which first tests Unity's reachability flag and then
 * requests a web page with a timeout. Stage is updated at each step, so other code can read the
 * latest outcome.
 */
using System.Collections;
using UnityEngine;
using System;

public class ConnectionHelper : MonoBehaviour
{
	public ConnectionStage stage;

	/// <summary>
	/// Assigned in Awake, so Check must not run before an instance has awoken.
	/// </summary>
	public static ConnectionHelper instance;

	/// <summary>
	/// Seconds, summed from frame deltas, before DoConnected gives up.
	/// </summary>
	public float timeOut = 5;

	public string noInternetNotice = "Check your internet connection...";

	void Awake ()
	{
		instance = this;
	}

	void Start ()
	{
	}

	public static void Check (Action<bool> result)
	{
		instance.StartCoroutine (instance.DoCheck (result));
	}

	public IEnumerator DoCheck (Action<bool> result)
	{
		stage = ConnectionStage.IsChecking;

		// Reachability only reports that a network interface is available, so the request below
		// confirms real access.
		if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork
		    || Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork) {
			yield return DoConnected (
				(bool isConnected) => {
					result (isConnected);
				});
		} else {
			Debug.LogError ("Not reachable...!");

			stage = ConnectionStage.IsDisconnected;
			result (false);
		}
	}

	public IEnumerator DoConnected (Action<bool> result)
	{
		WWW www = new WWW ("http://google.com");
		Debug.LogWarning ("Checking network...");

		stage = ConnectionStage.IsChecking;

		var elapsedTime = 0f;
		// Elapsed time grows by Time.deltaTime each frame; for example, a 5 second timeout at 60
		// fps is about 300 frames.
		while (!www.isDone && www.error == null) {
			elapsedTime += Time.deltaTime;

			if (elapsedTime >= timeOut) {
				stage = ConnectionStage.TimeOut;

				Debug.LogWarning (string.Format ("ConnectionStage: {0}", stage.ToString ()));

				result (false);

				www.Dispose ();
				// After a timeout the callback has already run once with false, and the checks
				// below are skipped.
				yield break;
			}

			yield return null;
		}

		if (www.isDone && !string.IsNullOrEmpty (www.error)) {
			stage = ConnectionStage.IsDisconnected;

			Debug.LogWarning (string.Format ("ConnectionStage: {0} {1}", stage.ToString (), www.error));

			result (false);
		} else {
			stage = ConnectionStage.IsConnected;

			Debug.LogWarning (string.Format ("ConnectionStage: {0}", stage.ToString ()));

			result (true);
		}
		www.Dispose ();
	}
}
