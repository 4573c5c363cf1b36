// Stand-in for Xamarin.Essentials (its served build only throws): Launcher, Browser, PhoneDialer
// and Share have no other app to hand over to here, so each request is kept in a public list and
// printed as one line to standard output.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        /// <summary>The URIs opened, in order.</summary>
        public static readonly List<string> Opened = new List<string>();

        public static Task OpenAsync(string uri)
        {
            // Throws for a missing or malformed URI, as opening one would.
            new Uri(uri);
            lock (Opened)
                Opened.Add(uri);
            Console.WriteLine("[Launcher] open " + uri);
            return Task.CompletedTask;
        }
    }

    public enum BrowserLaunchMode
    {
        SystemPreferred
    }

    public static class Browser
    {
        /// <summary>The URIs opened, in order.</summary>
        public static readonly List<string> Opened = new List<string>();

        public static Task OpenAsync(string uri, BrowserLaunchMode launchMode)
        {
            new Uri(uri);
            lock (Opened)
                Opened.Add(uri);
            Console.WriteLine("[Browser] open " + uri);
            return Task.CompletedTask;
        }
    }

    public static class PhoneDialer
    {
        /// <summary>The numbers dialled, in order.</summary>
        public static readonly List<string> Dialed = new List<string>();

        public static void Open(string number)
        {
            if (string.IsNullOrWhiteSpace(number))
                throw new ArgumentNullException(nameof(number));
            lock (Dialed)
                Dialed.Add(number);
            Console.WriteLine("[PhoneDialer] dial " + number);
        }
    }

    public static class Share
    {
        /// <summary>The requests shared, in order: ShareTextRequest or ShareFileRequest.</summary>
        public static readonly List<object> Requests = new List<object>();

        public static Task RequestAsync(ShareTextRequest request)
        {
            lock (Requests)
                Requests.Add(request);
            Console.WriteLine($"[Share] text \"{request.Title}\": {request.Text} {request.Uri}");
            return Task.CompletedTask;
        }

        public static Task RequestAsync(ShareFileRequest request)
        {
            lock (Requests)
                Requests.Add(request);
            Console.WriteLine("[Share] file " + request.File?.FullPath);
            return Task.CompletedTask;
        }
    }

    public class ShareTextRequest
    {
        public string Title { get; set; }
        public string Text { get; set; }
        public string Uri { get; set; }
    }

    public class ShareFileRequest
    {
        public ShareFile File { get; set; }
    }

    public class ShareFile
    {
        public ShareFile(string fullPath)
        {
            FullPath = fullPath;
        }

        public string FullPath { get; }
    }
}
