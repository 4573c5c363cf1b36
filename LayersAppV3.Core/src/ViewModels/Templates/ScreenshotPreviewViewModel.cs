/*
 * Shows a captured screenshot and lets the user save or share it through IScreenshotLogic. Callers
 * set ScreenshotResult or AndroidImageData, then await Init, which builds the displayed
 * ImageSource from the source that suits the platform. Save and share pass both sources to the
 * logic. Any failure is reported to App Center and shown as a generic error dialog.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using LayersAppV3.Core.Dialogs;
using LayersAppV3.Core.Localization;
using LayersAppV3.Core.Logic;
using LayersAppV3.Core.Logic.Interfaces;
using LayersAppV3.Core.Models;
using Microsoft.AppCenter.Crashes;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace LayersAppV3.Core.ViewModels.Templates
{
  public class ScreenshotPreviewViewModel : BaseViewModel
  {
    readonly IScreenshotLogic _screenshotLogic;
    readonly IDialogs _dialogs;
    readonly ITranslator _translator;
    public ScreenshotResult ScreenshotResult { get; internal set; }

    private ImageSource _image;
    string fullPath;

        public ImageSource Image
    {
      get => _image;
      private set => SetPropertyValue(ref _image, value);
    }

    public Command SaveImageCommand { get; private set; }
    public Command ShareCommand { get; private set; }

    public byte[] AndroidImageData { get; internal set; }

        public ScreenshotPreviewViewModel(IScreenshotLogic screenshotLogic, IDialogs dialogs, ITranslator translator)
    {
      _screenshotLogic = screenshotLogic;
      _dialogs = dialogs;
      _translator = translator;
      SaveImageCommand = new Command(async() => await SaveImageAsync());
      ShareCommand = new Command(async() => await Share());
    }

        

    public async Task Init()
    {
      Image = await CreateImageSourceAsync();
    }

    async Task<ImageSource> CreateImageSourceAsync()
    {
      // Non-Android platforms read a PNG from ScreenshotResult, while Android wraps the raw bytes
      // in AndroidImageData, so the property for the running platform must be set before Init.
      if (Xamarin.Forms.Device.RuntimePlatform != "Android")
      {
        var stream = await ScreenshotResult.OpenReadAsync(ScreenshotFormat.Png);

        return ImageSource.FromStream(() => stream);
      }
      else
      {
        var stream = new MemoryStream(AndroidImageData);
        return ImageSource.FromStream(() => stream);
      }
    }

    async Task SaveImageAsync()
    {
      // IsBusy is cleared after the try block, so it is reset whether saving succeeds or fails.
      IsBusy = true;
      try
      {
        await _screenshotLogic.SaveToGalleryAsync(ScreenshotResult, AndroidImageData);

      }
      catch (Exception ex)
      {
        Crashes.TrackError(ex);
        await _dialogs.ShowDialog(_translator.Get("SomethingWentWrongTitle"), _translator.Get("SomethingWentWrongMessage"));
      }
      IsBusy = false;
      // Saving closes the preview after success or failure, whereas Share leaves it open.
      await Navigation.PopModalAsync();
    }

    public async Task Share()
    {
      IsBusy = true;
      try
      {
        await _screenshotLogic.RequestShare(ScreenshotResult, AndroidImageData);

      }
      catch (Exception ex)
      {
        Crashes.TrackError(ex);
        await _dialogs.ShowDialog(_translator.Get("SomethingWentWrongTitle"), _translator.Get("SomethingWentWrongMessage"));
      }
      IsBusy = false;
    }
  }
}
