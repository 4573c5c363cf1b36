using System.Threading.Tasks;
using LayersAppV3.Core.Mvvm;
using LayersAppV3.Core.Mvvm.Interfaces;
using LayersAppV3.Core.Validation;

namespace LayersAppV3.Core.ViewModels
{
    /// <summary>
    /// Base of the view models: busy state, the navigation of its page (set by ViewFactory), the
    /// page lifecycle hooks and the validation errors of its annotated properties.
    /// </summary>
    public class BaseViewModel : BindableBase, IEventInterface
    {
        private bool isBusy;

        public BaseViewModel()
        {
            CloseModalCommand = new AsyncDelegateCommand(CloseModal);
            Errors = new Validator(this);
        }

        public bool IsBusy
        {
            get => isBusy;
            set => SetPropertyValue(ref isBusy, value);
        }

        public IViewModelNavigation Navigation { get; set; }

        public IAsyncDelegateCommand CloseModalCommand { get; }

        public Validator Errors { get; }

        public virtual Task CloseModal() => Navigation.PopModalAsync();

        /// <summary>
        /// Shows one image full screen, as a modal page.
        /// </summary>
        public async Task ViewImage(string url)
        {
            var viewModel = new ImageShowCaseViewModel { Image = url };
            await Navigation.PushModalAsync(ViewFactory.Instance.CreatePage(viewModel));
        }

        public bool ValidateProperties() => Errors.ValidateProperties();

        public virtual Task OnAppearing() => Task.CompletedTask;

        public virtual void OnDisappearing()
        {
        }

        public virtual void OnSleep()
        {
        }

        public virtual void OnResume()
        {
        }

        /// <summary>
        /// True when the view model handled the back press itself.
        /// </summary>
        public virtual bool OnBackPressed() => false;
    }
}
