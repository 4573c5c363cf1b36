using System;
using System.Collections.Generic;

namespace LayersDTO.Templating
{
    /// <summary>
    /// Represent a olymp scene containing templates that are actions and text
    /// </summary>
    public class Scene : IScene
    {
        /// <summary>
        /// Gets or sets the scene id
        /// </summary>
        /// <value>
        /// The unique id.
        /// </value>
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets the sort order.
        /// </summary>
        /// <value>
        /// The sort order.
        /// </value>
        public int SortOrder { get; set; }

        /// <summary>
        /// Gets or sets the scene name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the templates.
        /// </summary>
        /// <value>
        /// The templates.
        /// </value>
        public List<BaseTemplate> Templates { get; set; }

        /// <summary>
        /// Gets or sets the user identifier.
        /// </summary>
        /// <value>
        /// The user identifier.
        /// </value>
        public string UserId { get; set; }

        /// <summary>
        /// Parent point id as a string, matching Poi.Id.
        /// </summary>
        public string PoiId { get; set; }
    }
}
