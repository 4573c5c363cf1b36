/*
 * Names a template to trigger by its string id, optionally with the current scene.
 */
using System;

namespace LayersAppV3.Core.Models
{
    public class TriggerTemplateAction
    {
        public string TemplateId { get; set; }
        public Guid? CurrentSceneId { get; set; }
    }
}
