/*
 * Extends the collection view so that both user drags and programmatic ScrollTo calls end in a
 * single OnScrollStopped notification carrying the centred item index and whether the scroll was
 * manual. On Android, scroll-state changes passed in through OnScrollStateChanged drive the logic:
 * a drag pauses image loading, and Idle resumes it and completes any pending ScrollTo. Elsewhere,
 * every OnScrolled call resets a timer, and the timer's handler serves as the stop signal. Both
 * paths share the manual flag, the last centre index and the pending-scroll task source.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using FFImageLoading;
using LayersAppV3.Core.Utilities;
using Xamarin.Essentials;
using Xamarin.Forms;
using LayersAppV3.Core.Helpers;
using LayersDTO;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace LayersAppV3.Controls
{
    public class CustomAndroidCollectionView : CollectionView
    {
        /// <summary>
        /// Only raised when a caller invokes OnSwipeY; the value is passed through unchanged.
        /// </summary>
        public event EventHandler<double> SwipeY;

        private readonly Timer _timer = new Timer();
        private const int MillisecondScrollDelay = 500;
        /// <summary>
        /// Created by each ScrollTo and awaited there; it is completed by Idle on Android or by the
        /// timer on other platforms.
        /// </summary>
        private TaskCompletionSource<bool> _scrollToEnded;

        /// <summary>
        /// Refreshed on every OnScrolled so that each stop notification reports the latest centred
        /// item.
        /// </summary>
        private int _currentCenterIndex;

        /// <summary>
        /// Set to true by a drag on Android, and on other platforms after any timer stop. ScrollTo
        /// clears it, so later events know the movement was programmatic.
        /// </summary>
        private bool _manualScrolling;

        public CustomAndroidCollectionView()
        {
            _timer.OnPassed += (sender, args) =>
            {
                if (Device.RuntimePlatform == Device.Android)
                {
                    if (_manualScrolling)
                    {
                        var onScrollStoppedEventArgs = new OnScrollStoppedEventArgs(_currentCenterIndex, _manualScrolling);
                        OnScrollStopped?.Invoke(this, onScrollStoppedEventArgs);
                    }
                }
                else
                {
                    // A second TrySetResult on an already-completed source does nothing, so later
                    // timer firings are harmless.
                    _scrollToEnded?.TrySetResult(true);
                    var onScrollStoppedEventArgs = new OnScrollStoppedEventArgs(_currentCenterIndex, _manualScrolling);
                    OnScrollStopped?.Invoke(this, onScrollStoppedEventArgs);
                    // Any scrolling after this point counts as manual until the next ScrollTo
                    // clears the flag.
                    _manualScrolling = true;
                }
            };

            ScrollStateChanged += (sender, args) =>
            {
                switch (args.State)
                {
                    case AndroidScrollState.Dragging:
                        if (Device.RuntimePlatform == Device.Android)
                        {
                            ImageService.Instance.SetPauseWork(true, true);
                            _manualScrolling = true;
                        }
                        break;
                    case AndroidScrollState.Settling:
                        break;
                    case AndroidScrollState.Idle:
                        // The value is true only when a ScrollTo was waiting and this call
                        // finished it. A null source or one that is already completed gives false.
                        var completedScrollTo = _scrollToEnded?.TrySetResult(true) == true;
                        if (Device.RuntimePlatform == Device.Android)
                        {
                            ImageService.Instance.SetPauseWork(false);
                            // The stop is raised here only for a non-manual scroll that no
                            // ScrollTo is awaiting. When ScrollTo is waiting, completedScrollTo is
                            // true and ScrollTo raises the event itself, so it fires once.
                            if (!_manualScrolling && !completedScrollTo)
                            {
                                var onScrollStoppedEventArgs = new OnScrollStoppedEventArgs(_currentCenterIndex, _manualScrolling);
                                OnScrollStopped?.Invoke(this, onScrollStoppedEventArgs);
                            }
                        }
                        break;
                }
            };
        }

        public void OnSwipeY(double a)
        {
            SwipeY?.Invoke(this, a);
        }

        protected override void OnScrolled(ItemsViewScrolledEventArgs e)
        {
            _currentCenterIndex = e.CenterItemIndex;

            if (Device.RuntimePlatform == Device.Android)
            {
                // On Android the timer is rearmed only during manual scrolling, so programmatic
                // scrolls rely on Idle instead.
                if (_manualScrolling)
                    _timer.Reset(MillisecondScrollDelay);
            }
            else
            {
                _timer.Reset(MillisecondScrollDelay);
            }
        }

        public async Task ScrollTo(int index, int groupIndex = -1, ScrollToPosition position = ScrollToPosition.Center, bool animate = true)
        {
            // The as-cast yields null for any other source type, which sends the call to the error
            // branch.
            var carouselItemsAsLayers = ItemsSource as ObservableRangeCollection<Layer>;
            // Negative indexes and indexes past the end of the list are rejected here.
            if (index < 0 || carouselItemsAsLayers == null || !carouselItemsAsLayers.Any() || index >= carouselItemsAsLayers.Count)
            {
                // The text is Dutch. For example, with five items, index 5 fails the check and is
                // only reported, and no scroll happens.
                var error = new Exception($"Carousel index buiten lijst, index was: {index} en carousel heeft een lengte van: {carouselItemsAsLayers?.Count}.");
                Crashes.TrackError(error);
            }
            else
            {
                Analytics.TrackEvent("Scroll courousel automatisch naar: ", new System.Collections.Generic.Dictionary<string, string> { { "Index", index.ToString() }, { "Carousel length", carouselItemsAsLayers?.Count.ToString() } });

                if (Device.RuntimePlatform == Device.Android)
                {
                    ImageService.Instance.SetPauseWork(true);
                    // Touch input is blocked until the awaited scroll finishes.
                    InputTransparent = true;
                    _manualScrolling = false;
                    _scrollToEnded = new TaskCompletionSource<bool>();
                    await MainThread.InvokeOnMainThreadAsync(() => base.ScrollTo(index, groupIndex, position, animate));
                    await _scrollToEnded.Task;
                    // WasManualScroll is false here unless a drag began during the scroll.
                    var onScrollStoppedEventArgs = new OnScrollStoppedEventArgs(_currentCenterIndex, _manualScrolling);
                    OnScrollStopped?.Invoke(this, onScrollStoppedEventArgs);
                    InputTransparent = false;
                }
                else
                {
                    InputTransparent = true;
                    _manualScrolling = false;
                    _scrollToEnded = new TaskCompletionSource<bool>();
                    // Reset needs to be set to prevent a bug which makes the OnScrollStopped method
                    // get invoked in a premature state
                    _timer.Reset(MillisecondScrollDelay);
                    await MainThread.InvokeOnMainThreadAsync(() => base.ScrollTo(index, groupIndex, position, animate));
                    await _scrollToEnded.Task;
                    // No stop event is raised here because the timer's handler already raised it
                    // when it completed the task.
                    InputTransparent = false;
                }
            }
        }

        public event EventHandler<OnScrollStoppedEventArgs> OnScrollStopped;
        public event EventHandler<AndroidScrollStateEventArgs> ScrollStateChanged;

        /// <summary>
        /// Callers feed platform scroll states in here, which reaches the constructor's handler.
        /// </summary>
        public virtual void OnScrollStateChanged(AndroidScrollStateEventArgs args)
        {
            ScrollStateChanged?.Invoke(this, args);
        }
    }

    /// <summary>
    /// Carries the centre index and manual flag captured when a scroll stop is raised.
    /// </summary>
    public class OnScrollStoppedEventArgs
    {
        public OnScrollStoppedEventArgs(int currentCenterIndex, bool wasManualScroll)
        {
            CurrentCenterIndex = currentCenterIndex;
            WasManualScroll = wasManualScroll;
        }

        public int CurrentCenterIndex { get; set; }
        public bool WasManualScroll { get; set; }
    }
}
