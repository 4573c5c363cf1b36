/*
 * Navigation argument that carries only a layer Guid, set by the constructor, rather than a full
 * Layer object as QrLayerArgument does.
 */
using System;

namespace LayersDTO
{
    public class QrLayerIdArgument : INavigationArgument
    {
        /// <summary>
        /// indentifies the layer
        /// </summary>
        public Guid LayerId { get; set; }

        public QrLayerIdArgument(Guid layerId)
        {
            LayerId = layerId;
        }
    }
}
