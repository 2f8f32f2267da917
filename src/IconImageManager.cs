/*
 * Finds icon sets and icon PNGs on disk and loads them as textures or sprites. It keeps static
 * caches of the gallery path, the set names and the icon names of each set. Two roots are
 * searched: an assets/icon_gallery folder inside the latest opened project, which takes
 * precedence, and an IconGallery folder beside the application. The public name and texture
 * lookups first call Initialize, which resolves the gallery path and set list on first use.
 * ClearCache drops every cache, so the next call rescans the disk.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Atto;
using CardCreator.Logic;


namespace CardCreator
{
	public static class IconImageManager
	{
		private const string iconGalleryFolder = "/IconGallery";
		private static string iconGalleryPath;
		private static List<string> iconSetNames;
		private static Dictionary<string, List<string>> icons;

		private static Dictionary<string, Texture> iconTextures;

		#region Init and reset 

		private static void Initialize()
		{
			if(iconGalleryPath == null) GetIconSetNames();
			if(icons == null) icons = new Dictionary<string, List<string>>();
			if(iconTextures == null) iconTextures = new Dictionary<string, Texture>();
		}

		public static void ClearCache()
		{
			iconGalleryPath = null;
			iconSetNames = null;
			icons = null;
			iconTextures = null;
		}

		#endregion

		public static List<string> GetIconSetNames()
		{
			if(iconGalleryPath == null)
			{
				// In the editor dataPath is the Assets folder, so one '..' reaches the project
				// root. In a build it is '<App>_Data', so a second '..' is added:
				// "D:/Tools/App/App_Data" gives "D:/Tools/IconGallery". The path is normalised
				// only when the folder exists.
				iconGalleryPath = Application.dataPath + "/.." + (Application.isEditor? "" : "/..") + iconGalleryFolder;

				if(Directory.Exists(iconGalleryPath)) iconGalleryPath = Path.GetFullPath(iconGalleryPath);
			}

			// Project sets are listed before gallery sets, and a set name present in both roots
			// appears twice.
			if(iconSetNames == null)
			{
				iconSetNames = new List<string>();

				ProjectManager projectManager = Core.Get<ProjectManager>();
				if(projectManager != null && projectManager.LatestOpenedProject != null)
				{
					string projectIconSetsPath = projectManager.LatestOpenedProject.Directory.FullName + "/assets/icon_gallery/";
					if(Directory.Exists(projectIconSetsPath))
					{
						List<string> directories = Directory.GetDirectories(projectIconSetsPath).ToList();
						foreach(string directory in directories)
						{
							iconSetNames.Add(Path.GetFileName(directory));
						}
					}
				}

				if(Directory.Exists(iconGalleryPath))
				{
					List<string> directories = Directory.GetDirectories(iconGalleryPath).ToList();
					foreach(string directory in directories)
					{
						iconSetNames.Add(Path.GetFileName(directory));
					}
				}
			}

			return iconSetNames;
		}

		public static List<string> GetIconNames(string iconSetName)
		{
			Initialize();

			if(!icons.ContainsKey(iconSetName))
			{
				// The names in each set are read once and then cached. The gallery folder is used
				// unless the project has a folder with the same set name. Directory.GetFiles
				// throws here if neither folder exists.
				string path = iconGalleryPath + "/" + iconSetName;

				ProjectManager projectManager = Core.Get<ProjectManager>();
				if(projectManager != null && projectManager.LatestOpenedProject != null)
				{
					string projectIconSetPath = projectManager.LatestOpenedProject.Directory.FullName + "/assets/icon_gallery/" + iconSetName;
					if(Directory.Exists(projectIconSetPath))
						path = projectIconSetPath;
				}

				List<string> iconFiles = Directory.GetFiles(path, "*.png").ToList();
				List<string> iconNames = new List<string>();

				foreach(string icon in iconFiles)
				{
					// Files whose full path contains a comma are skipped, since a comma would
					// split Icon's serialized text into extra parts.
					if(!icon.Contains(','))
						iconNames.Add(Path.GetFileNameWithoutExtension(icon));
				}
				icons.Add(iconSetName, iconNames);
			}

			return icons[iconSetName];
		}

		public static bool HasIconSpriteCached(IconImageData iconImageData)
		{
			return HasIconSpriteCached(iconImageData.IconSetName, iconImageData.IconName);
		}

		public static bool HasIconSpriteCached(string iconSetName, string iconName)
		{
			return false;
		}
		
		public static bool TryGetIconSprite(IconImageData iconImageData, out Sprite sprite)
		{
			return TryGetIconSprite(iconImageData.IconSetName, iconImageData.IconName, out sprite, true);
		}

		/* Gets the sprite for the given set and icon and returns whether the icon was found */
		public static bool TryGetIconSprite(string iconSetName, string iconName, out Sprite sprite, bool markNonReadable = true)
		{
			Texture2D iconTexture = null;
			bool found = TryGetIconTexture(iconSetName, iconName, out iconTexture, markNonReadable);

			if(iconTexture != null)
			{
				// The sprite uses the whole texture with a centred pivot at 100 pixels per unit.
				// Because a failed load hands back the MissingTexture resource, a sprite can be
				// built even when found is false.
				sprite = Sprite.Create(iconTexture, new Rect(0, 0, iconTexture.width, iconTexture.height), new Vector2(0.5f, 0.5f), 100.0f);

				return found;
			}
			
			sprite = null;
			return found;
		}

		public static bool TryGetIconTexture(IconImageData iconImageData, out Texture2D texture)
		{
			return TryGetIconTexture(iconImageData.IconSetName, iconImageData.IconName, out texture);
		}

		public static bool TryGetIconTexture(string iconSetName, string iconName, out Texture2D texture, bool markNonReadable = true)
		{
			Initialize();

			bool found = false;
			texture = null;
			
			// Null or empty names return false with a null texture, and nothing is logged.
			if(!string.IsNullOrEmpty(iconSetName) && !string.IsNullOrEmpty(iconName))
			{
				// Check if we have the texture for the actual icon created, if so, we don't have to do anything, if not, look for the icon in the gallery & create the texture
				string iconId = iconSetName + "/" + iconName;
				if(iconTextures.ContainsKey(iconId))
				{
					found = iconTextures[iconId]? true : false;
				}
				else
				{
					string path = iconGalleryPath + "/" + iconId + ".png";

					ProjectManager projectManager = Core.Get<ProjectManager>();
					if(projectManager != null && projectManager.LatestOpenedProject != null)
					{
						string projectIconSetPath = projectManager.LatestOpenedProject.Directory.FullName + "/assets/icon_gallery/" + iconSetName;
						// The project path is used when the project has that set folder, or when
						// the gallery has no such file. In the second case a missing icon is
						// reported with the project path.
						if(Directory.Exists(projectIconSetPath) || !File.Exists(path))
							path = projectIconSetPath + "/" + iconName + ".png";
					}

					try
					{
						byte[] loadedTexture = File.ReadAllBytes(path);

						// The 2x2 size is a placeholder. LoadImage resizes the texture to the
						// PNG's size, and markNonReadable drops the CPU-side copy after upload.
						texture = new Texture2D(2, 2);
						texture.LoadImage(loadedTexture, markNonReadable);

						found = true;
					}
					catch(Exception)
					{
						// Do not throw, just use the missing texture icon
						texture = Resources.Load<Texture2D>("Images/MissingTexture");
						Debug.LogError("Icon not found: " + path);
						found = false;
					}
				}
			}

			return found;
		}

	}
}
