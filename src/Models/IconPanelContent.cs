using System;
using System.Linq;
using CardCreator.Logic;

namespace CardCreator.Models
{
	/// <summary>
	/// Represents a panel designated for one icon.
	/// </summary>
	public class IconPanelContent : IPanelContent, System.ICloneable
	{
		private FontManager fontManager;

		public PanelType PanelType
		{
			get { return PanelType.Icon; }
		}

		public string CardName
		{
			get { return Icon.Image.IconName; }
		}

		public Icon Icon { get; set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="CardCreator.Models.IconPanelContent"/> class.
		/// This is used only when initializing panel format content, from inspector.
		/// </summary>
		public IconPanelContent()
		{
			Icon = new Icon(new IconImageData());
		}

		public IconPanelContent(Icon icon)
		{
			Icon = icon;
		}
		
		public void Initialize(IPanelContent prototype)
		{
			fontManager = Atto.Core.Get<FontManager>();

			// The exact type must match; a subclass is refused, and after logging the method
			// returns with Icon unchanged.
			if(prototype.GetType() != typeof(IconPanelContent))
			{ 
                Atto.Core.Log.Error("prototype's type is not IconPanelContent. Can't initialize.");
				return;
            }

			// Icon is taken from a clone of the prototype; that clone shares the same Icon object.
			var typedPrototype = prototype.Clone() as IconPanelContent;

			Icon = typedPrototype.Icon;
		}

		public object Clone()
        {
            // Shallow copy: the new content shares this Icon instance.
            return new IconPanelContent(this.Icon); 
        }
        
        public string SerializeContent()
		{
			if (Icon.Image != null && Icon.Image.IconSetName != null && Icon.Image.IconName != null)
			{
				// The format is "icon:" + IconSetName + "[" + IconName + "]"; DeserializeContent
				// splits it on the brackets.
				return "icon:" + Icon.Image.IconSetName + "[" + Icon.Image.IconName + "]";
			}
			// Written when the image or either name is null.
			return "icon:Empty";
		}

		public void DeserializeContent( string serializedContent)
			{
				// For example "icon:Set[Name]" gives ["Set", "Name", ""]. Input with no '[' leaves
				// one element and yields empty image data.
				string[] extractMatches = serializedContent.Replace("icon:", "").Split(new char[2] {'[',']'});
				string iconSetName = extractMatches[0];
				string iconName = extractMatches.Length > 1 ? extractMatches[1] : null;

				IconImageData imageData = iconName != null ? new IconImageData(iconSetName, iconName) : new IconImageData();
				
				// The existing Icon's colors are kept, so Icon must not be null here.
				Icon = new Icon(imageData, Icon.PrimaryColor, Icon.SecondaryColor);
			}
	}
}
