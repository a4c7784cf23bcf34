namespace TorroTro
{
    /// <summary>
    /// Container for customizing the way an installer is being executed
    /// </summary>
    public class InstallOptions
    {
        private readonly string _options;
        private const string _quietFlag = "/q";
        private const string _noRestartFlag = "/norestart";
        private const string _installedByUpdaterVariable = "SOLVOFEN_INSTALLED_BY_UPDATER=1";

        /// <summary>
        /// Create completely customized options for installing products
        /// </summary>
        public static InstallOptions Custom(params string[] options)
        {
            return new InstallOptions(options);
        }

        /// <summary>
        /// Appends new options to an existing InstallOptions instance
        /// </summary>
        public static InstallOptions AppendOptions(InstallOptions options, params string[] newOptions)
        {
            return new InstallOptions(options.ToString(), string.Join(" ", newOptions));
        }

        private InstallOptions(params string[] options)
        {
            _options = string.Join(" ", options);
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            return _options;
        }

        /// <summary>
        /// A regular install options for downloaded products
        /// </summary>
        public static InstallOptions None { get; } = new InstallOptions();

        /// <summary>
        /// Installs product without showing prompts.
        /// </summary>
        public static InstallOptions Quiet { get; } = new InstallOptions(_quietFlag, _noRestartFlag, _installedByUpdaterVariable);

        /// <summary>
        /// Installs the products normally showing prompts
        /// </summary>
        public static InstallOptions Interactive { get; } = new InstallOptions(_noRestartFlag, _installedByUpdaterVariable);
    }
}
