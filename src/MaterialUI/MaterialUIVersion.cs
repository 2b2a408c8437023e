namespace MaterialUI
{
    /// <summary>
    /// Contains a string constant that indicates the MaterialUI current version
    /// </summary>
    public static class MaterialUIVersion
    {
        /// <summary>
        /// The current version of the MaterialUI
        /// </summary>
        public const string currentVersion = "1.1.3";
    }
}
