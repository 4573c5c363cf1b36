// Stand-in for the phone's platform services (on Android, the DependencyService classes of LayersAppV3.Droid and
// of MainActivity): each does its job on this machine: files in the app's data folder, popups shown as the top screen,
// vibrations, orientation and settings printed as a line.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using LayersAppV3.Controls.Popups;
using LayersAppV3.Core.Bindables;
using LayersAppV3.Core.Helpers;
using LayersAppV3.Core.Localization;
using LayersAppV3.Core.Logic;
using LayersAppV3.Core.Logic.Interfaces;
using LayersAppV3.Core.Models;
using LayersAppV3.Core.Mvvm.Interfaces;
using LayersAppV3.Themes;
using LayersAppV3.Util;
using SelneNor.Core.Mvvm.Interfaces;
using SkiaSharp;
using Xamarin.Forms;
using Theme = LayersAppV3.Core.Theme.Theme;

namespace Phone
{
    public static class Services
    {
        /// <summary>Registers the phone's implementations of the services the app gets through DependencyService.</summary>
        public static void Register()
        {
            DependencyService.Register<IScreenManager, ScreenManager>();
            DependencyService.Register<INotificationService, NotificationService>();
            DependencyService.Register<IPopUpPageService, PopUpPageService>();
            DependencyService.Register<IEnvironment, EnvironmentService>();
            DependencyService.Register<IGetAssetFileDependency, AssetFiles>();
            DependencyService.Register<IHapticFeedBack, HapticFeedBack>();
            DependencyService.Register<IFileHelper, FileHelper>();
            DependencyService.Register<IPlatformHelper, PlatformHelper>();
            DependencyService.Register<ILocalize, Localize>();
            DependencyService.Register<ILocationManager, LocationManager>();
            DependencyService.Register<ISaveAndLoad, SaveAndLoad>();
            DependencyService.Register<ISystemInfo, SystemInfo>();
        }
    }

    /// <summary>The phone has ARCore installed and up to date unless told otherwise (the app asks at start and on resume).</summary>
    public class SystemInfo : ISystemInfo
    {
        public static ARSupport Support { get; set; } = ARSupport.Ok;

        public ARSupport HasArSupport() => Support;
    }

    /// <summary>The phone is held upright; the orientation the app asks for is printed.</summary>
    public class ScreenManager : IScreenManager
    {
        public event Action<AppScreenOrientation> ScreenOrientationUpdated;

        public void ToSensorOrientation(AppScreenOrientation orientation)
        {
            Screen.Note("screen orientation: " + orientation);
            ScreenOrientationUpdated?.Invoke(orientation);
        }
    }

    /// <summary>Local notifications are printed; ReceiveNotification and DismissedNotification are what tapping or swiping one does.</summary>
    public class NotificationService : INotificationService
    {
        int _lastId;

        public event EventHandler NotificationReceived;
        public event EventHandler NotificationDismissed;

        public void Initialize() { }

        public int ScheduleNotification(string title, string message, PoiBindable poiToOpen)
        {
            Screen.Note($"notification {++_lastId}: {title}: {message}");
            return _lastId;
        }

        public void ReceiveNotification(string poiIdToOpen) =>
            NotificationReceived?.Invoke(this, new NotificationEventArgs { PoiIdToOpen = poiIdToOpen });

        public void DismissedNotification() => NotificationDismissed?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Shows a PopUpBasePage as a window over the app (the top screen here), laid out at the size of MainPage; back does
    /// not close it, HidePopUpPage does. Without a page given, it shows the app's PopOverPage.
    /// </summary>
    public class PopUpPageService : IPopUpPageService
    {
        PopUpBasePage _page;
        bool _isInitialized;

        public void InitPopUpPage(Page page = null)
        {
            if (page == null || page.GetType() == typeof(PopUpBasePage))
                return;
            _page = (PopUpBasePage)page;
            var main = Application.Current.MainPage;
            page.Parent = main;
            page.Layout(new Rectangle(0, 0, main.Width, main.Height));
            _isInitialized = true;
        }

        public void ShowPopUpPage()
        {
            if (!_isInitialized)
            {
                // The default popup is the app's PopOverPage, looked up by name as it is only built once its XAML exists.
                var popOver = Type.GetType("LayersAppV3.Controls.Popups.PopOverPage, LayersAppV3");
                if (popOver == null)
                    throw new InvalidOperationException("no popup page was given and the app has no PopOverPage");
                InitPopUpPage((Page)Activator.CreateInstance(popOver));
            }
            if (!Screen.Popups.Contains(_page))
                Screen.Popups.Add(_page);
        }

