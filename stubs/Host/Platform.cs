// Stand-in for the phone's Xamarin.Forms platform: the services that Xamarin.Forms asks of
// it before Application and Device work, so that the app runs in a console program.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Host
{
    public class Platform : IPlatformServices, ISystemResourcesProvider
    {
        public static void Init()
        {
            Device.PlatformServices = new Platform();
            DependencyService.Register<ISystemResourcesProvider, Platform>();
        }

        public bool IsInvokeRequired => false;
        public string RuntimePlatform => Device.Android;
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        /// <summary>
        /// Runs the action at once on the calling thread, where a phone's platform queues it for
        /// its main thread.
        /// </summary>
        public void BeginInvokeOnMainThread(Action action) => action();
        public Ticker CreateTicker() => new NoTicker();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));
        public string GetMD5Hash(string input) => GetHash(input);
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size == NamedSize.Default ? 14 : 10 + 2 * (int)size;
        public Color GetNamedColor(string name) => Color.Default;
        /// <summary>
        /// Gives a null stream instead of downloading the address, as the phone's platform does.
        /// </summary>
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Task.FromResult<Stream>(null);
        public IIsolatedStorageFile GetUserStoreForApplication() => new Store();
        public void OpenUriAction(Uri uri) { }
        /// <summary>
        /// The callback is never called, where Device.StartTimer on a phone calls it at each
        /// interval until it returns false.
        /// </summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback) { }
        public void QuitApplication() { }
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(10, 10));
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();

        class NoTicker : Ticker
        {
            protected override void EnableTimer() { }
            protected override void DisableTimer() { }
        }

        // The application's storage: a folder in the temp directory.
        class Store : IIsolatedStorageFile
        {
            static readonly string root = Path.Combine(Path.GetTempPath(), "RENNEDEX");

            string Full(string path) => Path.Combine(root, path);
            public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));
            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }
    }

    // The phone's main thread: what an await hands back to it runs when RunUntil pumps it.
    public class MainThread : SynchronizationContext
    {
        readonly BlockingCollection<Action> posted = new BlockingCollection<Action>();

        public override void Post(SendOrPostCallback callback, object state) => posted.Add(() => callback(state));

        // Runs what is handed back, waiting for more (10 s at most each time) until done holds.
        public void RunUntil(Func<bool> done)
        {
            while (posted.TryTake(out Action action, done() ? 0 : 10000))
                action();
        }
    }
}
