/// <summary>
/// The figures of one finished run.
/// </summary>
public class ICN_ProtoAnalyticsSession
{
    public int Score;
    public int FingerCount;
    public float Duration;
    public float RateOfTaps;
    public float NormalisedRateOfTaps;
}
