using System;

namespace Cyritra.Translate.Attributes;

// Attribute to translate the property
public class TranslateAttribute : Attribute
{
    /// <summary>
    /// Marker only, with no state. It flags a string property whose text takes part in translation.
    /// </summary>
    public TranslateAttribute() { }
}
