// Stand-in for the Windows Runtime's Windows.System launcher on Linux: URIs are handed to xdg-open
// (stubs/bin/xdg-open logs them), and the People app answers for the ms-people scheme.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Windows.System
{
    public enum LaunchQuerySupportType
    {
        Uri,
        UriForResults,
    }

    public enum LaunchQuerySupportStatus
    {
        Available,
        AppNotInstalled,
        AppUnavailable,
        NotSupported,
        Unknown,
    }

    public class LauncherOptions
    {
        public string TargetApplicationPackageFamilyName { get; set; }
    }

    public class AppInfo
    {
        public string PackageFamilyName { get; internal set; }
    }

    public static class Launcher
    {
        const string PeopleApp = "Microsoft.People_8wekyb3d8bbwe";

        public static Task<IReadOnlyList<AppInfo>> FindUriSchemeHandlersAsync(string scheme)
        {
            IReadOnlyList<AppInfo> handlers = scheme == "ms-people" ? new[] { new AppInfo { PackageFamilyName = PeopleApp } } : new AppInfo[0];
            return Task.FromResult(handlers);
        }

        /// <summary>
        /// The options are ignored here, so TargetApplicationPackageFamilyName picks no app, while
        /// Windows launches the named package.
        /// </summary>
        public static Task<bool> LaunchUriAsync(Uri uri, LauncherOptions options)
        {
            return Task.Run(() =>
            {
                try
                {
                    using (var p = Process.Start(new ProcessStartInfo("xdg-open", "\"" + uri.OriginalString.Replace("\"", "\\\"") + "\"") { UseShellExecute = false }))
                    {
                        p.WaitForExit();
                        return p.ExitCode == 0;
                    }
                }
                catch (Exception)
                {
                    return false;
                }
            });
        }

        public static async Task<LaunchQuerySupportStatus> QueryUriSupportAsync(Uri uri, LaunchQuerySupportType type)
        {
            // The type argument is ignored, so the answer depends on the scheme alone.
            var handlers = await FindUriSchemeHandlersAsync(uri.Scheme);
            return handlers.Count > 0 ? LaunchQuerySupportStatus.Available : LaunchQuerySupportStatus.NotSupported;
        }
    }
}
