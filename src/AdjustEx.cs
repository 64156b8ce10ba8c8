/*
 * Chainable extensions that add partner parameters to an AdjustEvent, keyed by the AParam's name,
 * and return the same event; some overloads read from the shared AnalyticsManager.data dictionary.
 */
using UnityEngine;

public static class AdjustEx {
	public static com.adjust.sdk.AdjustEvent Add (this com.adjust.sdk.AdjustEvent self, AParam param ) {
		if (AnalyticsManager.data.ContainsKey (param)) {
			self.addPartnerParameter (param.ToString (), AnalyticsManager.data [param]);
		}
		return self;
	}

	public static com.adjust.sdk.AdjustEvent Add (this com.adjust.sdk.AdjustEvent self, AParam param, HParam value) {
		// Stores the value in AnalyticsManager.data before adding it, so later lookups by this
		// param find it.
		AnalyticsManager.data [param] = value.ToString ();
		self.addPartnerParameter (param.ToString (), value.ToString ());
		return self;
	}

	public static com.adjust.sdk.AdjustEvent Add (this com.adjust.sdk.AdjustEvent self, AParam param, string value) {
		self.addPartnerParameter (param.ToString (), value);
		return self;
	}

	public static com.adjust.sdk.AdjustEvent Add (this com.adjust.sdk.AdjustEvent self, AParam param, int value) {
		self.addPartnerParameter (param.ToString (), value.ToString ());
		return self;
	}

	/// <summary>
	/// Sends the value stored under the second param, not its name; nothing is added if that key is
	/// absent.
	/// </summary>
	public static com.adjust.sdk.AdjustEvent Add (this com.adjust.sdk.AdjustEvent self, AParam param, AParam value) {
		if (AnalyticsManager.data.ContainsKey (value)) {
			self.addPartnerParameter (param.ToString (), AnalyticsManager.data [value]);
		}
		return self;
	}
}
