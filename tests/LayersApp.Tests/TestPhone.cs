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
        static readonly string DataHome = Path.Combine(Path.GetTempPath(), "layersapp-tests-" + Environment.ProcessId);

        static TestPhone()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataHome);
            var service = new Uri(LayersApi.Server.DefaultUrl);
            if (!Answers(service))
                LayersApi.Server.Start(LayersApi.Server.DefaultUrl);
            Phone.Program.Boot(service);
        }

        /// <summary>The screen after the last command.</summary>
        public string Screen { get; private set; }

        /// <summary>A new start of the app on a phone with nothing stored yet, at the given place.</summary>
        public static TestPhone Start(double latitude = 52.107338, double longitude = 5.186354)
        {
            if (Directory.Exists(DataHome))
                Directory.Delete(DataHome, true);
            Directory.CreateDirectory(DataHome);
            Plugin.Geolocator.CrossGeolocator.SetPosition(latitude, longitude);
            var phone = new TestPhone();
            phone.Screen = Phone.Screen.Start(() => new LayersAppV3.App());
            return phone;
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
