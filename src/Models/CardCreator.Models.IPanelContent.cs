/*
 * Cloneable panel content that reports its panel type and card name, initializes from a prototype
 * and converts to and from a string.
 */
using System;

namespace CardCreator.Models
{
    public interface IPanelContent : ICloneable
    {
        PanelType PanelType { get; }

        string CardName { get; }

        void Initialize(IPanelContent prototype);

        string SerializeContent();

        void DeserializeContent(string serializedContent);
    }
}
