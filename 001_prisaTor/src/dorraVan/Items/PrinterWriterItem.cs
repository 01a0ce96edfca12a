namespace dorraVan.Items
{
    /// <summary>
    /// The hook run at the start of instance constructors.
    /// </summary>
    internal static class PrinterWriterItem
    {
        /// <summary>
        /// There is nothing to do per instance.
        /// </summary>
        internal static void CloneCallback()
        {
        }
    }
}
