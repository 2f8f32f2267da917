/*
 * Five IPanelContentFormat types, one per PanelType, describe what a panel shows. Each reports a
 * fixed PanelType and makes a new instance with the same settings in Clone. Initialize copies
 * settings only from a prototype of exactly its own type; otherwise it logs an error through
 * Atto's Core and keeps its current values. FormatPanel clones a panel's content when a split
 * creates a new panel, and PanelContentFormatFactory builds defaults through the parameterless
 * constructors.
 */
using Atto;
using CardCreator.Logic;
using Newtonsoft.Json;
using UnityEngine;

namespace CardCreator.Models
{
    public class IconPanelContentFormat : IPanelContentFormat
    {
        #region Text properties

        public PanelType PanelType { get { return PanelType.Icon; } }
        public Icon DefaultValue { get; set; }
        
        #endregion

        #region Constructors

        public IconPanelContentFormat(Icon defaultValue)
        {
            this.DefaultValue = defaultValue;
        }

        /// <summary>
        /// Defaults to an Icon built on empty IconImageData.
        /// </summary>
        public IconPanelContentFormat()
            : this(new Icon(new IconImageData()))
        {
        }
        
        #endregion

        #region Public methods
        
        public void Initialize(IPanelContentFormat prototype)
        {
            // Exact runtime-type comparison, so a derived type is rejected as well.
            if (prototype.GetType() != typeof(IconPanelContentFormat))
            {
                Core.Log.Error("Prototype type is not IconPanelContentFormat. Cannot initialize.");
                return;
            }
            // Reads the prototype through its Clone, which builds a new format around the
            // prototype's DefaultValue.
            var other = prototype.Clone() as IconPanelContentFormat;
            this.DefaultValue = other.DefaultValue;
        }
        
        public object Clone()
        {
            return new IconPanelContentFormat(DefaultValue);
        }

        #endregion
    }
    
    public class ImagePanelContentFormat : IPanelContentFormat
    {
        #region Text properties

        public PanelType PanelType { get { return PanelType.Image; } }

        public string Image { get; set; }
        public ImageFitMode FitMode { get; set; }
        public float Zoom { get; set; }
        public Vector2 Offset { get; set; }
        public Color Tint { get; set; }
        public string Mask { get; set; }

        #endregion

        #region Constructors

        public ImagePanelContentFormat(string image,
                                       ImageFitMode fitMode,
                                       float zoom,
                                       Vector2 offset,
                                       Color tint,
                                       string mask)
        {
            this.Image = image;
            this.FitMode = fitMode;
            this.Offset = offset;
            this.Zoom = zoom;
            this.Tint = tint;
            this.Mask = mask;
        }

        /// <summary>
        /// Defaults: no image or mask, Fit mode, zoom 1, no offset, and a Color.clear tint whose
        /// channels are all zero.
        /// </summary>
        public ImagePanelContentFormat()
            : this(string.Empty, 
                   ImageFitMode.Fit,
                   1f,
                   Vector2.zero,
                   Color.clear,
                   string.Empty)
        {
        }

        #endregion
        
        #region Public methods
        
        public void Initialize(IPanelContentFormat prototype)
        {
            // Same exact-type rule as the other formats; once it passes, the as-cast below cannot
            // yield null.
            if (prototype.GetType() != typeof(ImagePanelContentFormat))
            {
                Core.Log.Error("Prototype type is not ImagePanelContentFormat. Cannot initialize.");
                return;
            }
            var other = prototype as ImagePanelContentFormat;
            this.Image = other.Image;
            this.FitMode = other.FitMode;
            this.Zoom = other.Zoom;            
            this.Offset = other.Offset;
            this.Tint = other.Tint;
            this.Mask = other.Mask;
        }
        
        public object Clone()
        {
            return new ImagePanelContentFormat(Image,
                                               FitMode,
                                               Zoom,
                                               Offset,
                                               Tint,
                                               Mask);
        }

        #endregion
    }
    
    /// <summary>
    /// Carries no settings beyond its PanelType.
    /// </summary>
    public class NonePanelContentFormat : IPanelContentFormat
    {
        #region Text properties

        public PanelType PanelType { get { return PanelType.None; } }
        
        #endregion
                
        #region Public methods

        /// <summary>
        /// Accepts any prototype and changes nothing, as there is nothing to copy.
        /// </summary>
        public void Initialize(IPanelContentFormat prototype)
        {
        }

        public object Clone()
        {
            return new NonePanelContentFormat();
        }

        #endregion
    }
    
    public class ScanCodePanelContentFormat : IPanelContentFormat
    {
        #region Public properties

        public PanelType PanelType { get { return PanelType.ScanCode; } }
        public ScanCodeFormat Format { get; set; }
        public string Data { get; set; }
        public Color Color { get; set; }
        
        #endregion

        #region Constructors

