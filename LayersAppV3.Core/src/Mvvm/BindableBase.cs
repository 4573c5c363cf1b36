using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace LayersAppV3.Core.Mvvm
{
    /// <summary>
    /// Base for bindable view models and models; derived setters route through SetPropertyValue so
    /// change notifications fire only on real changes.
    /// </summary>
    public class BindableBase : BindableObject
    {
        /// <summary>
        /// Checks if a property already matches a desired value. Sets the property and
        /// notifies listeners only when necessary.
        /// </summary>
        /// <typeparam name="T">Type of the property.</typeparam>
        /// <param name="storage">Reference to a property with both getter and setter.</param>
        /// <param name="value">Desired value for the property.</param>
        /// <param name="propertyName">Name of the property used to notify listeners.</param>
        /// <returns>True if the value was changed, false if the existing value matched the
        /// desired value.</returns>
        protected virtual bool SetPropertyValue<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            // Uses object.Equals, so value types compare by value and references by their Equals
            // override; two nulls count as equal.
            if (Equals(storage, value))
            {
                return false;
            }

            storage = value;
            // Raised only after storage is assigned, so listeners that read the property see the
            // new value.
            OnPropertyChanged(propertyName);
            return true;
        }
    }
}
