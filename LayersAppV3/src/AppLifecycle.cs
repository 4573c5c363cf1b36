using LayersAppV3.Core;
using System;
using Xamarin.Forms;

namespace LayersAppV3
{
    /// <summary>
    ///     Provides methods to allow a subscription to an event that notifies you that the application state has changed.
    /// <summary>
    public static class AppLifecycle
    {
        /// <summary>
        /// These strings are the only link between emitters and subscribers. Changing one value
        /// changes both sides together, but any code that sends or subscribes with the literal text
        /// instead of these constants would stop matching.
        /// </summary>
        private const string OnStartEvent = "OnStart";
        private const string OnSleepEvent = "OnSleep";
        private const string OnResumeEvent = "OnResume";

        /// <summary>
        /// All three emit methods pass through here, so the null checks apply to every
        /// announcement. The lifecycleEvent check can only fail if a new caller passes null, since
        /// the public methods always pass one of the constants.
        /// </summary>
        private static void EmitEvent(App app, string lifecycleEvent)
        {
            // Validate requirements.
            if (app is null)
                throw new ArgumentNullException(nameof(app));
            if (lifecycleEvent is null)
                throw new ArgumentNullException(nameof(lifecycleEvent));

            // Emit the event.
            MessagingCenter.Send(app, lifecycleEvent);
        }

        /// <summary>
        /// This is the shared path for every subscribe method. An ArgumentNullException is thrown
        /// before anything is registered, so a failed call leaves no partial subscription behind.
        /// </summary>
        private static void SubscribeEvent(object subscriber, string lifecycleEvent, Action callback)
        {
            // Validate requirements.
            if (subscriber is null)
                throw new ArgumentNullException(nameof(subscriber));
            if (lifecycleEvent is null)
                throw new ArgumentNullException(nameof(lifecycleEvent));
            if (callback is null)
                throw new ArgumentNullException(nameof(callback));

            // Make a subscription.
            MessagingCenter.Subscribe<App>(subscriber, lifecycleEvent, (_) => callback());
        }

        /// <summary>
        ///     Registers a method to execute when the application starts.
        /// <summary>
        /// <param name="subscriber">
        ///     The Page that is subscribing to the event.
        /// <param>
        /// <param name="callback">
        ///     The method that should be executed when a OnStart event is emitted.
        /// <param>
        public static void SubscribeOnStartEvent(object subscriber, Action callback)
        {
            // The object overloads let non-page objects subscribe. The same object must be passed
            // when unsubscribing.
            SubscribeEvent(subscriber, OnStartEvent, callback);
        }

        /// <summary>
        ///     Registers a method to execute when the application goes to sleep.
        /// <summary>
        /// <param name="subscriber">
        ///     The Page that is subscribing to the event.
        /// <param>
        /// <param name="callback">
        ///     The method that should be executed when a OnSleep event is emitted.
        /// <param>
        public static void SubscribeOnSleepEvent(object subscriber, Action callback)
        {
            SubscribeEvent(subscriber, OnSleepEvent, callback);
        }

        /// <summary>
        ///     Registers a method to execute when the application becomes active again.
        /// <summary>
        /// <param name="subscriber">
        ///     The Page that is subscribing to the event.
        /// <param>
        /// <param name="callback">
        ///     The method that should be executed when a OnResume event is emitted.
        /// <param>
        public static void SubscribeOnResumeEvent(object subscriber, Action callback)
        {
            SubscribeEvent(subscriber, OnResumeEvent, callback);
        }

        /// <summary>
        /// This mirrors SubscribeEvent and must use the same event name and App type argument, or
        /// the removal matches nothing.
        /// </summary>
        private static void UnsubscribeEvent(object subscriber, string lifecycleEvent)
        {
            // Validate requirements.
            if (subscriber is null)
                throw new ArgumentNullException(nameof(subscriber));
            if (lifecycleEvent is null)
                throw new ArgumentNullException(nameof(lifecycleEvent));

            // Remove a previously registered subscription.
            MessagingCenter.Unsubscribe<App>(subscriber, lifecycleEvent);
        }

        /// <summary>
        ///     Removes a previous registration from the OnStart event.
        /// <summary>
        /// <param name="subscriber">
        ///     The Page that previously subscribed to the event.
        /// <param>
        public static void UnsubscribeOnStartEvent(object subscriber)
        {
            UnsubscribeEvent(subscriber, OnStartEvent);
        }

