using System;
using System.IO;
using System.Linq;
using CommonExtensions;
using Quoter;

namespace Quoter.Properties
{
    /// <summary>
    /// Per-user preferences kept in a JSON file under the roaming ApplicationData folder
    /// (Quoter\settings.json). Each getter passes the value to return when nothing is stored yet.
    /// </summary>
    public class QuoterSettings : SettingsBase  {

        /// <summary>
        /// Shared instance. Building it may copy values over from the old Settings store, so first
        /// touching this type can read that store.
        /// </summary>
        public static QuoterSettings Settings = new QuoterSettings();
        public QuoterSettings() : base(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Quoter", "settings.json")) {
            // A blank LastUser is treated as "not migrated yet". If the old LastUser was also
            // blank, the copy runs again on every start.
            if (string.IsNullOrWhiteSpace(LastUser))  CopyFromOldSettings();

        }

        /// <summary>
        /// Copies the values that existed in the old Settings store. SelectedTheme and
        /// LastHelpdeskCheck are not copied. Any exception is swallowed so startup goes on, and
        /// values assigned before the failure stay set.
        /// </summary>
        private void CopyFromOldSettings() {
            try {
                // LastUser is copied first, so if a later line throws, a non-blank LastUser still
                // stops the copy from running next start.
                LastUser = Quoter.Properties.Settings.Default.LastUser;
                PipelineDays = Quoter.Properties.Settings.Default.PipelineDays;
                PipelineMode = Quoter.Properties.Settings.Default.PipelineMode;
                UseProxyServer = Quoter.Properties.Settings.Default.UseProxyServer;
                ProxyServer = Quoter.Properties.Settings.Default.ProxyServer;
                ProxyPassword = Quoter.Properties.Settings.Default.ProxyPassword;
                ProxyPort = Quoter.Properties.Settings.Default.ProxyPort;
                ProxyUsername = Quoter.Properties.Settings.Default.ProxyUsername;
                Theme = Quoter.Properties.Settings.Default.Theme;
                TutorialRun = Quoter.Properties.Settings.Default.TutorialRun;
                UseAlternativeServer = Quoter.Properties.Settings.Default.UseAlternativeServer;
                AlternativeServer = Quoter.Properties.Settings.Default.AlternativeServer;
                ValidPassword = Quoter.Properties.Settings.Default.ValidPassword;
            }
            catch (Exception ) {
                // ignored
            }
        }

        public string LastUser {
            get => GetSetting<string>(null);
            set => SetSetting<string>(value);
        }

        public int PipelineDays {
            get => GetSetting<int>(60);
            set => SetSetting<int>(value);
        }

        public int PipelineMode {
            get => GetSetting<int>(0);
            set => SetSetting<int>(value);
        }

        public long ValidPassword {
            get => GetSetting<long>(0);
            set => SetSetting<long>(value);
        }

        public string Theme {
            get {
                var theme = GetSetting<string>("Fluent");
                // A blank stored value (not only a missing one) also falls back to "Fluent".
                if (string.IsNullOrWhiteSpace(theme))  theme = "Fluent";
                return theme;
            }
            set => SetSetting<string>(value);
        }

        /// <summary>
        /// Timestamp of when we last displayed the central integration sync error notification (UTC, round-trip "O").
        /// Prevents the notification showing more than once per day.
        /// </summary>
        public DateTime LastIntegrationErrorShown {
            // MinValue means the notification counts as never shown, so the first error always
            // displays.
            get => GetSetting<DateTime>(DateTime.MinValue);
            set => SetSetting<DateTime>(value);
        }

        /// <summary>
        /// JSON-serialised Fluent dashboard layout (docking panes + positions + visibility). Empty until the user
        /// has modified the layout at least once, or before the first write after a save.
        /// </summary>
        public string DashboardLayout {
            get {
                var s = GetSetting<string>(null);
                // Defensive size cap — dashboard layouts are small; a larger string means corruption or a heavily
                // customised setup we shouldn't trust to restore without review.
                if (s != null && s.Length > 4096) return string.Empty;
                // Null when never set. Only over-long values become empty.
                return s;
            }
            set => SetSetting<string>(value);
        }

