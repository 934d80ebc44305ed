namespace MDDAnalysisComponent.Properties
{
    /// <summary>
    /// User settings of the analysis engine (the settings class Visual Studio generates from a
    /// .settings file): worker stack size, hourglass window, automatic level decomposition load.
    /// </summary>
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// Stack size of the worker threads in MB; the recursive decision-diagram operations need
        /// more than the default.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("64")]
        public int MaxStackSizeInMB
        {
            get { return ((int)(this["MaxStackSizeInMB"])); }
            set { this["MaxStackSizeInMB"] = value; }
        }

        /// <summary>
        /// Whether Hourglass shows its window during long operations.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ShowHourglass
        {
            get { return ((bool)(this["ShowHourglass"])); }
            set { this["ShowHourglass"] = value; }
        }

        /// <summary>
        /// Whether a level decomposition file ("&lt;model&gt;.dcd") beside the model is loaded
        /// without asking.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool AutoLoadLevelDecompositionIfPossible
        {
            get { return ((bool)(this["AutoLoadLevelDecompositionIfPossible"])); }
            set { this["AutoLoadLevelDecompositionIfPossible"] = value; }
        }
    }
}
