using System.Collections.Generic;

namespace SOLNOTEC.SDK.Host
{
    /// <summary>
    /// The configuration items an extension prompts the installer for in its one step, by id,
    /// with the values last applied.
    /// </summary>
    public class CPLLCSDKExtensionDefinition
    {
        public CPLLCSDKExtensionDefinition(string stepId)
        {
            this.stepId = stepId;
        }

        public string stepId { get; }

        public Dictionary<string, CPLLCSDKExtensionItem> Items { get; } = new Dictionary<string, CPLLCSDKExtensionItem>();

        public void addString(string id, string label, string title, string prompt, bool required, bool secret)
        {
            Items[id] = new CPLLCSDKExtensionItem() { Id = id, Label = label, Title = title, Prompt = prompt, Required = required, Secret = secret };
        }

        /// <summary>
        /// The applied value, null when the item is unknown or was never applied.
        /// </summary>
        public string getString(string id)
        {
            return Items.TryGetValue(id, out CPLLCSDKExtensionItem wItem) ? wItem.Value : null;
        }
    }

    public class CPLLCSDKExtensionItem
    {
        public string Id { get; set; }

        public string Label { get; set; }

        public string Title { get; set; }

        public string Prompt { get; set; }

        public bool Required { get; set; }

        public bool Secret { get; set; }

        public string Value { get; set; }
    }
}