        public async Task HidePopUpPage()
        {
            if (_page != null)
                await _page.Dissapear();
            Screen.Popups.Remove(_page);
        }
    }

    /// <summary>The phone's theme follows the platform's requested theme.</summary>
    public class EnvironmentService : IEnvironment
    {
        public Theme GetOSTheme() => Device.PlatformServices.RequestedTheme == OSAppTheme.Dark ? Theme.Dark : Theme.Light;
    }

    /// <summary>
    /// Android assets are the files of an Assets folder beside the program. A font that is not there (the app's icon
    /// fonts are not part of this repository) falls back to the default typeface, as a font system does.
    /// </summary>
    public class AssetFiles : IGetAssetFileDependency
    {
        public SKTypeface GetFont(string path)
        {
            var file = Path.Combine(AppContext.BaseDirectory, "Assets", path);
            return File.Exists(file) ? SKTypeface.FromFile(file) : SKTypeface.Default;
        }
    }

    public class HapticFeedBack : IHapticFeedBack
    {
        public void VibrateLight() => Screen.Note("vibrates: light (50 ms)");
        public void VibrateSelection() => Screen.Note("vibrates: selection (100 ms)");
        public void VibrateMedium() => Screen.Note("vibrates: medium (100 ms)");
        public void VibrateHeavy() => Screen.Note("vibrates: heavy (400 ms)");
    }

    /// <summary>
    /// Files such as the database live in the app's data folder; the first use of a name copies the app's bundled
    /// asset of that name (Assets/, e.g. Places.db3) there.
    /// </summary>
    public class FileHelper : IFileHelper
    {
        public string GetLocalFilePath(string filename)
        {
            var path = Path.Combine(PlatformServices.DataFolder, filename);
            var asset = Path.Combine(AppContext.BaseDirectory, "Assets", filename);
            if (!File.Exists(path) && File.Exists(asset))
                File.Copy(asset, path);
            return path;
        }
    }

    public class PlatformHelper : IPlatformHelper
    {
        public void OpenSettings() => Screen.Note("opens the app's page in the phone's settings");
    }

    /// <summary>The phone's language is the culture of this machine's user interface.</summary>
    public class Localize : ILocalize
    {
        public CultureInfo GetCurrentCultureInfo() => CultureInfo.CurrentUICulture;

        public void SetLocale(CultureInfo ci)
        {
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = ci;
            CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = ci;
        }
    }

    /// <summary>Location updates in the background are printed as switched on or off; positions come from the gps command.</summary>
    public class LocationManager : ILocationManager
    {
        public event EventHandler OnLocationAlwaysUpdated;

        public void StartLocationUpdates() => Screen.Note("location updates on");

        public void StopLocationUpdates() => Screen.Note("location updates off");

        /// <summary>Only iOS asks here; Android grants background location with the location permission.</summary>
        public void CheckLocationAlwaysIOS() { }
    }

    /// <summary>The device's file store: folder folderId under the data folder (no id: the data folder itself, where FileHelper keeps photos).</summary>
    public class SaveAndLoad : ISaveAndLoad
    {
        static string Folder(string folderId) => Path.Combine(PlatformServices.DataFolder, folderId ?? "");

        public string LoadFile(string fileName, string folderId)
        {
            if (string.IsNullOrEmpty(fileName))
                return null;
            var path = Path.Combine(Folder(folderId), fileName);
            return File.Exists(path) ? path : null;
        }

        public string SaveFile(string fileName, string folderId, byte[] data)
        {
            Directory.CreateDirectory(Folder(folderId));
            var path = Path.Combine(Folder(folderId), fileName);
            File.WriteAllBytes(path, data);
            return path;
        }

        public void DeleteFile(string fileName, string folderId)
        {
            if (!string.IsNullOrEmpty(fileName) && Directory.Exists(Folder(folderId)))
                File.Delete(Path.Combine(Folder(folderId), fileName));
        }

        public void DeleteFiles(string folderId)
        {
            if (!string.IsNullOrEmpty(folderId) && Directory.Exists(Folder(folderId)))
                Directory.Delete(Folder(folderId), true);
        }

        /// <summary>The phone's gallery is the "Gallery" folder under the data folder.</summary>
        public async Task SaveFileToGalleryAsync(string fileName, string folderName, byte[] data)
        {
            var folder = Path.Combine(PlatformServices.DataFolder, "Gallery", folderName ?? "");
            Directory.CreateDirectory(folder);
            var path = Path.Combine(folder, fileName);
            await File.WriteAllBytesAsync(path, data);
            Screen.Note("saved to the gallery: " + path);
        }
    }
}
