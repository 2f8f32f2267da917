/*
 * Drives a single app bar through static methods that forward to the instance's private methods,
 * which set the subtitle, the nav icon, the overflow menu options and a set of added action
 * buttons. Clicks are turned into events raised on the shared Events system: the nav click carries
 * the current NavButtonType, an action click carries the id the button was added with, and a menu
 * pick carries the option index. The MaterialAppBar's buttons array is kept in step with these
 * buttons: added action buttons are appended, and WipeButtons cuts it back to the nav and menu
 * buttons. Awake must have run before any static call, since it creates the event system and the
 * button list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using MaterialUI;
using CardCreator.Events;
using CardCreator.Utils;

namespace CardCreator.UI
{
    [RequireComponent(typeof(MaterialAppBar))]
    public class AppBarController : Atto.Singleton<AppBarController>
    {
        /// <summary>
        /// Chooses which icon the nav button shows, and is handed back in the nav click event so
        /// listeners know what the click meant.
        /// </summary>
        public enum NavButtonType
        {
            None,
            Back,
            Menu
        }

        /// <summary>
        /// Listeners subscribe here; the value is null until Awake has run on the instance.
        /// </summary>
        public static EventSystem Events
        {
            get
            {
                return Instance.events;
            }
        }

        [Header("References")]
        [SerializeField] private MaterialButton navButton;
        [SerializeField] private MaterialDropdown menuButton;
        [SerializeField] private RectTransform actionButtonsContainer;
        [SerializeField] private Text subTitle;
        [SerializeField] private Button subTitleButton;

        [Header("Settings")]
        [SerializeField] private VectorImageData noneIcon;
        [SerializeField] private VectorImageData backIcon;
        [SerializeField] private VectorImageData menuIcon;

        private EventSystem events;
        private MaterialAppBar appBar;
        /// <summary>
        /// Stored so OnNavButtonClick can report which icon was showing when the button was
        /// pressed.
        /// </summary>
        private NavButtonType currentNavButtonType;
        /// <summary>
        /// Holds only the buttons made by AddActionButton, so WipeButtons can destroy those without
        /// touching the nav or menu buttons.
        /// </summary>
        private List<MaterialButton> actionButtons;

        private void Awake()
        {
            events = new EventSystem();
            actionButtons = new List<MaterialButton>();

            appBar = GetComponent<MaterialAppBar>();

            navButton.buttonObject.onClick.AddListener(OnNavButtonClick);
            menuButton.onItemSelected.AddListener(OnMenuOptionClicked);            
        }        

        void Start()
        {            
            // A SetNavIcon call made by another script before this Start runs is overwritten with
            // Back.
            SetNavIconInternal(NavButtonType.Back);
        }

        public static void SetSubtitle(string subTitleText)
        {
            Instance.subTitle.text = subTitleText;
        }

        public static void SetSubtitleClickAction(UnityAction subTitleAction)
        {
            // Clearing first keeps at most one action on the subtitle; passing null leaves it with
            // no click action.
            Instance.subTitleButton.onClick.RemoveAllListeners();

            if (subTitleAction != null)
            {
                Instance.subTitleButton.onClick.AddListener(subTitleAction);
            }                        
        }

        public static void SetNavIcon(NavButtonType buttonType)
        {
            Instance.SetNavIconInternal(buttonType);
        }

        public static void WipeButtons()
        {
            Instance.WipeButtonsInternal();
        }

        public static void AddActionButton(MaterialButton buttonPrefab, string buttonId)
        {
            Instance.AddActionButtonInternal(buttonPrefab, buttonId);
        }

        public static void SetMenuOptions(OptionDataList options)
        {
            Instance.SetMenuOptionsInternal(options);
        }

        /// <summary>
        /// A value outside the three cases leaves the icon unchanged but is still stored and
        /// reported on click.
        /// </summary>
        private void SetNavIconInternal(NavButtonType buttonType)
        {
            switch (buttonType)
            {
                case NavButtonType.None:
                    navButton.iconVectorImageData = noneIcon;
                    break;

                case NavButtonType.Back:
                    navButton.iconVectorImageData = backIcon;
                    break;

                case NavButtonType.Menu:
                    navButton.iconVectorImageData = menuIcon;
                    break;
            }

            this.currentNavButtonType = buttonType;
        }

        private void WipeButtonsInternal()
        {
            // Works from the end of the list so indices stay valid, and clears listeners so a
            // reused button cannot still raise its old id.
            while (actionButtons.Count > 0)
            {
                var button = actionButtons[actionButtons.Count - 1];
                button.buttonObject.onClick.RemoveAllListeners();
                button.Recycle();
                actionButtons.RemoveAt(actionButtons.Count - 1);
            }

            // The local menuButton is the MaterialButton on the dropdown's object, not the
            // dropdown field; for example [nav, menu, a, b] becomes [nav, menu].
            var currentButtons = new List<MaterialButton>(appBar.buttons);
            var menuButton = this.menuButton.GetComponent<MaterialButton>();
            currentButtons.RemoveAll((x) => x != navButton && x != menuButton);            
            appBar.buttons = currentButtons.ToArray();
        }

        private void AddActionButtonInternal(MaterialButton buttonPrefab, string buttonId)
        {
            // Parenting with worldPositionStays false and resetting scale to one makes the button
            // take the container's layout instead of its prefab's world transform.
            var button = Instantiate(buttonPrefab);
            button.transform.SetParent(actionButtonsContainer, false);
            
            button.GetComponent<RectTransform>().localScale = Vector3.one;
            // The lambda captures buttonId, so each button reports its own id.
            button.buttonObject.onClick.AddListener(() =>
            {
                OnActionButtonClicked(buttonId);
            });

            actionButtons.Add(button);
            AddAppBarButton(button);
        }

        private void SetMenuOptionsInternal(OptionDataList options)
        {
            // The menu is hidden when options is null or empty; in that case the previous
            // optionDataList is left on the dropdown.
            var optionsAvailable = options != null && options.options.Count > 0;
            this.menuButton.gameObject.SetActive(optionsAvailable);

            if (optionsAvailable)
            {
                this.menuButton.optionDataList = options;
            }                        
        }

        private void OnNavButtonClick()
        {
            events.TriggerEvent(new AppBarNavButtonClickedEvent(currentNavButtonType));
        }

        private void OnActionButtonClicked(string buttonId)
        {
            events.TriggerEvent(new AppBarActionButtonClickEvent(buttonId));
        }

        private void OnMenuOptionClicked(int optionNumber)
        {
            events.TriggerEvent(new AppBarMenuOptionSelectedEvent(optionNumber));
        }

        /// <summary>
        /// appBar.buttons is an array, so it is copied to a list, extended by one and written back.
        /// </summary>
        private void AddAppBarButton(MaterialButton button)
        {
            var currentButtons = new List<MaterialButton>(appBar.buttons);
            currentButtons.Add(button);
            appBar.buttons = currentButtons.ToArray();
        }
    }
}
