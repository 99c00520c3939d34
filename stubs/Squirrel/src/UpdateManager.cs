// Stand-in for Squirrel (Squirrel.Windows): UpdateManager(urlOrPath).UpdateApp(), handed on to
// Velopack, which checks the update location, downloads the newest release and applies it when
// the program exits.
using System;
using System.Threading.Tasks;

namespace Squirrel
{
    /// <summary>The release an update brought in.</summary>
    public class ReleaseEntry
    {
        public ReleaseEntry(string packageId, string version, string filename)
        {
            this.PackageId = packageId;
            this.Version = version;
            this.Filename = filename;
        }

        public string PackageId { get; }
        public string Version { get; }
        public string Filename { get; }
    }

    public sealed class UpdateManager : IDisposable
    {
        private readonly Velopack.UpdateManager manager;

        public UpdateManager(string urlOrPath)
        {
            this.manager = new Velopack.UpdateManager(urlOrPath);
        }

        /// <summary>
        /// Downloads the newest release and has it applied when the program exits. Returns null when
        /// the program is up to date.
        /// </summary>
        public async Task<ReleaseEntry> UpdateApp(Action<int> progress = null)
        {
            var update = await this.manager.CheckForUpdatesAsync().ConfigureAwait(false);
            if (update == null)
            {
                return null;
            }
            await this.manager.DownloadUpdatesAsync(update, progress).ConfigureAwait(false);
            var release = update.TargetFullRelease;
            this.manager.WaitExitThenApplyUpdates(release, true, false);
            return new ReleaseEntry(release.PackageId, release.Version.ToString(), release.FileName);
        }

        public void Dispose()
        {
        }
    }
}
