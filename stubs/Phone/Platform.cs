// Stand-in for the phone's Forms platform (on Android, Xamarin.Forms.Platform.Android): the main-thread queue with its
// SynchronizationContext, Device.PlatformServices, Device.Info and the system resources, for a console program.
using System;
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

namespace Phone
{
    /// <summary>The phone's main thread: the console's first thread runs the actions posted here, one at a time.</summary>
    public static class MainQueue
    {
        static readonly Queue<Action> _actions = new Queue<Action>();
        static readonly AutoResetEvent _signal = new AutoResetEvent(false);
        static int _mainThreadId;

        public static SynchronizationContext Context { get; } = new MainContext();

        public static bool IsMainThread => Thread.CurrentThread.ManagedThreadId == _mainThreadId;

        /// <summary>Makes the calling thread the main thread.</summary>
        public static void Attach()
        {
            _mainThreadId = Thread.CurrentThread.ManagedThreadId;
            SynchronizationContext.SetSynchronizationContext(Context);
        }

        public static void Post(Action action)
        {
            lock (_actions)
                _actions.Enqueue(action);
            _signal.Set();
        }

        /// <summary>Wakes a wait in RunUntil (new input has come).</summary>
        public static void Wake() => _signal.Set();

        public static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("! " + ex);
            }
        }

        /// <summary>
        /// Runs posted actions until the queue has been empty for <paramref name="quiet"/>, or until
        /// <paramref name="stop"/> holds (checked whenever the queue is empty), or for at most <paramref name="limit"/>.
        /// While <paramref name="busy"/> holds, an empty queue does not count as quiet.
        /// </summary>
        public static void RunUntil(TimeSpan quiet, Func<bool> stop = null, TimeSpan? limit = null, Func<bool> busy = null)
        {
            var started = DateTime.UtcNow;
            var lastWork = DateTime.UtcNow;
            while (true)
            {
                Action next = null;
                lock (_actions)
                    if (_actions.Count > 0)
                        next = _actions.Dequeue();
                if (next != null)
                {
                    Run(next);
                    lastWork = DateTime.UtcNow;
                    continue;
                }
                if (stop != null && stop())
                    return;
                var now = DateTime.UtcNow;
                if (limit.HasValue && now - started > limit.Value)
                    return;
                if (busy != null && busy())
                {
                    lastWork = now;
                    _signal.WaitOne(50);
                    continue;
                }
                var left = quiet - (now - lastWork);
                if (left <= TimeSpan.Zero)
                    return;
                // The app's other work is looked at every 50 ms of the quiet time, not only at its end.
                _signal.WaitOne(busy != null && left > TimeSpan.FromMilliseconds(50) ? TimeSpan.FromMilliseconds(50) : left);
            }
        }

        class MainContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => MainQueue.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state)
            {
                if (IsMainThread)
                {
                    d(state);
                    return;
                }
                using var done = new ManualResetEventSlim();
                Exception error = null;
                MainQueue.Post(() =>
                {
                    try { d(state); }
                    catch (Exception ex) { error = ex; }
                    finally { done.Set(); }
                });
                done.Wait();
                if (error != null)
                    throw error;
            }

            public override SynchronizationContext CreateCopy() => this;
        }
    }

    /// <summary>Device.PlatformServices of the phone: main thread, timers, sizes, hashes, files and links.</summary>
    public class PlatformServices : IPlatformServices
    {
        static readonly HttpClient Http = new HttpClient();
        static readonly HashSet<Timer> Timers = new HashSet<Timer>();

        /// <summary>
        /// The app's data folder, LocalApplicationData/LayersApp of this machine (also before that exists). Platform.Init
        /// makes it the app's LocalApplicationData, as Android gives each app its own files folder; the Xamarin.Essentials
        /// and AppCenter stand-ins keep their files there too.
        /// </summary>
        public static string DataFolder { get; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "LayersApp");

        public bool IsInvokeRequired => !MainQueue.IsMainThread;

        public string RuntimePlatform => Device.Android;

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => MainQueue.Post(action);

        public Ticker CreateTicker() => new PhoneTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) =>
            string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));

        /// <summary>Android's text sizes in device-independent units.</summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10,
            NamedSize.Small => 14,
            NamedSize.Medium => 17,
            NamedSize.Large => 22,
            NamedSize.Body => 16,
            NamedSize.Header => 96,
            NamedSize.Title => 24,
            NamedSize.Subtitle => 16,
            NamedSize.Caption => 12,
            _ => 14
        };

        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Http.GetStreamAsync(uri, cancellationToken);

        public IIsolatedStorageFile GetUserStoreForApplication() => new FolderStore(Path.Combine(DataFolder, "store"));

        public void OpenUriAction(Uri uri) => Screen.Note("opens " + uri);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => MainQueue.Post(() =>
            {
                bool again = false;
                try { again = callback(); }
                finally
                {
                    if (again)
                        timer.Change(interval, Timeout.InfiniteTimeSpan);
                    else
                        lock (Timers) { Timers.Remove(timer); timer.Dispose(); }
                }
            }));
            lock (Timers)
                Timers.Add(timer);
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        public void QuitApplication() => Environment.Exit(0);

        /// <summary>No view is drawn: text is taken as half its font size wide per character, other views as 40 square.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            var fontSize = view is IFontElement font && font.FontSize > 0 ? font.FontSize : 14;
            var text = (view as Label)?.Text ?? (view as Button)?.Text ?? (view as InputView)?.Text;
            if (text == null)
                return new SizeRequest(new Size(Math.Min(40, widthConstraint), Math.Min(40, heightConstraint)));
            var width = Math.Max(1, text.Length * fontSize * 0.5);
            var lines = double.IsInfinity(widthConstraint) ? 1 : Math.Ceiling(width / Math.Max(1, widthConstraint));
            return new SizeRequest(new Size(Math.Min(width, widthConstraint), lines * fontSize * 1.4));
        }
    }

    /// <summary>Animations run at once: the ticker reports the system's animations as off, as on a phone that has them disabled.</summary>
    class PhoneTicker : Ticker
    {
        public override bool SystemEnabled => false;

        protected override void EnableTimer() { }

        protected override void DisableTimer() { }
    }

    /// <summary>A phone of 1080 x 1920 pixels at 420 dpi, held upright.</summary>
    public class PhoneDeviceInfo : DeviceInfo
    {
        public PhoneDeviceInfo() => CurrentOrientation = DeviceOrientation.Portrait;

        public override Size PixelScreenSize => new Size(1080, 1920);

        public override Size ScaledScreenSize => new Size(1080 / ScalingFactor, 1920 / ScalingFactor);

        public override double ScalingFactor => 2.625;
    }

    /// <summary>The Device.Styles that the platform supplies, as Label styles of its text sizes.</summary>
    public class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var resources = new ResourceDictionary();
            void Add(string key, double size, FontAttributes attributes = FontAttributes.None)
            {
                var style = new Style(typeof(Label));
                style.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = size });
                style.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = attributes });
                resources[key] = style;
            }
            Add(Device.Styles.TitleStyleKey, 24, FontAttributes.Bold);
            Add(Device.Styles.SubtitleStyleKey, 16);
            Add(Device.Styles.BodyStyleKey, 16);
            Add(Device.Styles.CaptionStyleKey, 12);
            Add(Device.Styles.ListItemTextStyleKey, 16);
            Add(Device.Styles.ListItemDetailTextStyleKey, 14);
            return resources;
        }
    }

    /// <summary>The app's isolated storage: a folder under the data folder.</summary>
    class FolderStore : IIsolatedStorageFile
    {
        readonly string _root;

        public FolderStore(string root) => _root = root;

        string Full(string path) => Path.Combine(_root, path);

        public Task CreateDirectoryAsync(string path)
        {
            Directory.CreateDirectory(Full(path));
            return Task.CompletedTask;
        }

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) =>
            Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) =>
            OpenFileAsync(path, mode, access, FileShare.Read);

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Full(path)));
            return Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }
    }

    public static class Platform
    {
        /// <summary>Sets up the Forms platform on the calling thread, which becomes the main thread.</summary>
        public static void Init()
        {
            MainQueue.Attach();
            Device.PlatformServices = new PlatformServices();
            Device.Info = new PhoneDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            Directory.CreateDirectory(PlatformServices.DataFolder);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", PlatformServices.DataFolder);
        }
    }
}
