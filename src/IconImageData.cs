/*
 * Unity-serializable pair of an icon set name and an icon name that identifies one gallery image.
 * ContainsData and ToString require both names to be non-empty, and ToString gives "set/name", the
 * same key form IconImageManager builds. Equals and GetHashCode compare both names by value, and
 * two null names count as equal.
 */
using System.Collections.Generic;
using UnityEngine;


namespace CardCreator
{
	[System.Serializable]	
	public class IconImageData
	{
		[SerializeField] private string iconSetName;
		[SerializeField] private string iconName;

		public string IconSetName{
			get => iconSetName;
			set => iconSetName = value;
		}
		public string IconName{
			get => iconName;
			set => iconName = value;
		}

		public IconImageData(){}
		public IconImageData( string iconSetName, string iconName ){
			IconSetName = iconSetName;
			IconName = iconName;
		}

		public bool ContainsData(){
			return ( !string.IsNullOrEmpty(iconSetName) && !string.IsNullOrEmpty(iconName) );
		}
		
		public override int GetHashCode()
		{
			var hashCode = 2081640914;
			// EqualityComparer<string>.Default hashes a null name without throwing.
			hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(iconSetName);
			hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(iconName);
			return hashCode;
		}
		public override bool Equals(object obj){
			IconImageData p = obj as IconImageData;
			return p != null && string.Equals( p.iconSetName, iconSetName ) && string.Equals( p.iconName, iconName );
		}

		public override string ToString(){
			if( !string.IsNullOrEmpty(iconSetName) && !string.IsNullOrEmpty(iconName) )
				return iconSetName + "/" + iconName;
			else return "";
		}
	}
}
