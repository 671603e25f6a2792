/*
 * Looks up a language token and returns null, rather than the raw token, when the lookup fails, so
 * callers can fall back with ??.
 */
using RoR2;

namespace StageTracker.Util
{
    public static class Lang
    {
        public static string TryGet(string token)
        {
            if (string.IsNullOrEmpty(token))
            {
                return null;
            }
            string resolved = Language.GetString(token);
            // An unresolved token comes back as itself, and that counts as a miss here.
            if (string.IsNullOrEmpty(resolved) || resolved == token)
            {
                return null;
            }
            return resolved;
        }
    }
}
