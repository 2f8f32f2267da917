/*
 * Keeps a short, persisted list of recently used icons, each of which can be pinned, under one
 * database key, and shows it as child controllers. AddRecentIcon and PinIcon each load the list,
 * change it, save it and then call LoadRecentIcons, which clears the container and rebuilds every
 * controller from the saved data. Every public entry point calls InitializeAsAwake first, so the
 * database is available even if the method runs before Awake. Pinned controllers are moved ahead
 * of unpinned ones as they are created.
 */
using Atto;
using CardCreator.Logic;
using CardCreator.Services;
using CardCreator.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CardCreator.UI
{
	public class RecentlyUsedIconsController : MonoBehaviour
	{
		#region Fields

		[Header("Setup")]
		[SerializeField] private int maxIcons = 5;

		[Header("Prefabs")]
		[SerializeField] private PinnableIconController iconPrefab;

		[Header("References")]
		[SerializeField] private RectTransform iconsContainer;

		private EventX<Icon> onIconSelected = new EventX<Icon>();
		private DataBase dataBase;
		private bool isInitializeAsAwake;

		private const string RecentlyUsedIconsId = "RecentlyUsedIconsId";

		#endregion

		#region Properties

		public EventX<Icon> OnIconSelected => onIconSelected; 

		#endregion

		//================================================================================

		void Awake() => InitializeAsAwake();

		//================================================================================

		/// <summary>
		/// Clears this control.
		/// </summary>
		public void Clear() => iconsContainer.ClearChildren();

		/// <summary>
		/// Loads all recent icons and assign those to the control.
		/// </summary>
		public void LoadRecentIcons()
		{
			InitializeAsAwake();

			Clear();
			dataBase.Load<PinnableIcon[]>(RecentlyUsedIconsId)
				.Done(icons =>
				{
					if (icons != null)
					{
						var curatedIcons = CurateIconList(icons);
						for (int i = 0; i < curatedIcons.Count; i++)
						{
							PinnableIconController iconController = Instantiate(iconPrefab, iconsContainer, false);
							iconController.Refresh(curatedIcons[i].icon, curatedIcons[i].pinned);
							iconController.OnClick.AddListener(() => onIconSelected.Invoke(iconController.Icon));
							// The event's value argument is not used; the controller's own Icon
							// and Pinned are read when the event fires.
							iconController.OnPinnedChange.AddListener(value => PinIcon(iconController.Icon, iconController.Pinned));
							// Runs after each instantiation, so a pinned controller is placed
							// against the children that already exist at that moment.
							SetCorrectSiblingIndex(iconController);
						}
					}
				});
		}

		private struct PinnableIcon
		{
			public Icon icon;
			public bool pinned;
		}

		/// <summary>
		/// Adds the recent icon.
		/// </summary>
		/// <param name="icon">The icon.</param>
		public void AddRecentIcon(Icon icon)
		{
			InitializeAsAwake();

			dataBase.Load<PinnableIcon[]>(RecentlyUsedIconsId)
				.Then(icons =>
				{
					List<PinnableIcon> iconList = CurateIconList(icons);

					// GetFirstRemovable returns -1 only when every entry is pinned and the list
					// already has maxIcons entries; in that case nothing is added, saved or
					// reloaded.
					int removeIndex = GetFirstRemovable(iconList);
					if (removeIndex != -1)
					{
						int currentRecentIndex = iconList.FindIndex(x => x.icon.Equals(icon));
						// True only when the icon is already in the list and pinned; a pinned icon
						// is left where it is, but the list is still saved and reloaded.
						bool isMarkedAsRecent = currentRecentIndex != -1 ? iconList[currentRecentIndex].pinned : false;

						if (!isMarkedAsRecent)
						{
							// Example with maxIcons 5 and [A pinned, B, C, D, E]: adding F removes
							// B at index 1 and appends F, giving [A, C, D, E, F]; adding C instead
							// removes C and appends it, moving it to the end.
							if (currentRecentIndex != -1)
							{
								iconList.RemoveAt(currentRecentIndex);
							}
							else if (iconList.Count > maxIcons - 1)
							{
								iconList.RemoveRange(removeIndex, 1);
							}
							iconList.Add(new PinnableIcon() { icon = icon, pinned = false });
						}
						dataBase.Save(RecentlyUsedIconsId, iconList.ToArray());

						LoadRecentIcons();
					}
				}).Catch(e =>
				{
					// If the load or any step in Then fails, the stored list is replaced by one
					// holding only this icon, and the view is not rebuilt here.
					PinnableIcon[] icons = new PinnableIcon[] { new PinnableIcon() { icon = icon, pinned = false } };
					dataBase.Save(RecentlyUsedIconsId, icons);
				});
		}

		/// <summary>
		/// Checks if exists a slot in the list to remove.
		/// </summary>
		/// <param name="iconList">The icon list.</param>
		private int GetFirstRemovable(List<PinnableIcon> iconList)
		{
			// Index of the first unpinned entry; when all are pinned but there is still room,
			// Count is returned so the caller treats the list as having space.
			int firstRemoveIndex = iconList.FindIndex(x => x.pinned == false);
			if (firstRemoveIndex == -1 && iconList.Count < maxIcons)
			{
				firstRemoveIndex = iconList.Count;
			}

			return firstRemoveIndex;
		}

		/// <summary>
		/// Sets the correct index for a pinned elements.
		/// </summary>
		/// <param name="iconController">The icon controller.</param>
		private void SetCorrectSiblingIndex(PinnableIconController iconController)
		{
			if (iconController.Pinned)
			{
				int i = 0;
				int siblingIndex = -1;
				// Finds the first child that is not pinned; e.g. with children [P, P, U, U] a new
				// pinned controller is moved to index 2, so pinned rows stay in front.
				while (siblingIndex < 0 && i < iconsContainer.childCount)
				{
					PinnableIconController currentIcon = iconsContainer.GetChild(i).GetComponent<PinnableIconController>();
					if (currentIcon != null && !currentIcon.Pinned)
					{
						siblingIndex = i;
					}
					i++;
				}
				if (siblingIndex != -1)
				{
					iconController.transform.SetSiblingIndex(siblingIndex);
				}
			}
		}

		/// <summary>
		/// Pins an icon.
		/// </summary>
		/// <param name="icon">The icon.</param>
		/// <param name="pinned">if set to <c>true</c> [pinned].</param>
		private void PinIcon(Icon icon, bool pinned)
		{
			InitializeAsAwake();

			dataBase.Load<PinnableIcon[]>(RecentlyUsedIconsId)
				.Done(icons =>
				{
					List<PinnableIcon> iconList = CurateIconList(icons);

					int currentIndex = iconList.FindIndex(x => x.icon.Equals(icon));
					if (currentIndex != -1)
					{
						// Removing and appending moves the icon to the end of the saved list with
						// its new pinned state; an icon not found leaves the data untouched.
						iconList.RemoveAt(currentIndex);
						iconList.Add(new PinnableIcon() { icon = icon, pinned = pinned });
						dataBase.Save(RecentlyUsedIconsId, iconList.ToArray());
						LoadRecentIcons();
					}
				});
		}

		/// <summary>
		/// Initializes as awake.
		/// </summary>
		private void InitializeAsAwake()
		{
			if (!isInitializeAsAwake)
			{
				dataBase = Core.Get<DataBase>();
				isInitializeAsAwake = true;
			}
		}

		/// <summary>
		/// Curates the icon list.
		/// </summary>
		/// <param name="icons">The icons.</param>
		private List<PinnableIcon> CurateIconList(PinnableIcon[] icons)
		{
			List<PinnableIcon> iconList = new List<PinnableIcon>();
			int validIconCounter = 0;
			// Entries with a null icon are dropped, and only the first maxIcons non-null entries
			// are kept; e.g. with maxIcons 5 and seven entries, one of them null, the first five
			// non-null ones remain.
			foreach (PinnableIcon icon in icons)
			{
				if (icon.icon != null)
				{
					validIconCounter++;
					if (validIconCounter <= maxIcons)
					{
						iconList.Add(icon);
					}
				}
			}

			return iconList;
		}
	}
}
