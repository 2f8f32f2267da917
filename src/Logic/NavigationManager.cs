using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Atto;

namespace CardCreator.Logic
{
    /// <summary>
    /// Keyboard focus navigation. Tab and Shift+Tab step through all on-screen selectables in
    /// reading order, and both Enter keys activate the selected one.
    /// </summary>
    public class NavigationManager : Manager
    {
        public NavigationManager()
        {
            InputManager inputManager = Core.Get<InputManager>();
            inputManager.AddInputListener(OnTabPressed, KeyCode.Tab);
            inputManager.AddInputListener(OnShiftTabPressed, KeyCode.Tab, ModifierKey.Shift);
            inputManager.AddInputListener(OnEnterPressed, KeyCode.Return);
            inputManager.AddInputListener(OnEnterPressed, KeyCode.KeypadEnter);
        }

        /// <summary>
        /// Find the next selectable element on the screen and make it visually and logically selected. If there is
        /// nothing currently selected on the screen, the first selectable element found will become visually
        /// selected.
        /// </summary>
        public void Next()
        {
            Navigate(FindNextSelectable);
        }

        /// <summary>
        /// Find the previous selectable element on the screen and make it visually and logically selected. If there is
        /// nothing currently selected on the screen, the first selectable element found will become visually
        /// selected.
        /// </summary>
        public void Back()
        {
            Navigate(FindPreviousSelectable);
        }

        /// <summary>
        /// Interact with the currently selected element on the screen. If this element is an input field, it will
        /// become focused. If it is a button, it will simulate a click event.
        /// </summary>
        public void Enter()
        {
            GameObject selected = EventSystem.current.currentSelectedGameObject;
            if (selected != null && selected.activeInHierarchy)
            {
                Selectable selectable = selected.GetComponent<Selectable>();
                if (selectable != null)
                {
                    InteractWithSelectable(selectable);
                }
            }
        }

        private void OnTabPressed()
        {
            Next();
        }

        private void OnShiftTabPressed()
        {
            Back();
        }

        private void OnEnterPressed()
        {
            Enter();
        }

        private void Navigate(Func<List<Selectable>, int, bool, Selectable> navigationCallback)
        {
            GameObject selected = EventSystem.current.currentSelectedGameObject;
            if (selected != null && selected.activeInHierarchy)
            {
                Selectable selectable = selected.GetComponent<Selectable>();
                if (selectable != null)
                {
                    List<Selectable> selectableList = GetSortedSelectables();
                    // Wrap-around is always requested, so Tab on the last element returns to the
                    // first and Shift+Tab on the first goes to the last.
                    int currentIndex = selectableList.IndexOf(selectable);
                    Selectable navigationSelectable = currentIndex < 0 ? GetFirstSelectable() : navigationCallback(selectableList, currentIndex, true);
                    // Null comes back when fewer than two selectables exist, and the current
                    // selection is then left as it is.
                    if (navigationSelectable != null)
                    {
                        navigationSelectable.Select();
                    }
                }
                else
                {
                    SelectFirstSelectable();
                }
            }
            else
            {
                SelectFirstSelectable();
            }
        }

        private void InteractWithFirstSelectable()
        {
            InteractWithSelectable(GetFirstSelectable());
        }

        private void InteractWithSelectable(Selectable selectable)
        {
            if (selectable != null)
            {
                // An input field only receives focus and the method returns, so an element that
                // also has a Button is never clicked by Enter.
                InputField inputField = selectable.GetComponent<InputField>();
                if (inputField != null)
                {
                    selectable.Select();
                    return;
                }

                Button button = selectable.GetComponent<Button>();
                if (button != null)
                {
                    selectable.Select();
                    // A fresh PointerEventData defaults to the left button, which
                    // Button.OnPointerClick accepts. Inactive or non-interactable buttons still
                    // ignore the click.
                    button.OnPointerClick(new PointerEventData(EventSystem.current));
                }
            }
        }

