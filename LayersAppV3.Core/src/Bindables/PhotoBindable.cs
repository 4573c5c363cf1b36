/*
 * One photo slot: an image, its name, whether it is set, and take and delete commands supplied by
 * the creator.
 */
using LayersAppV3.Core.Mvvm;
using LayersAppV3.Core.Mvvm.Interfaces;
using Xamarin.Forms;

namespace LayersAppV3.Core.Bindables
{
    public class PhotoBindable : BindableBase
    {
        private ImageSource _image;
        private bool _imageSet;

        public IAsyncDelegateCommand<PhotoBindable> TakePhotoCommand { get; set; }
        public IAsyncDelegateCommand<PhotoBindable> DeletePhotoCommand { get; set; }
        public ImageSource Image { get => _image; set => SetPropertyValue(ref _image, value); }
        public string ImageName { get; set; }
        public bool ImageSet { get => _imageSet; set => SetPropertyValue(ref _imageSet, value); }

        /// <summary>
        /// The commands are passed in rather than created here, so every slot can share its owner's
        /// handlers, which are typed to receive a PhotoBindable.
        /// </summary>
        public PhotoBindable(IAsyncDelegateCommand<PhotoBindable> takePhotoCommand, IAsyncDelegateCommand<PhotoBindable> deletePhotoCommand)
        {
            TakePhotoCommand = takePhotoCommand;
            DeletePhotoCommand = deletePhotoCommand;
        }
    }
}
