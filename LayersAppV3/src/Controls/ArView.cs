using System;
using System.Windows.Input;
using LayersAppV3.Core.Models;
using Xamarin.Forms;

namespace LayersAppV3.Controls
{
    /// <summary>
    /// The augmented reality camera view. A platform renderer draws the scene; this view keeps the
    /// state the renderer and the page share: scan progress, feedback, content status, the scene,
    /// and the commands for a stop request and for a touched AR object.
    /// </summary>
    public class ArView : View
    {
        public static readonly BindableProperty ProgressProperty =
            BindableProperty.Create(nameof(Progress), typeof(float), typeof(ArView), 0f, BindingMode.TwoWay);

        /// <summary>
        /// Bound OneWayToSource: the view hands its own stop command to the view model.
        /// </summary>
        public static readonly BindableProperty StopCommandProperty =
            BindableProperty.Create(nameof(StopCommand), typeof(ICommand), typeof(ArView), default(ICommand), BindingMode.OneWayToSource);

        public static readonly BindableProperty ArFeedBackTypeProperty =
            BindableProperty.Create(nameof(ArFeedBackType), typeof(ArFeedback), typeof(ArView), default(ArFeedback), BindingMode.TwoWay);

        public static readonly BindableProperty ArContentStatusProperty =
            BindableProperty.Create(nameof(ArContentStatus), typeof(ArContentStatus), typeof(ArView), default(ArContentStatus), BindingMode.TwoWay);

        public static readonly BindableProperty ArSceneProperty =
            BindableProperty.Create(nameof(ArScene), typeof(ArScene), typeof(ArView), default(ArScene));

        public static readonly BindableProperty ObjectPressedCommandProperty =
            BindableProperty.Create(nameof(ObjectPressedCommand), typeof(ICommand), typeof(ArView), default(ICommand));

        public float Progress
        {
            get => (float)GetValue(ProgressProperty);
            set => SetValue(ProgressProperty, value);
        }

        public ICommand StopCommand
        {
            get => (ICommand)GetValue(StopCommandProperty);
            set => SetValue(StopCommandProperty, value);
        }

        public ArFeedback ArFeedBackType
        {
            get => (ArFeedback)GetValue(ArFeedBackTypeProperty);
            set => SetValue(ArFeedBackTypeProperty, value);
        }

        public ArContentStatus ArContentStatus
        {
            get => (ArContentStatus)GetValue(ArContentStatusProperty);
            set => SetValue(ArContentStatusProperty, value);
        }

        public ArScene ArScene
        {
            get => (ArScene)GetValue(ArSceneProperty);
            set => SetValue(ArSceneProperty, value);
        }

        /// <summary>
        /// Run with a TriggerTemplateAction when an AR object is touched.
        /// </summary>
        public ICommand ObjectPressedCommand
        {
            get => (ICommand)GetValue(ObjectPressedCommandProperty);
            set => SetValue(ObjectPressedCommandProperty, value);
        }

        /// <summary>
        /// Raised when the view model runs StopCommand; the renderer stops its session and sounds.
        /// </summary>
        public event EventHandler StopRequested;

        public ArView()
        {
            StopCommand = new Command(() => StopRequested?.Invoke(this, EventArgs.Empty));
        }

        /// <summary>
        /// Sends the text for the page's information label ("InformationLabel").
        /// </summary>
        public void UpdateInformationLabel(string text)
        {
            MessagingCenter.Send(this, "InformationLabel", text);
        }

        /// <summary>
        /// Shows or hides the page's information label ("InformationLabelVisible").
        /// </summary>
        public void InformationLabelVisible(bool visible)
        {
            MessagingCenter.Send(this, "InformationLabelVisible", visible);
        }

        /// <summary>
        /// Reports a touch on an AR object, as the renderer does: runs ObjectPressedCommand with the
        /// action. Callable by whatever plays the renderer.
        /// </summary>
        public void SendObjectPressed(TriggerTemplateAction action)
        {
            if (ObjectPressedCommand?.CanExecute(action) == true)
                ObjectPressedCommand.Execute(action);
        }
    }
}
