/*
 * Exposes one shared ad client, fetched from the controller singleton on first access and
 * configured for editor testing from the native settings at that moment.
 */
using UnityEngine;
using SA.Common.Pattern;

public static class AndroidAdMob {

	private static GoogleMobileAdInterface _Client;
	public static GoogleMobileAdInterface Client {
		get {
			if(_Client == null) {
				_Client = AndroidAdMobController.Instance;
				_Client.InitEditorTesting(AndroidNativeSettings.Instance.Is_Ad_EditorTestingEnabled, AndroidNativeSettings.Instance.Ad_EditorFillRate);
			}

			return _Client;
		}
	}
}
