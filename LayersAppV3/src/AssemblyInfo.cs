using Xamarin.Forms.Xaml;

// Every XAML file of the app is compiled by XamlC at build time, not parsed at run time.
[assembly: XamlCompilation(XamlCompilationOptions.Compile)]
