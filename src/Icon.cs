/*
 * Represents an icon as an IconImageData reference plus a primary and a secondary color. It
 * remembers whether each color was assigned, so unassigned colors stay out of the serialized text.
 * Parse and Serialize share a comma-separated "image,primary,secondary" layout, and the attribute
 * routes Json.NET through IconJsonConverter.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;
using Atto;
using CardCreator.Utils;


namespace CardCreator
{
	[JsonConverter(typeof(IconJsonConverter))]
	public class Icon
	{
		public IconImageData Image { get; set; }

		/// <summary>
		/// The default primary color alone does not count. A color counts only once its setter has
		/// run, including when it runs through the constructors.
		/// </summary>
		public bool IsSet => Image.ContainsData() || IsPrimaryColorSet || IsSecondaryColorSet;
		public Color PrimaryColor { 
			get => primaryColor;
			set {
				primaryColor = value;
				IsPrimaryColorSet = true;
			}
		}
		public Color SecondaryColor {
			get => secondaryColor;
			set {
				secondaryColor = value;
				IsSecondaryColorSet = true;
			}
		}

		public bool IsPrimaryColorSet { get; private set; }
		public bool IsSecondaryColorSet { get; private set; }

		private Color primaryColor = new Color32(0x42, 0x42, 0x42, 0xFF);
		private Color secondaryColor;

		public Icon()
		{
			Image = new IconImageData();
		}

		public Icon(IconImageData image)
		{
			Image = image;
		}

		public Icon(IconImageData image, Color primaryColor)
		{
			Image = image;
			PrimaryColor = primaryColor;
		}

		public Icon(IconImageData image, Color primaryColor, Color secondaryColor)
		{
			Image = image;
			PrimaryColor = primaryColor;
			SecondaryColor = secondaryColor;
		}

		public override bool Equals(object obj)
		{
			if(obj == null)
				return false;
			
			if(GetType() != obj.GetType())
				return false;

			Icon other = (Icon)obj;

			// The set flags take part in the comparison, so an icon whose primary color was
			// assigned the default grey is not equal to a fresh Icon with that same color.
			return
				Image.Equals(other.Image) &&
				IsPrimaryColorSet == other.IsPrimaryColorSet &&
				primaryColor == other.PrimaryColor &&
				IsSecondaryColorSet == other.IsSecondaryColorSet &&
				secondaryColor == other.SecondaryColor;
		}
		
		public override int GetHashCode()
		{
			var hash =
				((13 * 7 + Image.GetHashCode()) * 7 + 
				primaryColor.GetHashCode()) * 7 +
				secondaryColor.GetHashCode();
			return hash;
		}

		public static Icon Parse(string value)
		{
			Icon icon = new Icon();
			string[] iconParts = value.Split(',');
			// Anything other than exactly three parts, such as an image text that holds its own
			// comma, yields a blank Icon. Empty parts keep the defaults and leave their color
			// unset.
			if(iconParts.Length == 3)
			{
				if(!string.IsNullOrEmpty(iconParts[0]))
				{
					icon.Image = VectorImageDataUtils.Parse(iconParts[0]);
				}
				if(!string.IsNullOrEmpty(iconParts[1]))
				{
					icon.PrimaryColor = iconParts[1].HexadecimalToColor();
				}
				if(!string.IsNullOrEmpty(iconParts[2]))
				{
					icon.SecondaryColor = iconParts[2].HexadecimalToColor();
				}
			}
			return icon;
		}

		public string Serialize()
		{
			string value = VectorImageDataUtils.Serialize(Image);
			// Unset colors become empty fields, so a later Parse leaves them unset again.
			string primaryHexColor = IsPrimaryColorSet ? PrimaryColor.ToHexadecimal() : string.Empty;
			string secondaryHexColor = IsSecondaryColorSet ? SecondaryColor.ToHexadecimal() : string.Empty;
			return string.Format("{0},{1},{2}", value, primaryHexColor, secondaryHexColor);
		}
	}
}
