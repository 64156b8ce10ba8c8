// Stand-in for the Adjust SDK: records and prints tracked events.
using System;
using System.Collections.Generic;
using System.Linq;

namespace com.adjust.sdk
{
	public class AdjustEvent
	{
		public string eventToken;
		public Dictionary<string, string> partnerParameters = new Dictionary<string, string>();
		public double? revenue;
		public string currency;

		public AdjustEvent(string eventToken)
		{
			this.eventToken = eventToken;
		}

		// A repeated key overwrites the earlier value, as the SDK does.
		public void addPartnerParameter(string key, string value)
		{
			partnerParameters[key] = value;
		}

		public void setRevenue(double amount, string currency)
		{
			revenue = amount;
			this.currency = currency;
		}
	}

	public class AdjustConfig
	{
		public string appToken;
		public AdjustEnvironment environment;

		public AdjustConfig(string appToken, AdjustEnvironment environment)
		{
			this.appToken = appToken;
			this.environment = environment;
		}

		/// <summary>
		/// This setter and the three after it have empty bodies, so the config keeps none of these
		/// settings, unlike the SDK's config, which stores each one.
		/// </summary>
		public void setLogLevel(AdjustLogLevel logLevel)
		{
		}

		public void setEventBufferingEnabled(bool enabled)
		{
		}

		public void setSendInBackground(bool enabled)
		{
		}

		public void setLaunchDeferredDeeplink(bool launch)
		{
		}
	}

	public static class Adjust
	{
		// Every event tracked so far, oldest first (tests read and clear it).
		public static readonly List<AdjustEvent> Tracked = new List<AdjustEvent>();

		public static void start(AdjustConfig config)
		{
			Console.WriteLine("[Adjust] start " + config.appToken + " (" + config.environment + ")");
		}

		public static void setEnabled(bool enabled)
		{
			Console.WriteLine("[Adjust] enabled " + enabled);
		}

		/// <summary>
		/// The event is kept and printed, not sent to Adjust's servers as the SDK does.
		/// </summary>
		public static void trackEvent(AdjustEvent adjustEvent)
		{
			Tracked.Add(adjustEvent);
			string parameters = string.Join(", ", adjustEvent.partnerParameters.Select(p => p.Key + "=" + p.Value));
			string revenue = adjustEvent.revenue.HasValue ? " revenue " + adjustEvent.revenue + " " + adjustEvent.currency : "";
			Console.WriteLine("[Adjust] event " + adjustEvent.eventToken + " {" + parameters + "}" + revenue);
		}
	}

	public static class AdjustAndroid
	{
		public static void OnPause()
		{
			Console.WriteLine("[Adjust] pause");
		}

		public static void OnResume()
		{
			Console.WriteLine("[Adjust] resume");
		}
	}
}
