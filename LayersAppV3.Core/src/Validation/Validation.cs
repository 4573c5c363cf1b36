/*
 * Declares an attached bindable property that carries a read-only list of validation error strings
 * on any bindable element, with the static Get/Set accessors Xamarin.Forms expects for attached
 * properties.
 */
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using Xamarin.Forms;

namespace LayersAppV3.Core.Validation
{
    public static class Validation
    {
        /// <summary>
        /// Until it is set, every element shares the single Validator.EmptyErrorsCollection
        /// instance as its value.
        /// </summary>
        public static readonly BindableProperty ErrorsProperty =
            BindableProperty.CreateAttached("Errors", typeof(ReadOnlyCollection<string>), typeof(Validation), Validator.EmptyErrorsCollection, propertyChanged: OnPropertyErrorsChanged);

        public static ReadOnlyCollection<string> GetErrors(BindableObject element)
        {
            return (ReadOnlyCollection<string>)element.GetValue(ErrorsProperty);
        }

        public static void SetErrors(BindableObject element, ReadOnlyCollection<string> value)
        {
            element.SetValue(ErrorsProperty, value);
        }

        private static void OnPropertyErrorsChanged(BindableObject element, object oldValue, object newValue)
        { }
    }
}
