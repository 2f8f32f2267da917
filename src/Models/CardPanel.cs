/*
 * Holds one card's settings for a single panel: its own Id, the FormatPanelId that ties it to a
 * format panel, an enabled flag, padding, rotation and content. CardInfo finds panels by either Id
 * through GetPanel and GetFormatPanel.
 */
using System;
using CardCreator.Logic;

namespace CardCreator.Models
{
    /// <summary>
    /// Represents a decorated CardPanel from the CardFormat.
    /// </summary>
    public class CardPanel : IPanel
    {
        public Guid Id { get; private set; }
        /// <summary>
        /// Like Id, this has a private setter, so it is fixed once the constructor sets it.
        /// </summary>
        public Guid FormatPanelId { get; private set; }
        public bool IsEnabled { get; set; }
        public Settable<Padding> Padding { get; set; }
        public PanelRotationType Rotation { get; set; }
        public IPanelContent PanelContent { get; set; }


        public CardPanel(Guid id, Guid formatPanelId, bool isEnabled, Settable<Padding> padding, PanelRotationType rotation, IPanelContent panelContent)
        {
            Id = id;
            FormatPanelId = formatPanelId;
            IsEnabled = isEnabled;
            Padding = padding;
            Rotation = rotation;
            PanelContent = panelContent;
        }

        /// <summary>
        /// A new panel gets a fresh Guid, starts enabled, has an empty Settable padding and no
        /// rotation.
        /// </summary>
        public CardPanel(Guid formatPanelId, IPanelContent panelContent)
            : this(Guid.NewGuid(), formatPanelId, true, new Settable<Padding>(), PanelRotationType.None, panelContent) { }
    }
}
