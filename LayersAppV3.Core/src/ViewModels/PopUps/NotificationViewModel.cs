/*
 * Wraps one notification for display in a pop-up; constructing any instance sets a static flag,
 * shared by all instances, that a new message arrived.
 */
using LayersDTO;

namespace LayersAppV3.Core.ViewModels.PopUps
{
    public class NotificationViewModel : BaseViewModel
    {

        private Notification _Notification;

        public Notification Notification
        {
            get { return _Notification; }
            set { SetPropertyValue(ref _Notification, value); }
        }

        /// <summary>
        /// Static, so one instance setting it is visible to every caller.
        /// </summary>
        public static bool NewMessageReceived { get; set; }

        public NotificationViewModel(Notification notification)
        {
            NewMessageReceived = true;
            Notification = notification;
            InitProperties();
            InitCommand();
        }

        private void InitProperties()
        {
        }

        private void InitCommand()
        {
        }
    }
}