        public ScanCodePanelContentFormat(ScanCodeFormat format, string data, Color color)
        {
            Format = format;
            Data = data;
            Color = color;
        }

        /// <summary>
        /// Defaults to QR format with empty data drawn in black.
        /// </summary>
        public ScanCodePanelContentFormat()
            : this(ScanCodeFormat.QR,
                   string.Empty,
                   Color.black)
        {
        }
        
        #endregion
        
        #region Public methods

        public void Initialize(IPanelContentFormat prototype)
        {
            // Same exact-type rule as the other formats.
            if (prototype.GetType() != typeof(ScanCodePanelContentFormat))
            {
                Core.Log.Error("Prototype type is not ScanCodePanelContentFormat. Cannot initialize.");
                return;
            }
            var other = prototype as ScanCodePanelContentFormat;
            this.Format = other.Format;
            this.Data = other.Data;
            this.Color = other.Color;
        }
        
        public object Clone()
        {
            return new ScanCodePanelContentFormat(Format, Data, Color);
        }
        
        #endregion
    }
    
    public class TextPanelContentFormat : IPanelContentFormat
    {
        /// <summary>
        /// Color32 channels map to 0..1 by dividing by 255. The text default is therefore an opaque
        /// near-black of about 0.078 per channel, and the outline default is white with zero alpha.
        /// </summary>
        public static readonly Color DefaultTextColor = new Color32(20, 20, 20, 255);
        public static readonly Color DefaultOutlineColor = new Color32(255, 255, 255, 0);

        #region Text properties

        public PanelType PanelType { get { return PanelType.Text; } }
        
        public string FontName { get; set; }
        public Font Font { get; set; }
        public int PreferredFontSize { get; set; }
        public float LineSpacing { get; set; }
        public float ImageScaling { get; set; }
        public Vector2 ImageOffset { get; set; }
        public Color Color { get; set; }
        public string DefaultValue { get; set; }
        public RichTextAnchor Anchor { get; set; }
        public Color OutlineColor { get; set; }
        public float OutlineDistance { get; set; }
        
        #endregion

        #region Constructors

        public TextPanelContentFormat(Font font,
                                      string fontName,
                                      int preferredFontSize,
                                      float lineSpacing,
                                      float imageScaling,
                                      Vector2 imageOffset,
                                      Color color,
                                      string defaultValue,
                                      RichTextAnchor anchor,
                                      Color outlineColor,
                                      float outlineDistance)
        {
            Font = font;
            FontName = fontName;
            PreferredFontSize = preferredFontSize;
            LineSpacing = lineSpacing;
            ImageScaling = imageScaling;
            ImageOffset = imageOffset;
            Color = color;
            DefaultValue = defaultValue;
            Anchor = anchor;
            OutlineColor = outlineColor;
            OutlineDistance = outlineDistance;
        }

        /// <summary>
        /// Defaults: preferred size 24, line spacing and image scaling 1, no image offset, empty
        /// default text, middle-center anchor, outline distance 1.
        /// </summary>
        public TextPanelContentFormat()
            : this(null,
                   string.Empty,
                   24,
                   1f,
                   1f,
                   Vector2.zero,
                   DefaultTextColor,
                   string.Empty,
                   RichTextAnchor.MiddleCenter,
                   DefaultOutlineColor,
                   1f)
        {
            // The null font passed above is replaced by the fallback font from the FontManager in
            // Atto's Core, so this constructor needs that manager available.
            var fontManager = Core.Get<FontManager>();
            Font = fontManager.LoadFont(FontManager.FallbackFont);
        }
        
        #endregion

        #region Public methods
        
        public void Initialize(IPanelContentFormat prototype)
        {
            if (prototype.GetType() != typeof(TextPanelContentFormat))
            {
                Core.Log.Error("Prototype type is not TextPanelContentFormat. Cannot initialize.");
                return;
            }
            var other = prototype as TextPanelContentFormat;
            this.FontName = other.FontName;
            // The prototype's Font object is shared, not reloaded from FontName.
            this.Font = other.Font;
            this.PreferredFontSize = other.PreferredFontSize;
            this.LineSpacing = other.LineSpacing;
            this.ImageScaling = other.ImageScaling;
            this.ImageOffset = other.ImageOffset;
            this.Color = other.Color;
            this.DefaultValue = other.DefaultValue;
            this.Anchor = other.Anchor;
            this.OutlineColor = other.OutlineColor;
            this.OutlineDistance = other.OutlineDistance;
        }
        
        public object Clone()
        {
            // The clone refers to the same Font object as this instance.
            return new TextPanelContentFormat(Font,
                                              FontName,
                                              PreferredFontSize,
                                              LineSpacing,
                                              ImageScaling,
                                              ImageOffset,
                                              Color,
                                              DefaultValue,
                                              Anchor,
                                              OutlineColor,
                                              OutlineDistance);
        }
        #endregion
    }
}
