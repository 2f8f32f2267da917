/*
 * Inspector field kinds, numbered 0 to 15: toggles, sliders, text and numeric inputs, and editors
 * for font, icon, color, alignments, dropdowns, padding, buttons, panel material and 2D vectors.
 */
namespace CardCreator.UI
{
    public enum InspectorFieldType
    {
        Toggle = 0,
        Slider = 1,
        TextInput = 2,
        TextboxInput = 3,
        NumericInput = 4,
        Font = 5,
        Icon = 6,
        Color = 7,
        HorizontalAlignment = 8,
        VerticalAlignment = 9,
        TextAlignment = 10,
        Dropdown = 11,
        Padding = 12,
        Buttons = 13,
        PanelMaterial = 14,
        Vector2 = 15,
    }
}
