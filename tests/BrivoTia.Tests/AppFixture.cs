using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using ConsoleHost;
using Xamarin.Forms;
using Xunit;

namespace BrivoTia.Tests
{
    /// <summary>
    /// The backend stand-in on a loopback port with a fresh data folder, the app's settings
    /// pointing at it, and Xamarin.Forms on the console host's platform; then the app's own Init.
    /// </summary>
    public class AppFixture : IDisposable
    {
        public string Url { get; }
        public string DataDir { get; }
        private readonly Microsoft.AspNetCore.Builder.WebApplication _backend;

        public AppFixture()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Url = $"http://127.0.0.1:{port}";
            DataDir = Path.Combine(Path.GetTempPath(), "brivotia-tests-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(DataDir, "user"));
            Environment.SetEnvironmentVariable("BRIVOTIA_API_SERVER", Url + "/persist/");
            Environment.SetEnvironmentVariable("BRIVOTIA_WEBSERVICE", Url + "/wp-json/");
            Environment.SetEnvironmentVariable("BRIVOTIA_WOOSERVICE", Url + "/wp-json/wc/v3/");
            _backend = Backend.Program.Start(Url, Path.Combine(DataDir, "backend"));

            ConsolePlatform.Init();
            MessagingCenter.Subscribe<Exception>(this, "Error", e => Console.WriteLine("Error: " + e));
            AppManager.UiContext = TaskScheduler.FromCurrentSynchronizationContext();
            AppManager.Init(true);
            Assert.True(Loop.RunUntil(() => AppManager.Fornitori.LoadComplete && AppManager.Impostazioni.LoadComplete && AppManager.DDTUscita.LoadComplete));
        }

        public static MainLoop Loop => ConsolePlatform.Loop;

        /// <summary>
        /// Runs the loop on the calling thread until the task ends, and gives its result.
        /// </summary>
        public static T Wait<T>(Task<T> task)
        {
            Assert.True(Loop.RunUntil(() => task.IsCompleted), "timed out");
            return task.GetAwaiter().GetResult();
        }

        /// <summary>
        /// Sends item under message and runs the loop until the view model's PostMessage arrives.
        /// </summary>
        public static void SendAndWait<T>(T item, string message) where T : class
        {
            bool done = false;
            var token = new object();
            MessagingCenter.Subscribe<T>(token, "Post" + message, o => done = done || o == item);
            MessagingCenter.Send(item, message);
            Assert.True(Loop.RunUntil(() => done), message + " timed out");
            MessagingCenter.Unsubscribe<T>(token, "Post" + message);
        }

        /// <summary>
        /// Stops a view model made by a test from handling the Add, Edit and Delete messages.
        /// </summary>
        public static void Detach<T>(object viewModel, string name) where T : class
        {
            foreach (var op in new[] { "Add", "Edit", "Delete" })
                MessagingCenter.Unsubscribe<T>(viewModel, op + name);
        }

        public void Dispose()
        {
            _backend.StopAsync().GetAwaiter().GetResult();
            try { Directory.Delete(DataDir, true); } catch (IOException) { }
        }
    }

    [CollectionDefinition("App")]
    public class AppCollection : ICollectionFixture<AppFixture> { }

    /// <summary>
    /// Tests in the App collection share one app and run one at a time; each starts with
    /// Loop.Attach(), so that its thread is the app's main thread.
    /// </summary>
    [Collection("App")]
    public abstract class AppTest
    {
        protected AppFixture App { get; }
        protected static MainLoop Loop => ConsolePlatform.Loop;

        protected AppTest(AppFixture app)
        {
            App = app;
        }
    }
}
