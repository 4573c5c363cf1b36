/*
 * Lifecycle hooks for sleep, resume, appearing, disappearing and back press. OnAppearing is
 * awaitable and OnBackPressed returns a bool.
 */
using System.Threading.Tasks;

namespace LayersAppV3.Core.Mvvm.Interfaces
{
    public interface IEventInterface
    {
        void OnSleep();

        void OnResume();

        Task OnAppearing();

        void OnDisappearing();

        bool OnBackPressed();
    }
}