        public bool TutorialRun {
            get => GetSetting<bool>();
            set => SetSetting<bool>(value);
        }

        public bool UseProxyServer {
            get => GetSetting<bool>();
            set => SetSetting<bool>(value);
        }

        public string ProxyServer {
            get => GetSetting<string>(null);
            set => SetSetting<string>(value);
        }

        public int ProxyPort {
            get => GetSetting<int>();
            set => SetSetting<int>(value);
        }

        public string ProxyUsername {
            get => GetSetting<string>(null);
            set => SetSetting<string>(value);
        }
        public string ProxyPassword {
            get => DeObfuscate(GetSetting<string>(null));
            set => SetSetting<string>(Obfuscate(value));
        }

        public bool UseAlternativeServer {
            get => GetSetting<bool>();
            set => SetSetting<bool>(value);
        }

        public string AlternativeServer {
            get => GetSetting<string>(null);
            set => SetSetting<string>(value);
        }

        /// <summary>
        /// Comma-separated list of alternative server IPs or hostnames.
        /// The client will round-robin through these when connecting.
        /// </summary>
        public string[] AlternativeServerList {
            // Never returns null. Empty entries are dropped but spaces are kept: "a,,b" gives
            // ["a","b"], while "a, b" gives ["a"," b"].
            get => GetSetting<string>(null)?
                       .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                   ?? Array.Empty<string>();
            // Null clears the setting. An entry containing a comma would come back as two entries.
            set => SetSetting<string>(value == null ? null : string.Join(",", value));
        }

        /// <summary>
        /// 0 = Image Grid, 1 = Detailed Grid. Persists the user's preferred product list view.
        /// </summary>
        public int ProductListViewMode {
            // Defaults to 1, the Detailed Grid.
            get => GetSetting<int>(1);
            set => SetSetting<int>(value);
        }

        /// <summary>
        /// 0 = Default, 1 = Alphabetical, 2 = Recently Used. Persists the user's preferred product tree sort order.
        /// </summary>
        public int ProductTreeSortMode {
            get => GetSetting<int>(0);
            set => SetSetting<int>(value);
        }

        /// <summary>
        /// The ID of the last news article the user viewed. Used to detect new articles.
        /// News only displays when the latest available article differs from this value.
        /// </summary>
        public long LastNewsArticle {
            get => GetSetting<long>(0);
            set => SetSetting<long>(value);
        }

        /// <summary>
        /// When true, the node reminder/global alert notifications are suppressed across quotes.
        /// </summary>
        public bool HideReminderNotifications {
            get => GetSetting<bool>(false);
            set => SetSetting<bool>(value);
        }

        /// <summary>
        /// When true, the reminder and global alert notification popups close automatically after a few seconds.
        /// </summary>
        public bool AutoCloseReminderNotifications {
            get => GetSetting<bool>(false);
            set => SetSetting<bool>(value);
        }

        /// <summary>
        /// When true, Quoter starts a localhost MCP server so that external agents can connect and run tools.
        /// </summary>
        public bool EnableMcpServer {
            get => GetSetting<bool>(false);
            set => SetSetting<bool>(value);
        }

        /// <summary>
        /// Filesystem path to a user-chosen Cookbook folder on OneDrive/SharePoint/etc.
        /// Empty for solo-only users.
        /// </summary>
        public string CookbookPath {
            get => GetSetting<string>(null);
            set => SetSetting<string>(value);
        }

        /// <summary>
        /// The port the MCP server successfully bound to last session, used as preferredStartPort
        /// so the client and Claude.json entry remain stable across restarts.
        /// </summary>
        public int? LastMcpServerPort {
            // Null when no port has been recorded yet.
            get => GetSetting<int?>(null);
            set => SetSetting<int?>(value);
        }

    }
}
