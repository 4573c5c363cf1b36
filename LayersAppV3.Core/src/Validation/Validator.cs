using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using LayersAppV3.Core.Localization;
using DataAnnotations = System.ComponentModel.DataAnnotations;

namespace LayersAppV3.Core.Validation
{
    /// <summary>
    /// Checks the data-annotation attributes of an object's properties and keeps the errors per
    /// property name; the view binds to Errors[PropertyName]. An error message is a translation
    /// key, shown translated.
    /// </summary>
    public class Validator : INotifyPropertyChanged
    {
        public static readonly ReadOnlyCollection<string> EmptyErrorsCollection = new ReadOnlyCollection<string>(new List<string>());

        private readonly object _instance;
        private readonly Dictionary<string, ReadOnlyCollection<string>> _errors = new Dictionary<string, ReadOnlyCollection<string>>();

        public event PropertyChangedEventHandler PropertyChanged;

        public Validator(object instance)
        {
            _instance = instance;
        }

        public ReadOnlyCollection<string> this[string propertyName] =>
            _errors.TryGetValue(propertyName, out var errors) ? errors : EmptyErrorsCollection;

        /// <summary>
        /// Validates every property that carries validation attributes; true when none fails.
        /// </summary>
        public bool ValidateProperties()
        {
            _errors.Clear();
            var translator = new Translator();
            foreach (var property in _instance.GetType().GetProperties())
            {
                if (!property.GetCustomAttributes(typeof(DataAnnotations.ValidationAttribute), true).Any())
                    continue;

                var results = new List<DataAnnotations.ValidationResult>();
                var context = new DataAnnotations.ValidationContext(_instance) { MemberName = property.Name };
                if (!DataAnnotations.Validator.TryValidateProperty(property.GetValue(_instance), context, results))
                    _errors[property.Name] = results.Select(r => translator.Get(r.ErrorMessage) ?? r.ErrorMessage).ToList().AsReadOnly();
            }

            // "Item" tells Forms bindings that every Errors[...] value may have changed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Item"));
            return _errors.Count == 0;
        }
    }
}
