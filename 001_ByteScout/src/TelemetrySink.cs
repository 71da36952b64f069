/// <summary>
/// Where the licence code records usage events (once a process, for metered licences). The events
/// go to the trace listeners of the process; no report is sent anywhere.
/// </summary>
internal static class TelemetrySink
{
	internal static void Track(string eventName)
	{
		System.Diagnostics.Trace.TraceInformation(eventName);
	}
}
