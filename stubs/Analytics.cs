// Stand-ins for the analytics services (GTGAiOSBinding, GT_AnalyticsService): events are printed
// instead of sent. No network.
using System;

public static class GTGAiOSBinding
{
    public static void Initialise()
    {
        Console.WriteLine("Analytics: initialised");
    }
}

public static class GT_AnalyticsService
{
    public static void BeginSession()
    {
        Console.WriteLine("Analytics: session begun");
    }

    public static void TrackAnalyticsEvent(string category, string action, string label, int value)
    {
        Console.WriteLine("Analytics: " + category + " / " + action + " = " + value);
    }
}
