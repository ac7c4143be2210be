using System.Net;
using Microsoft.Phone.Emulation;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Soccer_News.Tests;

// The news sites on this machine, reached through the proxy setting, so no download leaves it.
static class Sites
{
    static readonly int Feeds = NewsSites.Server.Start(Path.Combine(AppContext.BaseDirectory, "feeds"), 0);

    // Makes this thread the phone's UI thread, with the app's downloads served from the folder.
    public static void Serve(string folder = null)
    {
        var port = folder == null ? Feeds : NewsSites.Server.Start(folder, 0);
        WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + port);
        Phone.Start();
    }
}