        private void SelectFirstSelectable()
        {
            Selectable selectable = GetFirstSelectable();
            if (selectable != null)
            {
                selectable.Select();
            }
        }

        private Selectable GetFirstSelectable()
        {
            Selectable selectable = null;
            List<Selectable> selectableList = GetSortedSelectables();
            if (selectableList.Count > 0)
            {
                selectable = selectableList[0];
            }
            return selectable;
        }

        private Selectable FindNextSelectable(List<Selectable> selectableList, int currentIndex, bool wrapAround)
        {
            Selectable selectable = null;
            int length = selectableList.Count;
            // With zero or one selectable there is nowhere to move, so null is returned.
            if (length > 1)
            {
                if (currentIndex == length - 1)
                {
                    // With 4 entries, index 3 wraps to index 0.
                    selectable = wrapAround ? selectableList[0] : null;
                }
                else
                {
                    selectable = selectableList[currentIndex + 1];
                }
            }
            return selectable;
        }

        private Selectable FindPreviousSelectable(List<Selectable> selectableList, int currentIndex, bool wrapAround)
        {
            Selectable selectable = null;
            int length = selectableList.Count;
            if (length > 1)
            {
                if (currentIndex == 0)
                {
                    // With 4 entries, index 0 wraps to index 3.
                    selectable = wrapAround ? selectableList[length - 1] : null;
                }
                else
                {
                    selectable = selectableList[currentIndex - 1];
                }
            }
            return selectable;
        }

        /// <summary>
        /// The list is rebuilt on every key press from the currently enabled selectables. It is
        /// ordered top to bottom by world y, and left to right where y is equal.
        /// </summary>
        private List<Selectable> GetSortedSelectables()
        {
            Selectable[] allSelectablesArray = Selectable.allSelectablesArray;
            int length = allSelectablesArray.Length;
            List<Selectable> sortableSelectables = new List<Selectable>(length);
            // Sort selectable UI elements using insertion sort
            for (int i = 0; i < length; ++i)
            {
                Selectable selectableToSort = allSelectablesArray[i];
                // Ties keep the order of Selectable.allSelectablesArray, because an element only
                // moves left past strictly later ones.
                sortableSelectables.Insert(FindSortedIndexForSelectable(sortableSelectables, i, selectableToSort), selectableToSort);
            }
            return sortableSelectables;
        }

        /// <summary>
        /// Find the right sorted sublist for a new selectable element. A selectable is placed at the right place if
        /// its position is higher vertically than the next to the left in the current list, or equal but closer to the
        /// left. In case there is no sorted list, then the element is directly sorted.
        /// </summary>
        /// <param name="orderedSelectables"></param>
        /// <param name="selectableIndex"></param>
        /// <param name="selectableToSort"></param>
        private int FindSortedIndexForSelectable(List<Selectable> orderedSelectables, int selectableIndex, Selectable selectableToSort)
        {
            // Walks left from the end while the element before the insertion point should come
            // after the new one. For ordered y values 300, 200, 100 and a new y of 250, it passes
            // 100 and 200 and stops at index 1. Recursion depth can reach the list length.
            int sortedIndex = selectableIndex;
            if (selectableIndex > 0)
            {
                int orderedIndex = selectableIndex - 1;
                Vector3 orderedVector = orderedSelectables[orderedIndex].transform.position;
                Vector3 sortableVector = selectableToSort.transform.position;
                // Rows match only on exact float equality, so elements a fraction of a unit apart
                // vertically are ordered by y, not x.
                if (orderedVector.y == sortableVector.y)
                {
                    if (orderedVector.x > sortableVector.x)
                    {
                        sortedIndex = FindSortedIndexForSelectable(orderedSelectables, orderedIndex, selectableToSort);
                    }
                }
                else if (orderedVector.y < sortableVector.y)
                {
                    sortedIndex = FindSortedIndexForSelectable(orderedSelectables, orderedIndex, selectableToSort);
                }
            }
            return sortedIndex;
        }
    }
}
