using UnityEngine;
using UnityEngine.Analytics;

/// <summary>
/// Static wrappers around Unity Analytics level events; the index is the position in the scene
/// controller's level list.
/// </summary>
public class CMyAnalytics : MonoBehaviour
{
    //__________________________________________________________________________
    public static void FireEventLevelStart(int LevelIndex)
    {
        // we inform Analytics that a level has started
        AnalyticsEvent.LevelStart(LevelIndex);
    }

    //__________________________________________________________________________
    public static void FireEventLevelCompleted(int LevelIndex)
    {
        // we inform Analytics that a level was completed
        AnalyticsEvent.LevelComplete(LevelIndex);
    }
}
