/*
 * Keeps a short list of recently used colors in the DataBase and shows each as a button that
 * raises OnColorSelected with its color. AddRecentColor loads the stored list, moves or appends
 * the color, saves it and rebuilds the buttons through LoadRecentColors. Both public entry points
 * resolve the DataBase lazily on first use.
 */
using System;
using System.Collections.Generic;
using Atto;
using CardCreator.Services;
using CardCreator.Utils;
using MaterialUI;
using UnityEngine;

namespace CardCreator.UI
{
    public class RecentlyUsedColorsController : MonoBehaviour
    {
        /// <summary>
        /// Key for the stored Color32 array.
        /// </summary>
        private static readonly string RecentlyUsedColorsId = "RecentlyUsedColorsId";
        
        [Header("Prefabs")]
        [SerializeField] private MaterialButton colorPrefab;

        [Header("References")]
        [SerializeField] private RectTransform colorsContainer;
        
        private DataBase dataBase;
        private EventX<Color32> onColorSelected = new EventX<Color32>();
        private bool isInitializedAsAwake;

        public EventX<Color32> OnColorSelected => onColorSelected;

        public void Clear()
        {
            colorsContainer.ClearChildren();
        }

        public void LoadRecentColors()
        {
            InitializeAsAwake();
            
            // Old buttons are removed before the asynchronous load adds the new set.
            Clear();
            
            dataBase.Load<Color32[]>(RecentlyUsedColorsId).Done(colors =>
            {
                if (colors != null)
                {
                    for (int i = 0; i < colors.Length; i++)
                    {
                        // Get a closure so every reference to color is independent of each other, else
                        // the last value is used instead
                        Color32 color = colors[i];
                        
                        MaterialButton slot = Instantiate(colorPrefab, colorsContainer, false);
                        // Stored order runs oldest to newest, so moving each new button to the
                        // front shows the most recent color first.
                        slot.transform.SetAsFirstSibling();
                        slot.backgroundColor = colors[i];
                        
                        slot.buttonObject.onClick.AddListener(() =>
                        {
                            onColorSelected.Invoke(color);
                        });
                    }
                }
            });
        }

        public void AddRecentColor(Color32 color)
        {
            InitializeAsAwake();
            
            dataBase.Load<Color32[]>(RecentlyUsedColorsId).Then(colors =>
            {
                var recentColors = new List<Color32>(colors);
                // A color already in the list is moved to the end, becoming the most recent,
                // without changing the count.
                int existingColorIndex = recentColors.FindIndex(x => x.Equals(color));
                
                if (existingColorIndex != -1)
                {
                    recentColors.RemoveAt(existingColorIndex);
                }
                else if (recentColors.Count > 6)
                {
                    recentColors.RemoveRange(0, 1);
                }
                
                recentColors.Add(color);

                dataBase.Save(RecentlyUsedColorsId, recentColors.ToArray());
                
                LoadRecentColors();
            }).Catch(e =>
            {
                // When the load is rejected, the stored list is replaced with just this color; the
                // buttons are not rebuilt here.
                dataBase.Save(RecentlyUsedColorsId, new []{color});
            });
        }

        private void InitializeAsAwake()
        {
            // The lookup runs once; later calls reuse the cached DataBase.
            if (!isInitializedAsAwake)
            {
                dataBase = Core.Get<DataBase>();

                isInitializedAsAwake = true;
            }
        }
    }
}
