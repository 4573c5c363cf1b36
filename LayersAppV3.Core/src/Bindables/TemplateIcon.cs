/*
 * Wraps an icon string for binding. The constructor assigns through the Icon setter, so
 * SetPropertyValue also runs for the initial value.
 */
using LayersAppV3.Core.Mvvm;

namespace LayersAppV3.Core.Bindables
{
    public class TemplateIcon : BindableBase
    {
        private string icon;
        public string Icon { 
            get => icon;
            set => SetPropertyValue(ref icon, value);
        }

        public TemplateIcon(string image)
        {
            Icon = image;
        } 
    }
}
