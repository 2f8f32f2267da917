/*
 * Builds the dropdown of card-size presets for the current blueprint and turns a pick into width
 * and height commands. Start fetches the settings, format and history managers and fills the
 * preset table. LoadFormatPresets must run after that to rebuild the dropdown options: first a
 * swap entry, then one entry per preset labelled in the user's preferred unit. Choosing an option
 * queues a grouped width-and-height command on the history manager instead of changing the layout
 * directly.
 */
using System.Collections.Generic;
using UnityEngine;
using CardCreator.Logic;
using CardCreator.Models;
using MaterialUI;
using CardCreator.UI;

public class CardPresetsController : MonoBehaviour
{
    [SerializeField]
    private MaterialButton dropdownButton;
    [SerializeField]
    private MaterialDropdown dropdown;
    /// <summary>
    /// Millimetre sizes are what get applied; inch sizes only appear in labels.
    /// </summary>
    private List<CardFormatPreset> formatPresets;
    public VectorImageData swapIcon;
    public VectorImageData formatIcon;

    private FormatManager formatManager;
    private SettingsManager settingsManager;
    private HistoryManager historyManager;

    private void Start()
    {
        settingsManager = Atto.Core.Get<SettingsManager>();
        formatManager = Atto.Core.Get<FormatManager>();
        historyManager = Atto.Core.Get<HistoryManager>();

        DefineFormatPresets();
    }

    private void DefineFormatPresets()
    {
        formatPresets = new List<CardFormatPreset>();

        formatPresets.Add(new CardFormatPreset
        {
            formatName = "Standard Poker",
            formatDescription = "MTG, Pokemon",
            dimensionInInches = new Vector2(2.5f, 3.5f),
            dimensionInMm = new Vector2(63.5f, 88.9f)
        });

        formatPresets.Add(new CardFormatPreset
        {
            formatName = "Standard Bridge",
            formatDescription = "Fury of Dracula",
            dimensionInInches = new Vector2(2.24f, 3.5f),
            dimensionInMm = new Vector2(57f, 88.9f)
        });

        formatPresets.Add(new CardFormatPreset
        {
            formatName = "Mini",
            formatDescription = "Ticket to Ride",
            dimensionInInches = new Vector2(1.69f, 2.62f),
            dimensionInMm = new Vector2(44f, 68f)
        });

        formatPresets.Add(new CardFormatPreset
        {
            formatName = "Squared",
            formatDescription = "El Grande, Power Grid",
            dimensionInInches = new Vector2(2.75f, 2.75f),
            dimensionInMm = new Vector2(70f, 70f)
        });

        formatPresets.Add(new CardFormatPreset
        {
            formatName = "Large",
            formatDescription = "Tarot, Dixit",
            dimensionInInches = new Vector2(3.15f, 4.72f),
            dimensionInMm = new Vector2(80f, 120f)
        });

        formatPresets.Add(new CardFormatPreset
        {
            formatName = "Micro Business Card",
            formatDescription = "Thumb size",
            dimensionInInches = new Vector2(3f, 1f),
            dimensionInMm = new Vector2(76f, 25f)
        });

        formatPresets.Add(new CardFormatPreset
        {
            formatName = "Business Card",
            formatDescription = "Wallet size",
            dimensionInInches = new Vector2(3.5f, 2f),
            dimensionInMm = new Vector2(89f, 51f)
        });

        formatPresets.Add(new CardFormatPreset
        {
            formatName = "Postcard",
            formatDescription = "A6",
            dimensionInInches = new Vector2(5.8f, 4.1f),
            dimensionInMm = new Vector2(148f, 105f)
        });
    }

    public void LoadFormatPresets()
    {
        // Clearing first keeps repeated calls from stacking duplicate entries, and keeps the swap
        // action at index 0 with the presets after it in table order.
        dropdown.optionDataList.options.Clear();

        dropdown.optionDataList.options.Add(new OptionData
        {
            text = I2.Loc.LocalizationManager.GetTranslation("Blueprint/SwapPreset"),
            imageData = new ImageData(swapIcon),
            onOptionSelected = SwapWidthAndHeight
        });

        for (int i = 0; i < formatPresets.Count; i++)
        {
            // Copied into a fresh local on each pass so each option's callback captures its own
            // preset rather than the shared loop index.
            CardFormatPreset currentFormatPreset = formatPresets[i];

            OptionData formatPresetOption = new OptionData(
                currentFormatPreset.GetDisplayName(settingsManager.PreferredMagnitude),
                new ImageData(formatIcon),
                () =>
                {
                    ApplyPresetToCurrentBlueprint(currentFormatPreset);
                }
            );

            dropdown.optionDataList.options.Add(formatPresetOption);
        }
    }

    /// <summary>
    /// Width comes from dimensionInMm.x and height from dimensionInMm.y, so a preset such as
    /// Postcard (148 × 105) gives a landscape card.
    /// </summary>
    public void ApplyPresetToCurrentBlueprint(CardFormatPreset preset)
    {
        ICommand widthCommand = CommandCatalog.SetWidth(preset.dimensionInMm.x);
        ICommand heightCommand = CommandCatalog.SetHeight(preset.dimensionInMm.y);

        // Both size changes are combined into one command before being queued.
        ICommand groupCommand = CommandCatalog.GetGroupedCommand(widthCommand, heightCommand);

        historyManager.EnqueueAction(groupCommand);
    }

    /// <summary>
    /// Reads the current layout size and writes each side into the other, so a 63.5 × 88.9 card
    /// becomes 88.9 × 63.5.
    /// </summary>
    private void SwapWidthAndHeight()
    {
        LayoutSettings settings = formatManager.CardFormat.LayoutSettings;

        ICommand heightToWidthCommand = CommandCatalog.SetWidth(settings.Height);
        ICommand widthToHeightCommand = CommandCatalog.SetHeight(settings.Width);

        ICommand groupCommand = CommandCatalog.GetGroupedCommand(heightToWidthCommand, widthToHeightCommand);

        historyManager.EnqueueAction(groupCommand);
    }

    /// <summary>
    /// One preset row; the name, description and both size pairs are plain data filled in
    /// DefineFormatPresets.
    /// </summary>
    public class CardFormatPreset
    {
        public string formatName;
        public string formatDescription;
        public Vector2 dimensionInMm;
        public Vector2 dimensionInInches;

        public string GetDisplayName(Magnitude magnitude)
        {
            // With Magnitude.mm the Postcard entry reads "Postcard [148 × 105] (A6)".
            return formatName + " [" + GetFormattedMagnitude(magnitude) + "] (" + formatDescription + ")";
        }

        public string GetFormattedMagnitude(Magnitude magnitude)
        {
            // Stays empty for any Magnitude other than mm and inch, which leaves empty brackets in
            // the display name.
            string formattedMagnitude = "";

            switch (magnitude)
            {
                case Magnitude.mm:
                    formattedMagnitude = dimensionInMm.x + " × " + dimensionInMm.y;
                    break;
                case Magnitude.inch:
                    formattedMagnitude = dimensionInInches.x + " × " + dimensionInInches.y;
                    break;
            }

            return formattedMagnitude;
        }
    }
}
