/*
 * Keeps one persistent object whose SendEvent forwards each analytics event to the UnityEvent's
 * listeners. Instance stays unset until Start runs.
 */
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class MyAnalyticsEvent : UnityEvent<AnalyticsEvent> {
	
}

public class AnalyticsSender : MonoBehaviour
{
	[System.NonSerialized]
	public static AnalyticsSender Instance;

	public MyAnalyticsEvent analyticsEvent;
	
	public virtual void Start() {
		AnalyticsSender.Instance = this;
		Object.DontDestroyOnLoad(this.gameObject);
	}
	
	public virtual void SendEvent(AnalyticsEvent @event) {
		this.analyticsEvent.Invoke(@event);
	}
}
