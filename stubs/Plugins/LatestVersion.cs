// Stand-in for Plugin.LatestVersion: there is no store here, so the installed version is the latest;
// opening the store only prints.
using System.Threading.Tasks;
using Jalvalia.Stubs;
using Plugin.LatestVersion.Abstractions;

namespace Plugin.LatestVersion.Abstractions
{
    public interface ILatestVersion
    {
        Task<bool> IsUsingLatestVersion();
        Task OpenAppInStore();
    }
}

namespace Plugin.LatestVersion
{
    public static class CrossLatestVersion
    {
        public static ILatestVersion Current { get; } = new InstalledIsLatest();
    }

    class InstalledIsLatest : ILatestVersion
    {
        public Task<bool> IsUsingLatestVersion() => Task.FromResult(true);

        public Task OpenAppInStore()
        {
            Prompt.Show("[store] open the app's page in the store");
            return Task.CompletedTask;
        }
    }
}
