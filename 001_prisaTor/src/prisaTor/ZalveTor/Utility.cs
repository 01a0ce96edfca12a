namespace prisaTor.ZalveTor
{
    internal static class Utility
    {
        /// <summary>
        /// a when the condition holds, else b.
        /// </summary>
        internal static T TernaryIf<T>(bool condition, T a, T b)
        {
            return condition ? a : b;
        }
    }
}
