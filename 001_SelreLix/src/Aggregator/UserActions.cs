/*
 * Gives each user action a fixed integer code from 0 to 6, so the numbers stay the same if the
 * entries are reordered.
 */
#pragma warning disable 1591

namespace SelreLix.Aggregator
{
    public enum UserActions
    {
        CLIPPED = 0,
        UNCLIPPED = 1,
        FLAGGED = 2,
        EMAILED = 3,
        POST_TO_WEBLOG = 4,
        TAG = 5,
        VIEW = 6
    }
}

#pragma warning restore 1591
