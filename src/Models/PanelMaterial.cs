using System.Collections.Generic;
using Atto;
using DG.Tweening;
using UnityEngine;

namespace CardCreator.Models
{
    /// <summary>
    /// Fast structure to hold an image with its region and margin metrics.
    /// </summary>
    public class MaterialImage
    {
        public string Name { get; set; }
        public Padding Borders { get; set; }
        public Padding Padding { get; set; }
        public Sprite Image { get; set; }

        /// <summary>
        /// Creates a MaterialImage.
        /// </summary>
        /// <param name="name">The name to this image.</param>
        /// <param name="borders">The image borders, relative from each border to effectively calculate its size.</param>
        /// <param name="padding">The image padding, useful to render the image correctly.</param>
        /// <param name="image">The stored image.</param>
        public MaterialImage(string name, Padding borders, Padding padding, Sprite image)
        {
            Name = name;
            Borders = borders;
            Padding = padding;
            Image = image;
        }
    } // End class


    /// <summary>
    /// Defines a key-value pair to store and hold MaterialImage on a PanelMaterial class.
    /// </summary>
    public class MaterialImageEntry
    {
        public int Key;
        public MaterialImage Image;

        /// <summary>
        /// Creates a new MaterialImageEntry.
        /// </summary>
        /// <param name="key">The key to sort the image.</param>
        /// <param name="image">The image for the respective key.</param>
        public MaterialImageEntry(int key, MaterialImage image)
        {
            Key = key;
            Image = image;
        }
    } // End class

    /// <summary>
    /// Defines a material for panels. This will hold references to only one Image, but it will work
    /// like any other panel with vertical or horizontal layout. This structure also allows dynamic
    /// selection of images by defining a key value map.
    /// </summary>
    public class PanelMaterial
    {
        #region Properties
        public string Name { get; set; }
        public MaterialOrder Order { get; set; }
        public Color Tint { get; set; }
        public bool IsTintEditable { get; set; }
        public string Selector { get; set; }

        public int MinRange { get { return GetKey(0); } }
        /// <summary>
        /// With no images both MinRange and MaxRange are 0, because GetKey returns 0 for an
        /// out-of-range index.
        /// </summary>
        public int MaxRange { get { return GetKey(GetCachedSortedList().Count - 1); } }

        /// <summary>
        /// Returns the cached list itself, in ascending key order.
        /// </summary>
        public List<MaterialImageEntry> Images { get { return GetCachedSortedList(); } }
        #endregion /Properties


        #region Private Variables
        private Dictionary<int, MaterialImage> images;
        private List<MaterialImageEntry> cachedSortedList;
        /// <summary>
        /// Set whenever images change, so the sorted list is rebuilt lazily on the next read.
        /// </summary>
        private bool isDirty;
        #endregion /Private Variables


        #region Constructors
        public PanelMaterial()
        {
            images = new Dictionary<int, MaterialImage>();
            isDirty = true;
        }
        #endregion /Constructors


        #region Public Methods
        /// <summary>
        /// Dictionary.Add throws if the key is already present.
        /// </summary>
        public void AddImage(int key, MaterialImage image)
        {
            images.Add(key, image);
            isDirty = true;
        }

        /// <summary>
        /// Returns the image with the largest key not above the given key. For example, with keys
        /// 0, 10 and 20, a key of 15 selects 10. A key below the smallest key falls back to the
        /// first image. Returns null if there are no images.
        /// </summary>
        public MaterialImage GetImage(int key)
        {
            return Select(key, GetCachedSortedList());
        }
        #endregion /Public Methods


        #region Private Methods
        private int GetKey(int index)
        {
            var result = 0;

            if (index >= 0 && index < GetCachedSortedList().Count)
            {
                result = GetCachedSortedList()[index].Key;
            }

            return result;
        }

        private List<MaterialImageEntry> GetCachedSortedList()
        {
            if( isDirty )
            {
                cachedSortedList = GetSortedList( images );

                isDirty = false;
            }

            return cachedSortedList;
        }

        /// <summary>
        /// Provides a formal image selection from selector to a MaterialImage.
        /// </summary>
        /// <param name="key">The selection value that will compare against the key.</param>
        /// <param name="imagesList">The current list of images sorted.</param>
        /// <returns>MaterialImage associated or null.</returns>
        private MaterialImage Select(int key, List<MaterialImageEntry> imagesList)
        {
            MaterialImage image = null;

            if (imagesList.Count > 0)
            {
                bool found = false;
                int index = 0;

                // Stops at the first entry whose key is greater than the given key. Correctness
                // depends on the list being sorted in ascending order.
                for (int i = 0; !found && i < imagesList.Count; ++i)
                {
                    if (key >= imagesList[i].Key)
                    {
                        index = i;
                    }
                    else
                    {
                        found = true;
                    }
                }

                // index starts at 0 and is never negative, so this only keeps the first-entry
                // fallback.
                index = Mathf.Max(index, 0);
                image = imagesList[index].Image;
            }

            return image;
        }

		private List<MaterialImageEntry> GetSortedList( Dictionary<int, MaterialImage> images )
		{
			var sortedList = new List<MaterialImageEntry>();

			foreach( var kvPair in images )
			{
				InsertSorted( sortedList, new MaterialImageEntry( kvPair.Key, kvPair.Value ) );
			}

			return sortedList;
		}

		/// <summary>
		/// Linear insertion after all entries with an equal or smaller key. This keeps the list in
		/// ascending order.
		/// </summary>
		private void InsertSorted( List<MaterialImageEntry> list, MaterialImageEntry item )
		{
			var found = false;
			var index = 0;

			for( var i = 0; !found && i < list.Count; ++i )
			{
				if( item.Key >= list[i].Key )
				{
					index = i + 1;
				}
				else
				{
					found = true;
				}
			}

			list.Insert( index, item );
		}
        #endregion /Private Methods
    } // End class
} // End namespace
