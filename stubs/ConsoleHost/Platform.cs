// Part of the console host that stands in for the app's UWP head: the platform services
// Xamarin.Forms needs (main-thread dispatch on the host's own loop, timers, named sizes, system
// resources). No renderer: pages are not drawn, the host prints them as text.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ConsoleHost
{
    /// <summary>
    /// The host's main thread: work posted to it runs in order on the thread that runs the loop.
    /// An exception thrown by a piece of work is printed and the loop goes on.
    /// </summary>
    public class MainLoop : SynchronizationContext
    {
        private readonly BlockingCollection<(SendOrPostCallback, object)> _queue = new BlockingCollection<(SendOrPostCallback, object)>();
        public int ThreadId { get; private set; }

        /// <summary>
        /// The exceptions thrown by work on the loop, in order.
        /// </summary>
        public List<Exception> Errors { get; } = new List<Exception>();

        /// <summary>
        /// Makes the calling thread the loop's thread.
        /// </summary>
        public void Attach()
        {
            ThreadId = Environment.CurrentManagedThreadId;
            SetSynchronizationContext(this);
        }

        public override void Post(SendOrPostCallback d, object state) => _queue.Add((d, state));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Environment.CurrentManagedThreadId == ThreadId)
            {
                d(state);
                return;
            }
            using (var done = new ManualResetEventSlim())
            {
                Post(s => { try { d(s); } finally { done.Set(); } }, state);
                done.Wait();
            }
        }

        /// <summary>
        /// Runs the next piece of work, waiting up to timeoutMs for one; false when none came.
        /// </summary>
        public bool RunOne(int timeoutMs)
        {
            if (!_queue.TryTake(out var work, timeoutMs))
                return false;
            try
            {
                work.Item1(work.Item2);
            }
            catch (Exception ee)
            {
                Errors.Add(ee);
                Console.WriteLine("Eccezione: " + ee);
            }
            return true;
        }

        /// <summary>
        /// Runs work until none arrives for idleMs.
        /// </summary>
        public void RunUntilIdle(int idleMs = 300)
        {
            while (RunOne(idleMs)) { }
        }

        /// <summary>
        /// Runs work until the condition holds; false if it still does not after timeoutMs.
        /// </summary>
        public bool RunUntil(Func<bool> condition, int timeoutMs = 20000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (!condition())
            {
                if (DateTime.UtcNow > end)
                    return false;
                RunOne(20);
            }
            return true;
        }
    }

    public class ConsolePlatform : IPlatformServices
    {
        public static MainLoop Loop { get; } = new MainLoop();

        /// <summary>
        /// Sets Xamarin.Forms going on this host, with the calling thread as the main thread.
        /// </summary>
        public static void Init()
        {
            // The app is written for an Italian desktop: amounts are shown in euro and typed
            // with a decimal comma.
            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = System.Globalization.CultureInfo.DefaultThreadCurrentUICulture =
                System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.CurrentUICulture = new System.Globalization.CultureInfo("it-IT");
            Loop.Attach();
            Device.PlatformServices = new ConsolePlatform();
            Device.Info = new ConsoleDeviceInfo();
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
        }

        public bool IsInvokeRequired => Environment.CurrentManagedThreadId != Loop.ThreadId;
        public string RuntimePlatform => Device.UWP;
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => Loop.Post(_ => action(), null);
        public Ticker CreateTicker() => new LoopTicker();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => GetMD5Hash(input);
        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();
        public Color GetNamedColor(string name) => Color.Default;
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(0, 0));
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new HttpClient().GetStreamAsync(uri, cancellationToken);
        public IIsolatedStorageFile GetUserStoreForApplication() => new CacheFolder();
        public void OpenUriAction(Uri uri) => Console.WriteLine("Apri: " + uri);
        public void QuitApplication() => Environment.Exit(0);

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: case NamedSize.Caption: return 12;
                case NamedSize.Medium: return 16;
                case NamedSize.Large: case NamedSize.Subtitle: return 20;
                case NamedSize.Header: case NamedSize.Title: return 24;
                default: return 14;
            }
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => Loop.Post(__ =>
            {
                if (!callback())
                    timer.Dispose();
            }, null), null, interval, interval);
        }

        private class LoopTicker : Ticker
        {
            private Timer _timer;
            protected override void EnableTimer() => _timer = new Timer(_ => Loop.Post(__ => SendSignals(), null), null, 16, 16);
            protected override void DisableTimer() => _timer?.Dispose();
        }

        /// <summary>
        /// The app's storage (Xamarin.Forms keeps its image cache there): a folder under the
        /// temporary one.
        /// </summary>
        private class CacheFolder : IIsolatedStorageFile
        {
            private static readonly string Root = Path.Combine(Path.GetTempPath(), "brivotia-cache");
            private static string Full(string path) => Path.Combine(Root, path);

            public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));
            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
                Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }

        private class ConsoleDeviceInfo : DeviceInfo
        {
            public override Size PixelScreenSize => new Size(1280, 800);
            public override Size ScaledScreenSize => PixelScreenSize;
            public override double ScalingFactor => 1;
        }

        private class SystemResources : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }
    }
}
