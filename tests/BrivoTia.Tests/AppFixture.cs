using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using ConsoleHost;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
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
        public int SmtpPort { get; }
        public string DataDir { get; }
        private Microsoft.AspNetCore.Builder.WebApplication _backend;

        public AppFixture()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Url = $"http://127.0.0.1:{port}";
            listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            SmtpPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            DataDir = Path.Combine(Path.GetTempPath(), "brivotia-tests-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(DataDir, "user"));
            Environment.SetEnvironmentVariable("BRIVOTIA_API_SERVER", Url + "/persist/");
            Environment.SetEnvironmentVariable("BRIVOTIA_WEBSERVICE", Url + "/wp-json/");
            Environment.SetEnvironmentVariable("BRIVOTIA_WOOSERVICE", Url + "/wp-json/wc/v3/");
            Seed(Path.Combine(DataDir, "backend", "shop"));
            _backend = Backend.Program.Start(Url, Path.Combine(DataDir, "backend"), SmtpPort);

            ConsolePlatform.Init();
            MessagingCenter.Subscribe<Exception>(this, "Error", e => Errors.Add(e));
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (p, a) =>
            {
                Alerts.Add(a.Title + ": " + a.Message);
                a.SetResult(true);
            });
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (p, a) => a.SetResult(Choices.Count > 0 ? Choices.Dequeue() : a.Cancel));
            MessagingCenter.Subscribe<Page, PromptArguments>(this, Page.PromptSignalName, (p, a) => a.SetResult(Choices.Count > 0 ? Choices.Dequeue() : null));
            Application = new App();
            Assert.True(Loop.RunUntil(() => AppManager.Fornitori?.LoadComplete == true && AppManager.Impostazioni.LoadComplete && AppManager.AllBrand?.Count > 0
                && AppManager.DDTUscita.LoadComplete && AppManager.Magazzino.LoadComplete && AppManager.Prodotti.LoadComplete));
            Program.Sync(Application);
        }

        public App Application { get; }

        /// <summary>
        /// The shop as a person seeds it: categories, attributes with terms (sizes are attribute
        /// 15), twelve brands, a customer and four orders, two of them being processed
        /// (one of these a guest's).
        /// </summary>
        private static void Seed(string shop)
        {
            Directory.CreateDirectory(shop);
            File.WriteAllText(Path.Combine(shop, "categories.json"), @"[{""id"":1,""name"":""Abbigliamento"",""slug"":""abbigliamento"",""parent"":0},
                {""id"":2,""name"":""Maglie"",""slug"":""maglie"",""parent"":1}]");
            File.WriteAllText(Path.Combine(shop, "attributes.json"), @"[{""id"":15,""name"":""Taglia""},{""id"":40,""name"":""Materiale""}]");
            File.WriteAllText(Path.Combine(shop, "terms.json"), @"[{""id"":1,""attribute_id"":15,""name"":""S""},{""id"":2,""attribute_id"":15,""name"":""M""},
                {""id"":3,""attribute_id"":15,""name"":""L""},{""id"":4,""attribute_id"":40,""name"":""Cotone""}]");
            File.WriteAllText(Path.Combine(shop, "product_brand.json"), new Newtonsoft.Json.Linq.JArray(Enumerable.Range(1, 12)
                .Select(i => new Newtonsoft.Json.Linq.JObject { ["id"] = i, ["name"] = i == 1 ? "Nova" : "Marca " + i })).ToString());
            File.WriteAllText(Path.Combine(shop, "customers.json"), @"[{""id"":7,""first_name"":""Anna"",""last_name"":""Verdi""}]");
            File.WriteAllText(Path.Combine(shop, "orders.json"), @"[
                {""id"":100,""number"":""100"",""status"":""processing"",""customer_id"":7,""date_created"":""2026-12-01T10:00:00"",""date_modified"":""2026-12-01T10:00:00"",""total"":""25.00""},
                {""id"":101,""number"":""101"",""status"":""processing"",""customer_id"":0,""date_created"":""2026-12-02T11:00:00"",""date_modified"":""2026-12-02T11:00:00"",""total"":""12.50""},
                {""id"":102,""number"":""102"",""status"":""completed"",""customer_id"":7,""date_created"":""2026-11-20T09:00:00"",""date_modified"":""2026-11-22T09:00:00"",""total"":""40.00""},
                {""id"":103,""number"":""103"",""status"":""on-hold"",""customer_id"":0,""date_created"":""2026-11-25T09:00:00"",""date_modified"":""2026-11-25T09:00:00"",""total"":""8.00""}]");
        }

        /// <summary>
        /// Stops the backend, runs the action, and starts it again on the same address and data.
        /// </summary>
        public void WithBackendDown(Action action)
        {
            // Off the loop's thread: the server's own awaits must not wait for the loop.
            Task.Run(() => _backend.StopAsync()).Wait();
            try
            {
                action();
            }
            finally
            {
                _backend = Task.Run(() => Backend.Program.Start(Url, Path.Combine(DataDir, "backend"), SmtpPort)).Result;
            }
        }

        /// <summary>
        /// The shop's answer to a GET of a WooCommerce route, e.g. "products/12".
        /// </summary>
        public Newtonsoft.Json.Linq.JToken Shop(string route)
        {
            using (var http = new System.Net.Http.HttpClient())
                return Newtonsoft.Json.Linq.JToken.Parse(http.GetStringAsync(Url + "/wp-json/wc/v3/" + route).GetAwaiter().GetResult());
        }

        /// <summary>
        /// The "Error" messages the app sent; alerts shown (each accepted); the answers that the
        /// next action sheets and prompts get.
        /// </summary>
        public static List<Exception> Errors { get; } = new List<Exception>();
        public static List<string> Alerts { get; } = new List<string>();
        public static Queue<string> Choices { get; } = new Queue<string>();

        /// <summary>
        /// The page on top, after the loop has run and the host has shown it.
        /// </summary>
        public Page Current
        {
            get
            {
                Loop.RunUntilIdle(200);
                Program.Sync(Application);
                Loop.RunUntilIdle(200);
                return Program.Current(Application);
            }
        }

        /// <summary>
        /// Goes back to the main page, presses the buttons named in turn, and gives the page
        /// then on top.
        /// </summary>
        public T Open<T>(params string[] taps) where T : Page
        {
            Application.MainPage.Navigation.PopToRootAsync();
            Assert.IsType<MainPage>(Current);
            foreach (var tap in taps)
                Tap(tap);
            return Assert.IsAssignableFrom<T>(Current);
        }

        /// <summary>
        /// Presses the button or toolbar item with that text on the page on top.
        /// </summary>
        public void Tap(string text)
        {
            var page = Current;
            var item = page.ToolbarItems.Concat((page.Parent as TabbedPage)?.ToolbarItems ?? new List<ToolbarItem>()).FirstOrDefault(t => t.Text == text);
            if (item != null)
                ((IMenuItemController)item).Activate();
            else
                ((IButtonController)Find<Button>(page, b => b.Text == text)).SendClicked();
        }

        /// <summary>
        /// The row that the page's list shows for item, made from the list's template as the
        /// host makes it.
        /// </summary>
        public static View Row(Page page, object item)
        {
            var list = (Element)Find<ListView>(page, l => true) ?? Find<ItemsView>(page, l => true);
            var content = (Element)(list is ListView lv ? lv.ItemTemplate : ((ItemsView)list).ItemTemplate).CreateContent();
            content.Parent = list;
            content.BindingContext = item;
            return (content as ViewCell)?.View ?? (View)content;
        }

        public static T Find<T>(Element root, Func<T, bool> match) where T : Element
        {
            if (root is T t && match(t))
                return t;
            foreach (var child in ((IElementController)root).LogicalChildren)
                if (Find(child, match) is T found)
                    return found;
            return null;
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
            WaitFor<T>("Post" + message, () => MessagingCenter.Send(item, message), o => o == item);
        }

        /// <summary>
        /// Does the action, then runs the loop until message arrives (with a sender that match
        /// accepts, when given).
        /// </summary>
        public static void WaitFor<T>(string message, Action action, Func<T, bool> match = null) where T : class
        {
            bool done = false;
            var token = new object();
            MessagingCenter.Subscribe<T>(token, message, o => done = done || match == null || match(o));
            action();
            Assert.True(Loop.RunUntil(() => done), message + " timed out");
            MessagingCenter.Unsubscribe<T>(token, message);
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
            Task.Run(() => _backend.StopAsync()).Wait();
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
