/*
 * Pairs an optional scene id with a GoToEnd flag; the constructor sets both, but they stay
 * publicly settable.
 */
using System;

namespace LayersAppV3.Core.Models
{
    public class SceneToEnd
    {
        public Guid? Id { get; set; }
        public Boolean GoToEnd { get; set; }

        public SceneToEnd(Guid? id, bool goToEnd)
        {
            Id = id;
            GoToEnd = goToEnd;
        }
    }
}
