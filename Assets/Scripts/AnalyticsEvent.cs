using System.Collections.Generic;

// A named analytics event with its parameters, handed to AnalyticsSender.SendEvent.
public class AnalyticsEvent
{
	public string name;
	public Dictionary<string, object> parameters = new Dictionary<string, object>();

	public AnalyticsEvent(string name) {
		this.name = name;
	}

	/// <summary>
	/// Adding an existing key overwrites its value.
	/// </summary>
	public virtual void Add(string key, object value) {
		parameters[key] = value;
	}
}
