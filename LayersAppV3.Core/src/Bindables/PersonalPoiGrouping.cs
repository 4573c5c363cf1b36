/*
 * A list of PersonalPoi items with a header name, for grouped list display.
 */
using LayersDTO;
using System.Collections.Generic;

namespace LayersAppV3.Core.Bindables
{
    public class PersonalPoiGrouping : List<PersonalPoi>
    {
        public string HeaderName { get; set; }
        public List<PersonalPoi> PersonalPois => this;
    }
}
