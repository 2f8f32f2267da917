/*
 * Cloneable panel formatting tied to a panel type and initialized from a prototype.
 */
using System;

namespace CardCreator.Models
{
    public interface IPanelContentFormat : ICloneable
    {
        PanelType PanelType { get; }

        void Initialize(IPanelContentFormat prototype);
    }
}
