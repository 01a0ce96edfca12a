using System.Globalization;

namespace prisaTor.Serialization
{
    /// <summary>
    /// The hidden strings and the start-up hooks. Hidden strings are kept as their ids: no table is
    /// held and nothing is decoded.
    /// </summary>
    internal static class WrapperAdapterDeSerializer
    {
        /// <summary>
        /// The text of hidden string id, which is the id's digits, so 3736 gives "3736".
        /// </summary>
        internal static string VisitAuthentication(int id)
        {
            return id.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Run by the static constructors before anything else; there is nothing to prepare.
        /// </summary>
        internal static void PopAuthentication()
        {
        }
    }
}
