// Stand-in for the phone (on Android, MainActivity creates LayersAppV3.App and its platform draws the pages): starts
// the web-service stand-in if nothing answers at the app's ServiceBaseUrl, sets up the Forms platform and the phone's
// services, wires the package stand-ins' hooks to commands and runs the app on the console.
using System;
using System.Globalization;
using System.Linq;
using System.Net.Sockets;
using Com.OneSignal;
using LayersAppV3.Core.Config;
using Plugin.Geolocator;
using Plugin.Media;
using SkiaSharp;
using Xamarin.Essentials;
using ZXing.Net.Mobile.Forms;

namespace Phone
{
    public static class Program
    {
        static string _nextScan;

        public static void Main()
        {
            var service = new Uri(AppSettingsManager.Init()?.ServiceBaseUrl ?? LayersApi.Server.DefaultUrl);
            if (!Answers(service))
            {
                LayersApi.Server.Start(service.GetLeftPart(UriPartial.Authority) + "/");
                Screen.Note("web service stand-in started on " + service);
            }
            Boot(service);
            Screen.Run(() => new LayersAppV3.App());
            Environment.Exit(0);
        }

        /// <summary>Sets up the platform and the phone's services and hooks, with the network reaching the given web service.</summary>
        public static void Boot(Uri service)
        {
            Connectivity.ProbeAddress = service;
            if (Screen.Commands.ContainsKey("gps"))
                return;
            Platform.Init();
            Services.Register();

            Screen.Commands["notify"] = json =>
            {
                if (!OneSignal.Notify(json))
                    Screen.Note("no notification handler yet");
            };
            Screen.Commands["gps"] = text =>
            {
                var parts = text.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(p => double.Parse(p, CultureInfo.InvariantCulture)).ToArray();
                CrossGeolocator.SetPosition(parts[0], parts[1]);
            };
            // The camera picture and whatever the platform draws are not on this machine: a screenshot is a blank
            // image of the screen's size.
            Screenshot.Capture = () =>
            {
                var size = Xamarin.Forms.Device.Info.PixelScreenSize;
                using var bitmap = new SKBitmap((int)size.Width, (int)size.Height);
                bitmap.Erase(SKColors.White);
                using var png = bitmap.Encode(SKEncodedImageFormat.Png, 100);
                return png.ToArray();
            };
            Screen.Commands["photo"] = path => CrossMedia.NextPhotoPath = System.IO.Path.GetFullPath(path);
            Screen.Commands["scan"] = path =>
            {
                _nextScan = System.IO.Path.GetFullPath(path);
                if (Screen.Shown.OfType<ZXingScannerPage>().LastOrDefault() is ZXingScannerPage scanner)
                    Scan(scanner);
            };
            Screen.Appeared += page =>
            {
                if (page is ZXingScannerPage scanner && _nextScan != null)
                    MainQueue.Post(() => Scan(scanner));
            };
        }

        /// <summary>The QR scanner sees the image given with scan; without a code in it, it keeps scanning.</summary>
        static void Scan(ZXingScannerPage scanner)
        {
            var path = _nextScan;
            _nextScan = null;
            if (scanner.ScanImageFile(path) == null)
                Screen.Note("the scanner sees no code in " + path);
        }

        static bool Answers(Uri address)
        {
            using var client = new TcpClient();
            try
            {
                return client.ConnectAsync(address.Host, address.Port).Wait(500) && client.Connected;
            }
            catch (AggregateException)
            {
                return false;
            }
        }
    }
}
