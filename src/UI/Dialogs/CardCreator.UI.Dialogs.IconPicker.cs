/*
 * Dialog for picking an icon from the icon sets known to IconImageManager, with optional primary
 * and secondary colors, returning an Icon through a callback. Initialize seeds the colors and the
 * selection, fills the set dropdown, recent icons and quick-color swatches, then Refresh updates
 * the preview and rebuilds the icon grid. The grid is rebuilt by a coroutine that gathers names
 * from the selected set, or from every set while a search is active, merges entries whose
 * normalized names repeat, sorts them and creates buttons a few per frame; populateCoroutine
 * tracks that coroutine so a new rebuild or Hide stops the running one first. OK and Clear pass a
 * result to the affirmative callback and push both colors into recent-color lists of at most ten
 * in the DataBase; Cancel only calls the dismissive callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CardCreator.Services;
using CardCreator.Utils;
using DG.Tweening;
using MaterialUI;
using RSG;
using UnityEngine;
using UnityEngine.UI;

namespace CardCreator.UI.Dialogs
{
    public class IconPicker : MaterialUI.MaterialDialog
    {
        /// <summary>
        /// DataBase keys under which the recently used primary and secondary colors are stored as
        /// Color32 arrays.
        /// </summary>
        private static readonly string QuickPrimaryColorsId = "IconPickerQuickPrimaryColors";
        private static readonly string QuickSecondaryColorsId = "IconPickerQuickSecondaryColors";

        /// <summary>
        /// Static, so the chosen set index carries over between dialog instances; Initialize starts
        /// from it and OnGroupSelected updates it.
        /// </summary>
        private static int LastSelectedSet;

        [Header("Prefabs")]
        [SerializeField]
        protected Button iconButtonPrefab;

        [Header("References")]
        [SerializeField]
        protected Image backgroundImage;
        [SerializeField]
        protected MaterialDropdown iconGroupDropdown;
        [SerializeField]
        protected Image previewIcon;
        [SerializeField]
        protected Text previewName;
        [SerializeField]
        public MaterialInputField materialInputField;
        [SerializeField]
        protected ScrollRect iconGridScrollRect;
        [Space]
        [SerializeField]
        protected RectTransform colorPickersContainer;
        [SerializeField]
        protected ColorInputField primaryColorPicker;
        [SerializeField]
        protected ColorInputField secondaryColorPicker;
        [Space]
        [SerializeField]
        protected GridLayoutGroup gridLayout;
        [Space]
        [SerializeField]
        protected RecentlyUsedIconsController recentIconsController;

        [Header("Settings")]
        [SerializeField]
        protected Color defaultPrimaryColor = new Color32(255, 255, 255, 253);
        [SerializeField]
        protected Color defaultSecondaryColor = new Color32(89, 191, 215, 225);

        /// <summary>
        /// Fetched in Awake, which has to run before Initialize because the quick-color loading
        /// uses it.
        /// </summary>
        private DataBase dataBase;
        private Vector2 initialSize;
        private Action<Icon> onAffirmativeClicked;
        private Action onDismissiveClicked;
        /// <summary>
        /// Currently highlighted icon; RefreshPreview reads its IconName, so it must be non-null
        /// before any refresh.
        /// </summary>
        private IconImageData iconSelected;
        private Color primaryColor;
        private Color secondaryColor;
        /// <summary>
        /// Index into IconImageManager.GetIconSetNames(); Refresh and RefreshIconGroup index with
        /// it directly whenever at least one set exists.
        /// </summary>
        private int selectedSet;
        /// <summary>
        /// MaterialButtons of the current grid, emptied at the start of each rebuild.
        /// </summary>
        private List<MaterialButton> iconsCache;
        /// <summary>
        /// Running color tweens, reset to null by their OnComplete callbacks when they finish.
        /// </summary>
        private Tweener primaryColorTween;
        private Tweener secondaryColorTween;
        private bool requirePrimaryColor;
        private bool requireSecondaryColor;
        /// <summary>
        /// Grid rebuild in progress, or null once it has completed.
        /// </summary>
        private IEnumerator populateCoroutine;

        /// <summary>
        /// Captures the dialog's starting size, which Initialize restores on every opening.
        /// </summary>
        protected void Awake()
        {
            dataBase = Atto.Core.Get<DataBase>();
            initialSize = base.rectTransform.sizeDelta;
            iconsCache = new List<MaterialButton>();
        }

        /// <summary>
        /// Wraps the image data in a new Icon and defers to the Icon overload.
        /// </summary>
        public void Initialize(IconImageData defaultIcon, Action<Icon> onAffirmativeClicked, Action onDismissiveClicked, bool requirePrimaryColor, bool requireSecondaryColor)
        {
            Initialize(new Icon(defaultIcon), onAffirmativeClicked, onDismissiveClicked, requirePrimaryColor, requireSecondaryColor);
        }

        public void Initialize(Icon defaultIcon, Action<Icon> onAffirmativeClicked, Action onDismissiveClicked, bool requirePrimaryColor, bool requireSecondaryColor)
        {
            // Colors are applied without animation so the dialog opens already showing them.
            SetPrimaryColor(defaultIcon.IsPrimaryColorSet ? defaultIcon.PrimaryColor : defaultPrimaryColor, false);
            SetSecondaryColor(defaultIcon.IsSecondaryColorSet ? defaultIcon.SecondaryColor : defaultSecondaryColor, false);
            // The pickers are updated separately because SetPrimaryColor and SetSecondaryColor
            // only recolor the preview and background images.
            primaryColorPicker.UpdateColor((Color32)primaryColor, false);
            secondaryColorPicker.UpdateColor((Color32)secondaryColor, false);

            // The whole picker container is hidden when neither color is needed; otherwise each
            // picker is shown according to its own flag.
            if (!requirePrimaryColor && !requireSecondaryColor)
            {
                colorPickersContainer.gameObject.SetActive(false);
            }
            else
            {
                colorPickersContainer.gameObject.SetActive(true);
                primaryColorPicker.gameObject.SetActive(requirePrimaryColor);
                secondaryColorPicker.gameObject.SetActive(requireSecondaryColor);
            }

            this.requirePrimaryColor = requirePrimaryColor;
            this.requireSecondaryColor = requireSecondaryColor;
            this.onAffirmativeClicked = onAffirmativeClicked;
            this.onDismissiveClicked = onDismissiveClicked;
            // May be null here; InitializeSelectedIcon then chooses a default, and it must run
            // before Refresh, which dereferences iconSelected.
            iconSelected = defaultIcon.Image;

            InitializeSelectedIcon();
            InitializeDropdown();
            InitializeRecentlyUsedIcons();
            InitializeQuickColors();

            base.rectTransform.sizeDelta = initialSize;
            // Replaces any index set by InitializeSelectedIcon, so the grid opens on the set last
            // chosen in any picker.
            selectedSet = LastSelectedSet;
            Refresh(false);
        }

        /// <summary>
        /// Reselecting the current set is ignored; otherwise the index is stored in the instance
        /// and static fields, the search text is cleared and the grid shows only that set.
        /// </summary>
        public void OnGroupSelected(int value)
        {
            if (value == selectedSet)
            {
                return;
            }

            LastSelectedSet = value;
            selectedSet = value;
            materialInputField.inputField.text = string.Empty;
            Refresh(false);
        }

        public void SetPrimaryColor(Color color)
        {
            SetPrimaryColor(color, true);
        }

        /// <summary>
        /// Does nothing when the color is unchanged, so repeated calls do not restart a tween. When
        /// animating, any running primary tween is killed and the preview icon's color moves to the
        /// target over 0.5 s; primaryColor is updated at once, so later reads and BuildResult see
        /// the target value even mid-tween.
        /// </summary>
        public void SetPrimaryColor(Color color, bool animate)
        {
            if (color == primaryColor)
            {
                return;
            }

            if (animate)
            {
                KillTweenerIfNotNull(primaryColorTween);
                primaryColorTween = DOTween.To(() => previewIcon.color, x => previewIcon.color = x, color, 0.5f)
                    .OnComplete(() => primaryColorTween = null);
            }
            else
            {
                previewIcon.color = color;
            }
            primaryColor = color;
        }

        public void SetSecondaryColor(Color color)
        {
            SetSecondaryColor(color, true);
        }

        /// <summary>
        /// Same as SetPrimaryColor, but for the background image and secondaryColor.
        /// </summary>
        public void SetSecondaryColor(Color color, bool animate)
        {
            if (color == secondaryColor)
            {
                return;
            }

            if (animate)
            {
                KillTweenerIfNotNull(secondaryColorTween);
                secondaryColorTween = DOTween.To(() => backgroundImage.color, x => backgroundImage.color = x, color, 0.5f)
                    .OnComplete(() => secondaryColorTween = null);
            }
            else
            {
                backgroundImage.color = color;
            }
            secondaryColor = color;
        }

        public void OnIconSelected(IconImageData data)
        {
            // Reference comparison: clicking the instance already held is ignored, while an equal
            // IconImageData created separately, as each grid rebuild does, still counts as a
            // change.
            if ((object)data == (object)iconSelected)
            {
                return;
            }

            iconSelected = data;
            RefreshPreview(false);
            LayoutRebuilder.MarkLayoutForRebuild(iconGridScrollRect.GetComponent<RectTransform>());
        }

        /// <summary>
        /// Empty text restores the selected set's grid; any other text searches every set, matching
        /// as a case-sensitive substring of the raw icon name.
        /// </summary>
        public void OnSearchChanged(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                Refresh(false);
            }
            else
            {
                RefreshIconEntries(IconImageManager.GetIconSetNames(), value);
            }
            // After the grid changes, the scroll position is clamped back into 0..1.
            iconGridScrollRect.verticalNormalizedPosition = Mathf.Clamp01(iconGridScrollRect.verticalNormalizedPosition);
            LayoutRebuilder.MarkLayoutForRebuild(iconGridScrollRect.GetComponent<RectTransform>());
        }

        /// <summary>
        /// Both colors are saved to the quick lists even when their pickers are hidden; the result
        /// is also recorded as a recent icon before the callback runs.
        /// </summary>
        public void OnOkButtonClicked()
        {
            Icon result = BuildResult();
            recentIconsController.AddRecentIcon(result);
            SaveLastUsedColor(QuickPrimaryColorsId, primaryColor);
            SaveLastUsedColor(QuickSecondaryColorsId, secondaryColor);
            if (onAffirmativeClicked != null)
            {
                onAffirmativeClicked(result);
            }
            Hide();
        }

        /// <summary>
        /// Only notifies the dismissive callback; no colors or recent icons are stored.
        /// </summary>
        public void OnCancelButtonClicked()
        {
            if (onDismissiveClicked != null)
            {
                onDismissiveClicked();
            }
            Hide();
        }

        /// <summary>
        /// Returns an Icon built with no image, carrying only the required colors; colors are saved
        /// as for OK, but nothing is added to the recent icons.
        /// </summary>
        public void OnClearButtonClicked()
        {
            Icon result = new Icon();
            if (requirePrimaryColor)
            {
                result.PrimaryColor = primaryColor;
            }
            if (requireSecondaryColor)
            {
                result.SecondaryColor = secondaryColor;
            }
            SaveLastUsedColor(QuickPrimaryColorsId, primaryColor);
            SaveLastUsedColor(QuickSecondaryColorsId, secondaryColor);
            if (onAffirmativeClicked != null)
            {
                onAffirmativeClicked(result);
            }
            Hide();
        }

        /// <summary>
        /// Stops a grid rebuild that is still running so it no longer adds buttons once the dialog
        /// is hidden.
        /// </summary>
        public override void Hide()
        {
            if (populateCoroutine != null)
            {
                StopCoroutine(populateCoroutine);
            }
            base.Hide();
        }

        /// <summary>
        /// With no incoming icon, the first icon of the first set becomes the default; index 0 is
        /// read without a check, so at least one set containing at least one icon is required.
        /// </summary>
        private void InitializeSelectedIcon()
        {
            if (iconSelected != null)
            {
                return;
            }

            List<string> setNames = IconImageManager.GetIconSetNames();
            List<string> iconNames = IconImageManager.GetIconNames(setNames[0]);
            iconSelected = new IconImageData(setNames[0], iconNames[0]);
            selectedSet = 0;
        }

        /// <summary>
        /// One option per set, in manager order, so a dropdown index matches the selectedSet index
        /// used by Refresh.
        /// </summary>
        private void InitializeDropdown()
        {
            List<string> setNames = IconImageManager.GetIconSetNames();
            for (int i = 0; i < setNames.Count; i++)
            {
                iconGroupDropdown.AddData(new OptionData(setNames[i], (ImageData)null, (Action)null));
            }
        }

        /// <summary>
        /// Loads the stored recent icons; choosing one selects its image and animates to its two
        /// colors.
        /// </summary>
        private void InitializeRecentlyUsedIcons()
        {
            recentIconsController.LoadRecentIcons();
            recentIconsController.OnIconSelected.AddListener(new Callback<Icon>(icon =>
            {
                OnIconSelected(icon.Image);
                SetPrimaryColor(icon.PrimaryColor);
                SetSecondaryColor(icon.SecondaryColor);
            }));
        }

        private void InitializeQuickColors()
        {
            InitializeColorField(primaryColorPicker, QuickPrimaryColorsId);
            InitializeColorField(secondaryColorPicker, QuickSecondaryColorsId);
        }

        /// <summary>
        /// The stored color list loads asynchronously, and the field receives its quick colors once
        /// the promise resolves.
        /// </summary>
        private void InitializeColorField(ColorInputField field, string colorsId)
        {
            dataBase.Load<Color32[]>(colorsId, null).Done(new Action<Color32[]>(colors =>
            {
                List<Color32> quickColors = new List<Color32>(colors);
                field.SetQuickColors(quickColors);
            }));
        }

        /// <summary>
        /// Refreshes the preview and the dropdown caption, then rebuilds the grid with only the
        /// selected set and no filter; with no sets at all, the grid is just cleared.
        /// </summary>
        private void Refresh(bool animate = true)
        {
            RefreshPreview(animate);
            RefreshIconGroup();

            List<string> setNames = IconImageManager.GetIconSetNames();
            List<string> setsToInclude = new List<string>();
            if (setNames.Count > 0)
            {
                setsToInclude.Add(setNames[selectedSet]);
            }
            RefreshIconEntries(setsToInclude, null);
        }

        private void RefreshPreview(bool animate)
        {
            Sprite sprite;
            if (IconImageManager.TryGetIconSprite(iconSelected, out sprite))
            {
                // The color is written directly because the SetPrimaryColor call below returns
                // early when the color is unchanged.
                previewIcon.color = primaryColor;
                previewIcon.enabled = true;
            }
            else
            {
                previewIcon.enabled = false;
            }
            // Assigned even when the lookup fails, so the preview's sprite always matches the
            // current selection; the name is shown either way.
            previewIcon.sprite = sprite;
            previewName.text = iconSelected.IconName;
            SetPrimaryColor(primaryColor, animate);
            SetSecondaryColor(secondaryColor, animate);
        }

        private void RefreshIconGroup()
        {
            List<string> setNames = IconImageManager.GetIconSetNames();
            if (setNames.Count > 0)
            {
                // Writes the set name straight into the dropdown's caption text.
                iconGroupDropdown.buttonTextContent.text = setNames[selectedSet];
            }
        }

        /// <summary>
        /// Stops any running rebuild before starting a new one, so only one coroutine fills the
        /// grid at a time; the returned promise resolves when the last button is created, and the
        /// field is cleared at that point.
        /// </summary>
        private IPromise RefreshIconEntries(List<string> setsToInclude, string iconFilter)
        {
            Promise result = new Promise();
            if (populateCoroutine != null)
            {
                StopCoroutine(populateCoroutine);
            }
            populateCoroutine = RefreshIconEntriesRoutine(setsToInclude, iconFilter,
                () =>
                {
                    result.Resolve();
                    populateCoroutine = null;
                },
                e => result.Reject(e));
            StartCoroutine(populateCoroutine);
            return result;
        }

        /// <summary>
        /// Called at the start of every rebuild, before the old buttons are detached.
        /// </summary>
        private void TryFreeMemory()
        {
            Resources.UnloadUnusedAssets();
            GC.Collect();
        }

        /// <summary>
        /// Runs in three phases: clear the grid, collect the entries, then create the buttons over
        /// several frames. In known sets, an icon with an ordinary name is added unless its
        /// normalized name is already taken, while an icon flagged by IsOldGalleryIcon is held back
        /// and added afterwards only if no other icon has that name. Icons from unknown sets are
        /// always added. Example: in "Food", "fd1_apple" and "Apple" both normalize to "apple", so
        /// only "Apple" is kept, whichever comes first.
        /// </summary>
        private IEnumerator RefreshIconEntriesRoutine(List<string> setsToInclude, string iconFilter, Action onResolve, Action<Exception> onReject)
        {
            TryFreeMemory();
            ClearGrid();
            iconsCache.Clear();
            // Clearing happens in one frame and the name scan in the next.
            yield return null;

            List<string> addedNames = new List<string>();
            List<IconImageData> imageDataList = new List<IconImageData>();
            List<IconImageData> oldGalleryIcons = new List<IconImageData>();

            for (int setIndex = 0; setIndex < setsToInclude.Count; setIndex++)
            {
                string setName = setsToInclude[setIndex];
                List<string> iconNames = IconImageManager.GetIconNames(setName);
                for (int iconIndex = 0; iconIndex < iconNames.Count; iconIndex++)
                {
                    string iconName = iconNames[iconIndex];
                    if (!string.IsNullOrEmpty(iconFilter) && !iconName.Contains(iconFilter))
                    {
                        continue;
                    }

                    string filteredName;
                    if (FilterIconName(setName, iconName, out filteredName))
                    {
                        bool isOldIcon = IsOldGalleryIcon(setName, iconName);
                        if (addedNames.Contains(filteredName))
                        {
                            continue;
                        }

                        if (isOldIcon)
                        {
                            oldGalleryIcons.Add(new IconImageData(setName, iconName));
                        }
                        else
                        {
                            addedNames.Add(filteredName);
                            imageDataList.Add(new IconImageData(setName, iconName));
                        }
                    }
                    else
                    {
                        imageDataList.Add(new IconImageData(setName, iconName));
                    }
                }
            }

            foreach (IconImageData oldIcon in oldGalleryIcons)
            {
                string filteredName;
                FilterIconName(oldIcon.IconSetName, oldIcon.IconName, out filteredName);
                if (!addedNames.Contains(filteredName))
                {
                    addedNames.Add(filteredName);
                    imageDataList.Add(oldIcon);
                }
            }
            // The whole scan and merge run within one frame; this yield separates them from button
            // creation.
            yield return null;

            // Sorted by the raw IconName using culture-sensitive CompareTo, so prefixed names sort
            // by their prefix.
            imageDataList.Sort((first, second) => first.IconName.CompareTo(second.IconName));

            for (int i = 0; i < imageDataList.Count; i++)
            {
                Button button = Instantiate(iconButtonPrefab, gridLayout.transform);
                button.transform.localScale = Vector3.one;
                MaterialButton materialButton = button.GetComponentInChildren<MaterialButton>();
                IconImageData imageData = imageDataList[i];
                // Checked before TryGetIconSprite, which may load and cache the sprite.
                bool isCached = IconImageManager.HasIconSpriteCached(imageData);

                if (materialButton != null)
                {
                    iconsCache.Add(materialButton);
                    Sprite sprite;
                    IconImageManager.TryGetIconSprite(imageData, out sprite);
                    materialButton.iconSprite = sprite;
                    // imageData is declared inside the loop, so each listener captures its own
                    // icon.
                    button.onClick.AddListener(() => OnIconSelected(imageData));
                }

                // Frame pacing: the test uses the overall index, so cached icons end a frame at
                // buttons 0, 5, 10 and so on, and uncached icons at every even index.
                if ((isCached && i % 5 == 0) || (!isCached && i % 2 == 0))
                {
                    yield return null;
                }
            }
            onResolve();
        }

        /// <summary>
        /// Lowercases the name, strips a set-specific prefix for the listed sets and turns hyphens
        /// into underscores. Example: set "Weapons", name "WP3_Long-Bow" becomes "wp3_long-bow",
        /// then "long-bow", then "long_bow". The listed sets with no prefixes count as known and
        /// are only lowercased and hyphen-converted. Returns false for other sets; their normalized
        /// name is still produced, but the scan then adds them without the duplicate check.
        /// </summary>
        private bool FilterIconName(string setName, string iconName, out string filteredIconName)
        {
            bool isKnownSet = true;
            iconName = iconName.ToLower();
            switch (setName)
            {
                case "Abstract":
                case "Building":
                case "Chemical":
                case "Cinema":
                case "Civilization":
                case "Machine":
                case "Other":
                case "Videogame":
                    break;
                case "Basic":
                    iconName = TrimPrefix(iconName, "st1_", "st2_", "st3_");
                    break;
                case "Body&Actions":
                    iconName = TrimPrefix(iconName, "ba1_", "ba2_", "ba3_", "ba4_", "ba5_", "ba6_");
                    break;
                case "Clothing&Armor":
                    iconName = TrimPrefix(iconName, "ca1_", "ca2_", "ca3_", "ca4_", "ca5_", "ca6_", "ca7_", "ca8_");
                    break;
                case "Creatures":
                    iconName = TrimPrefix(iconName, "cm1_", "cm2_", "cm3_", "cm4_", "cm5_", "cm6_", "cm7_");
                    break;
                case "Food":
                    iconName = TrimPrefix(iconName, "fd1_");
                    break;
                case "Items":
                    iconName = TrimPrefix(iconName, "te1_", "te2_", "te3_", "te4_", "te5_", "te6_");
                    break;
                case "Locations":
                    iconName = TrimPrefix(iconName, "bl1_");
                    break;
                case "Magic":
                    iconName = TrimPrefix(iconName, "ma1_", "ma2_", "ma3_", "ma4_", "ma5_", "ma6_", "ma7_", "ma8_");
                    break;
                case "Nature":
                    iconName = TrimPrefix(iconName, "an1_", "an2_", "an3_");
                    break;
                case "Resources":
                    iconName = TrimPrefix(iconName, "rs1_", "rs2_", "rs3_", "rs4_", "rs5_", "rs6_", "rs7_");
                    break;
                case "Symbols":
                    iconName = TrimPrefix(iconName, "sy1_", "sy2_", "sy3_");
                    break;
                case "Tabletop":
                    iconName = TrimPrefix(iconName, "tt1_");
                    break;
                case "Transport":
                    iconName = TrimPrefix(iconName, "vt1_", "vt2_", "vt3_", "vt4_", "vt5_");
                    break;
                case "Weapons":
                    iconName = TrimPrefix(iconName, "wp1_", "wp2_", "wp3_", "wp4_", "wp5_", "wp6_", "wp7_", "wp8_");
                    break;
                default:
                    isKnownSet = false;
                    break;
            }
            filteredIconName = iconName.Replace("-", "_");
            return isKnownSet;
        }

        /// <summary>
        /// When any prefix matches, it removes as many characters as the first prefix has, so the
        /// prefixes in one call must share a length; every call here passes four-character
        /// prefixes.
        /// </summary>
        private string TrimPrefix(string str, params string[] prefixes)
        {
            string result = str;
            if (prefixes.Any(prefix => str.StartsWith(prefix)))
            {
                result = str.Substring(prefixes[0].Length);
            }
            return result;
        }

        /// <summary>
        /// Tests the raw, case-sensitive name. Most sets check only two leading letters, so any
        /// name beginning with them counts, numbered or not; Food, Locations and Tabletop require
        /// the full four-character prefix.
        /// </summary>
        private bool IsOldGalleryIcon(string setName, string iconName)
        {
            switch (setName)
            {
                case "Basic":
                    return iconName.StartsWith("st");
                case "Body&Actions":
                    return iconName.StartsWith("ba");
                case "Clothing&Armor":
                    return iconName.StartsWith("ca");
                case "Creatures":
                    return iconName.StartsWith("cm");
                case "Food":
                    return iconName.StartsWith("fd1_");
                case "Items":
                    return iconName.StartsWith("te");
                case "Locations":
                    return iconName.StartsWith("bl1_");
                case "Magic":
                    return iconName.StartsWith("ma");
                case "Nature":
                    return iconName.StartsWith("an");
                case "Resources":
                    return iconName.StartsWith("rs");
                case "Symbols":
                    return iconName.StartsWith("sy");
                case "Tabletop":
                    return iconName.StartsWith("tt1_");
                case "Transport":
                    return iconName.StartsWith("vt");
                case "Weapons":
                    return iconName.StartsWith("wp");
                default:
                    return false;
            }
        }

        /// <summary>
        /// Each child is detached and deactivated immediately, which empties the grid at once and
        /// lets the while loop end, because Destroy only takes effect later.
        /// </summary>
        private void ClearGrid()
        {
            List<Transform> removed = new List<Transform>();
            while (gridLayout.transform.childCount > 0)
            {
                Transform child = gridLayout.transform.GetChild(0);
                child.SetParent(null);
                child.gameObject.SetActive(false);
                removed.Add(child);
            }
            StartCoroutine(DestroyGORoutine(removed));
        }

        /// <summary>
        /// Yields after indexes 0, 5, 10 and so on, so one object is destroyed in the first frame
        /// and five in each frame after that.
        /// </summary>
        private IEnumerator DestroyGORoutine(List<Transform> list)
        {
            for (int i = 0; i < list.Count; i++)
            {
                Destroy(list[i].gameObject);
                if (i % 5 == 0)
                {
                    yield return null;
                }
            }
        }

        /// <summary>
        /// Colors are copied only when required; otherwise they stay as the new Icon has them.
        /// </summary>
        private Icon BuildResult()
        {
            Icon result = new Icon(iconSelected);
            if (requirePrimaryColor)
            {
                result.PrimaryColor = primaryColor;
            }
            if (requireSecondaryColor)
            {
                result.SecondaryColor = secondaryColor;
            }
            return result;
        }

        /// <summary>
        /// A color already present moves to the end of the list; otherwise, with ten or more
        /// stored, the oldest entries are removed so the list holds ten after the append. Example:
        /// with 12 stored, 3 are removed and 9 + 1 remain. Matching compares the two values
        /// converted to Color. A failed load, or an exception inside the update such as a null
        /// stored array, resets the list to this one color.
        /// </summary>
        private void SaveLastUsedColor(string colorListId, Color32 color)
        {
            dataBase.Load<Color32[]>(colorListId, null)
                .Then(new Action<Color32[]>(colors =>
                {
                    List<Color32> colorList = new List<Color32>(colors);
                    int index = colorList.FindIndex(x => ((Color)x).Equals((Color)color));
                    if (index != -1)
                    {
                        colorList.RemoveAt(index);
                    }
                    else if (colorList.Count >= 10)
                    {
                        colorList.RemoveRange(0, colorList.Count - 9);
                    }
                    colorList.Add(color);
                    dataBase.Save<Color32[]>(colorListId, colorList.ToArray());
                }))
                .Catch(new Action<Exception>(e =>
                {
                    dataBase.Save<Color32[]>(colorListId, new Color32[] { color });
                }));
        }

        private void KillTweenerIfNotNull(Tweener tweener)
        {
            if (tweener != null)
            {
                // Kill(false) stops the tween without completing it, so its OnComplete does not
                // run; the caller overwrites the field right away.
                tweener.Kill(false);
            }
        }
    }
}
