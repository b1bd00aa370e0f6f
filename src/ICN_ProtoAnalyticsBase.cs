/*
 * Keeps one shared instance, created on the first read of Instance. It holds every session passed
 * to AddSession in arrival order and logs each one as a line with its score, finger count,
 * duration and both tap rates to one decimal place.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Records every finished run and logs a line of it.
/// </summary>
public class ICN_ProtoAnalyticsBase
{
    private static ICN_ProtoAnalyticsBase m_instance;

    public static ICN_ProtoAnalyticsBase Instance
    {
        get
        {
            if (m_instance == null) m_instance = new ICN_ProtoAnalyticsBase();
            return m_instance;
        }
    }

    public List<ICN_ProtoAnalyticsSession> Sessions = new List<ICN_ProtoAnalyticsSession>();

    public void AddSession(ICN_ProtoAnalyticsSession session)
    {
        Sessions.Add(session);
        Debug.Log("Session: score " + session.Score + ", fingers " + session.FingerCount + ", " + session.Duration.ToString("0.0") + " s, " + session.RateOfTaps.ToString("0.0") + " taps/min, " + session.NormalisedRateOfTaps.ToString("0.0") + " cycles/min");
    }
}