        /// <summary>
        ///     Removes a previous registration from the OnSleep event.
        /// <summary>
        /// <param name="subscriber">
        ///     The Page that previously subscribed to the event.
        /// <param>
        public static void UnsubscribeOnSleepEvent(object subscriber)
        {
            UnsubscribeEvent(subscriber, OnSleepEvent);
        }

        /// <summary>
        ///     Removes a previous registration from the OnResume event.
        /// <summary>
        /// <param name="subscriber">
        ///     The Page that previously subscribed to the event.
        /// <param>
        public static void UnsubscribeOnResumeEvent(object subscriber)
        {
            UnsubscribeEvent(subscriber, OnResumeEvent);
        }

        /// <summary>
        ///     Announces that the application has started running.
        /// <summary>
        /// <remarks>
        ///     This event should not be emitted anywhere else in the application.
        /// <remarks>
        /// <param name="app">
        ///     The instance of the application that is publishing the event.
        /// <param>
        public static void EmitOnStart(this App app)
        {
            // Each emit reaches every current subscriber of OnStart, so emitting it a second time
            // would run their start callbacks again.
            EmitEvent(app, OnStartEvent);
        }

        /// <summary>
        ///     Announces that the application has been put to sleep.
        /// <summary>
        /// <param name="app">
        ///     The instance of the application that is publishing the event.
        /// <param>
        public static void EmitOnSleep(this App app)
        {
            EmitEvent(app, OnSleepEvent);
        }

        /// <summary>
        ///     Announces that the application has started running again.
        /// <summary>
        /// <param name="app">
        ///     The instance of the application that is publishing the event.
        /// <param>
        public static void EmitOnResume(this App app)
        {
            EmitEvent(app, OnResumeEvent);
        }

        /// <summary>
        ///     Registers a method to execute when the application starts.
        /// <summary>
        /// <param name="page">
        ///     The Page that is subscribing to the event.
        /// <param>
        /// <param name="callback">
        ///     The method that should be executed when a OnStart event is emitted.
        /// <param>
        public static void SubscribeOnStart(this Page page, Action callback)
        {
            // These Page overloads only forward the call, so the page itself is the subscription
            // key. The same page instance must later call the matching Unsubscribe method.
            SubscribeOnStartEvent(page, callback);
        }

        /// <summary>
        ///     Registers a method to execute when the application goes to sleep.
        /// <summary>
        /// <param name="page">
        ///     The Page that is subscribing to the event.
        /// <param>
        /// <param name="callback">
        ///     The method that should be executed when a OnSleep event is emitted.
        /// <param>
        public static void SubscribeOnSleep(this Page page, Action callback)
        {
            SubscribeOnSleepEvent(page, callback);
        }

        /// <summary>
        ///     Registers a method to execute when the application become active again.
        /// <summary>
        /// <param name="page">
        ///     The Page that is subscribing to the event.
        /// <param>
        /// <param name="callback">
        ///     The method that should be executed when a OnResume event is emitted.
        /// <param>
        public static void SubscribeOnResume(this Page page, Action callback)
        {
            SubscribeOnResumeEvent(page, callback);
        }

        /// <summary>
        ///     Removes a previous registration from the OnStart event.
        /// <summary>
        /// <param name="page">
        ///     The Page that previously subscribed to the event.
        /// <param>
        public static void UnsubscribeOnStart(this Page page)
        {
            // This removes only the OnStart registration. Sleep and resume subscriptions of the
            // same page stay active until they are removed separately.
            UnsubscribeOnStartEvent(page);
        }

        /// <summary>
        ///     Removes a previous registration from the OnSleep event.
        /// <summary>
        /// <param name="page">
        ///     The Page that previously subscribed to the event.
        /// <param>
        public static void UnsubscribeOnSleep(this Page page)
        {
            UnsubscribeOnSleepEvent(page);
        }

        /// <summary>
        ///     Removes a previous registration from the OnResume event.
        /// <summary>
        /// <param name="page">
        ///     The Page that previously subscribed to the event.
        /// <param>
        public static void UnsubscribeOnResume(this Page page)
        {
            UnsubscribeOnResumeEvent(page);
        }
    }
}
