namespace dorraVan.Containers {
    public static class MappingList {
        /// <summary>
        /// Shared by all callers. ResetSnapThreshold brings it back to 100.
        /// </summary>
        static int snap_threshold = 100;
        public static void ResetSnapThreshold() {
            snap_threshold = 100;
        }
        /// <summary>
        /// The hook run by static constructors; there is nothing to do.
        /// </summary>
        public static void kLjw4iIsCLsZtxc4lksN0j() {
        }
    }
}
