using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Xunit;

// The app holds one Forms application, one container and one main thread per process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LayersApp.Tests
{
    /// <summary>
    /// Runs the app from its start on the phone stand-in, in this process, as a user does with
    /// typed commands, against the web-service stand-in on the address that appsettings.json names.
    /// </summary>
    public class TestPhone
    {
        static Microsoft.AspNetCore.Builder.WebApplication _service;
        static readonly string DataHome = Path.Combine(Path.GetTempPath(), "layersapp-tests-" + Environment.ProcessId);

        static TestPhone()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataHome);
            var service = new Uri(LayersApi.Server.DefaultUrl);
            if (!Answers(service))
                _service = LayersApi.Server.Start(LayersApi.Server.DefaultUrl);
            Phone.Program.Boot(service);
        }

        /// <summary>The screen after the last command.</summary>
        public string Screen { get; private set; }

        /// <summary>
        /// A new start of the app on a phone with nothing stored yet, at the given place; but for
        /// <paramref name="onboarding"/>, as if its onboarding had been seen already.
        /// </summary>
        public static TestPhone Start(double latitude = 52.107338, double longitude = 5.186354, bool onboarding = false)
        {
            // The app's database connections are pooled per file for the process; a phone with nothing stored opens its
            // new database afresh (the old connection would write to the deleted file: "attempt to write a readonly database").
            SQLite.SQLiteAsyncConnection.ResetPool();
            if (Directory.Exists(DataHome))
                Directory.Delete(DataHome, true);
            Directory.CreateDirectory(Phone.PlatformServices.DataFolder);
            if (!onboarding)
                new LayersAppV3.Core.Settings.AppSettings().OnboardingSeen = true;
            Plugin.Geolocator.CrossGeolocator.SetPosition(latitude, longitude);
            var phone = new TestPhone();
            phone.Screen = Phone.Screen.Start(() => new LayersAppV3.App());
            return phone;
        }

        /// <summary>The app started again on the same phone, its data kept (as after the app was closed).</summary>
        public static TestPhone Reopen()
        {
            var phone = new TestPhone();
            phone.Screen = Phone.Screen.Start(() => new LayersAppV3.App());
            return phone;
        }

        /// <summary>The web service goes down: the phone reaches nothing at its address, and sees so.</summary>
        public static void StopService()
        {
            Shutdown();
            System.Threading.Thread.Sleep(1100); // the phone measures its connection at most once a second
        }

        static void Shutdown()
        {
            var service = _service;
            _service = null;
            if (service != null) // off the phone's main thread, whose queue does not run while this waits
                System.Threading.Tasks.Task.Run(async () => { await service.StopAsync(new System.Threading.CancellationTokenSource(1000).Token); await service.DisposeAsync(); }).Wait();
        }

        /// <summary>The web service starts again, from the given seed (default: its own), its earlier state gone.</summary>
        public static void StartService(string seedPath = null)
        {
            Shutdown();
            _service = System.Threading.Tasks.Task.Run(() => LayersApi.Server.Start(LayersApi.Server.DefaultUrl, seedPath)).Result;
            System.Threading.Thread.Sleep(1100); // the phone measures its connection at most once a second
        }

        /// <summary>
        /// Plays one phone command and gives the screen after it. In tap, type and pick, a target
        /// may be named by a text it shows instead of its number.
        /// </summary>
        public string Do(string command)
        {
            var match = Regex.Match(command, @"^(tap|type|pick) (?:""([^""]+)""|(\d+))(.*)$");
            if (match.Success && match.Groups[2].Success)
                command = match.Groups[1].Value + " " + Number(match.Groups[2].Value) + match.Groups[4].Value;
            return Screen = Phone.Screen.Do(command);
        }

        /// <summary>Runs what the phone's platform does (a tapped local notification ...) on its main thread and gives the screen after it.</summary>
        public string Run(Action action)
        {
            Phone.MainQueue.Post(action);
            return Screen = Phone.Screen.Do(null);
        }

        /// <summary>Plays several commands, one a line.</summary>
        public string Play(string script)
        {
            foreach (var line in script.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0))
                Do(line);
            return Screen;
        }

        /// <summary>The number of the first thing on the screen that shows the text.</summary>
        public int Number(string text)
        {
            foreach (var line in Screen.Split('\n'))
            {
                var number = Regex.Match(line, @"\[(\d+)\]");
                if (number.Success && line.Contains(text))
                    return int.Parse(number.Groups[1].Value);
            }
            throw new Xunit.Sdk.XunitException($"nothing to tap shows \"{text}\" on\n{Screen}");
        }

        /// <summary>Looks at the screen again after the given time, in which the app's timers run out (a delayed scene change ...).</summary>
        public string Look(int milliseconds = 0)
        {
            System.Threading.Thread.Sleep(milliseconds);
            return Screen = Phone.Screen.Do(null);
        }

        /// <summary>The number of the first thing to tap on or below the first line that shows the text (an item whose tappable part is on the next line).</summary>
        public int NumberAfter(string text)
        {
            var lines = Screen.Split('\n');
            var start = Array.FindIndex(lines, l => l.Contains(text));
            foreach (var line in lines.Skip(Math.Max(start, 0)))
            {
                var number = Regex.Match(line, @"\[(\d+)\]");
                if (start >= 0 && number.Success)
                    return int.Parse(number.Groups[1].Value);
            }
            throw new Xunit.Sdk.XunitException($"nothing to tap at or below \"{text}\" on\n{Screen}");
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
