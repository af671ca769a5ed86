/*
 * Static settings groups marked for the dev variable system, holding default values for duel and
 * campaign options.
 */
using Melvezo;

namespace ZenviRen
{
    [DevVariableGroup]
    public static class DuelOptions
    {
        public static bool EnableAI;
        public static float WaitTimeRatio = 1f;
    }

    [DevVariableGroup]
    public static class CampaignOptions
    {
        public static float StartStageDelay = 0.5f;
    }
}
