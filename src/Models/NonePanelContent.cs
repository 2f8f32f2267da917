/*
 * Placeholder content for a panel that shows nothing: it has no state, so it names no card,
 * serializes to an empty string and ignores prototypes and input.
 */
using System;

namespace CardCreator.Models
{
    public class NonePanelContent : IPanelContent, ICloneable
    {
        public PanelType PanelType
        {
            get { return PanelType.None; }
        }

        public string CardName
        {
            get { return string.Empty; }
        }

        public void Initialize(IPanelContent prototype)
        {
        }

        public object Clone()
        {
            return new NonePanelContent();
        }

        public string SerializeContent()
        {
            return "";
        }

        public void DeserializeContent(string serializedContent)
        {
        }
    } // End class
} // End namespace
