/*
 * Drives the inspector panel that shows and edits the properties of the selected format panel.
 * Selection events from the view context decide whether it shows: SetPanel rebuilds the
 * type-specific fields through a controller from FormatInspectorFieldsControllerFactory, then
 * Refresh fills the common and specific fields from the panel. Editable, rotation, material and
 * content events from FormatManager refresh the fields only when they concern the current Panel.
 * User edits to the common fields become commands queued on the HistoryManager. SetContext must be
 * called before Start, because Start subscribes to the context's events.
 */
using CardCreator.Definitions;
using UnityEngine;
using UnityEngine.UI;
using MaterialUI;
using CardCreator.Logic;
using CardCreator.Models;
using CardCreator.Events;
using CardCreator.UnityEvents;
using DG.Tweening;

namespace CardCreator.UI
{
    [RequireComponent(typeof(CanvasGroup), typeof(LayoutElement))]
    public class FormatContentInspector : MonoBehaviour
    {
        [Header("ScriptableObjects")]
        [SerializeField] private ContentFormatTypeCollectionData contentData;
        /// <summary>
        /// Catalog of field prefabs handed to each fields controller, which instantiates from it in
        /// AddField.
        /// </summary>
        [SerializeField] private InspectorFieldsData fieldsCatalog;
        [Header("References")]
        [SerializeField] private VectorImage contentTypeIcon;
        [SerializeField] private Text headerTitle;
        [SerializeField] private RectTransform fieldsContainer;
        /// <summary>
        /// Shown for the selected panel; on hide it is hidden and reparented back under this
        /// object.
        /// </summary>
        [SerializeField] private PanelEditOptionsController editOptionsController;
        [Header("Common Field References")]
        [SerializeField] private MaterialInputField fieldIdInputField;
        [SerializeField] private ToggleInspectorField mainFieldSwitch;
        [SerializeField] private ToggleInspectorField isEditableSwitch;

        /// <summary>
        /// Called when panel of the inspector is shown or hidden
        /// </summary>
        public BoolEvent OnChangeShowInspector = new BoolEvent();

        /// <summary>
        /// Format of the current selection, set only when a panel is shown; its Id goes into the
        /// panel-rename command.
        /// </summary>
        private CardFormat format;
        private SplitFormatScreenView context;
        private FormatManager formatManager;
        private HistoryManager historyManager;
        private CanvasGroup canvasGroup;
        /// <summary>
        /// Rebuilt by SetPanel for every selected panel; it supplies the type-specific fields and
        /// the rules for main field, visibility and default selection.
        /// </summary>
        private FormatInspectorFieldsController fieldsController;

        /// <summary>
        /// Panel whose data the inspector shows; the event handlers compare incoming panels against
        /// it to ignore changes to other panels.
        /// </summary>
        public FormatPanel Panel { get; private set; }

        private void Awake()
        {
            formatManager = Atto.Core.Get<FormatManager>();
            historyManager = Atto.Core.Get<HistoryManager>();
            canvasGroup = GetComponent<CanvasGroup>();
            // Starts hidden and non-interactive until a selection event shows it.
            canvasGroup.alpha = 0;
            canvasGroup.interactable = false;
            DOTween.Init();
        }

        public void Start()
        {
            // Subscribing uses context.Events, so SetContext must have run before Start.
            SubscribeListeners();
        }

        /// <summary>
        /// Set context to be used by FormatContentInspector and dependencies
        /// </summary>
        /// <param name="context">Link to main controller of the view.</param>
        public void SetContext(SplitFormatScreenView context)
        {
            this.context = context;
        }

        private void OnPanelSelectionStateChanged(IEventData eventData)
        {
            FormatPanelChangeSelectionStateEvent args = eventData as FormatPanelChangeSelectionStateEvent;
            // Finishing any running fade first lets a pending hide callback run now, so it cannot
            // turn interactable off after this call shows the panel.
            DOTween.Complete(canvasGroup);
            bool showPanel = args.State;
            if (args.State)
            {
                // SetPanel rebuilds the field controller. The result equals ShowInspector, so a
                // content type can keep the inspector hidden.
                showPanel = SetPanel(args.Panel.Panel);
                if (showPanel)
                {
                    format = args.Format;
                    canvasGroup.interactable = true;
                    Refresh();
                    // A 0.01 second fade is effectively an immediate switch to fully visible.
                    canvasGroup.DOFade(1, 0.01f);
                    editOptionsController.Show(args.Panel);
                }
            }
            if(!showPanel)
            {
                // interactable is cleared only once the fade has ended.
                canvasGroup.DOFade(0, 0.01f).OnComplete(() =>
                {
                    canvasGroup.interactable = false;
                });
                editOptionsController.Hide();
                // Moves the edit options back under the inspector's own transform.
                editOptionsController.transform.SetParent(transform);
            }
            // Runs for shows and hides alike, using the controller built by the most recent
            // SetPanel; for a text panel this selects the default value field.
            if (fieldsController.DefaultSelectedField != null)
            {
                fieldsController.DefaultSelectedField.Select();
            }
            // Reports the final visibility, which is false when the content type keeps the
            // inspector hidden; FormatInspectorDisplayer slides in or out on it.
            OnChangeShowInspector.InvokeIfNotNull(showPanel);
        }

        private void OnPanelIsEditableChange(IEventData eventData)
        {
            FormatPanelChangeIsEditableEvent args = eventData as FormatPanelChangeIsEditableEvent;
            // Events for other panels are ignored; this change only affects the common fields, so
            // the specific fields are left untouched.
            if(args.FormatPanel == Panel)
            {
                RefreshCommonFields();
            }
        }

        private void OnPanelRotationChange(IEventData eventData)
        {
            FormatPanelChangeRotationEvent args = eventData as FormatPanelChangeRotationEvent;
            if(args.Panel == Panel)
            {
                RefreshCommonFields();
            }
        }

        private void OnPanelMaterialSetEvent(IEventData eventData)
        {
            FormatPanelSetPanelMaterialEvent args = eventData as FormatPanelSetPanelMaterialEvent;
            if (args.FormatPanel == Panel)
            {
                RefreshCommonFields();
            }
        }

        private void OnFormatPanelUpdateContent(IEventData eventData)
        {
            FormatPanelUpdateContentEvent args = eventData as FormatPanelUpdateContentEvent;
            // A content change can touch any field, so both common and specific fields are
            // refreshed.
            if (args.Panel == Panel)
            {
                Refresh();
            }
        }

        private void OnFormatChangeSelectedLayer(IEventData eventData)
        {
            // Only fades out; interactable, Panel and the fields are left as they are.
            canvasGroup.DOFade(0, 0.01f);
        }

        private void SubscribeListeners()
        {
            // Selection comes from the view context, while all panel change events come from
            // FormatManager.
            context.Events.AddListener(OnPanelSelectionStateChanged, FormatPanelChangeSelectionStateEvent.EVENT_TYPE);
            formatManager.Events.AddListener(OnPanelIsEditableChange, FormatPanelChangeIsEditableEvent.EVENT_TYPE);
            formatManager.Events.AddListener(OnPanelRotationChange, FormatPanelChangeRotationEvent.EVENT_TYPE);
            formatManager.Events.AddListener(OnPanelMaterialSetEvent, FormatPanelSetPanelMaterialEvent.EVENT_TYPE);
            formatManager.Events.AddListener(OnFormatPanelUpdateContent, FormatPanelUpdateContentEvent.EVENT_TYPE);
            formatManager.Events.AddListener(OnFormatChangeSelectedLayer, FormatChangeSelectedLayerEvent.EVENT_TYPE);
            fieldIdInputField.inputField.onEndEdit.AddListener((value) =>
            {
                // format.Id is the format of the last shown selection.
                historyManager.EnqueueAction(CommandCatalog.SetPanelName(format.Id, Panel.Id, value));
            });
            mainFieldSwitch.OnValueChanged.AddListener((value) =>
            {
                // Only switching on enqueues a command; switching the main field off does nothing
                // here.
                if(value)
                {
                    historyManager.EnqueueAction(CommandCatalog.SetMainField(Panel.Id));
                }
            });
            isEditableSwitch.OnValueChanged.AddListener((value) =>
            {
                // Comparing against Panel.IsLocked keeps RefreshCommonFields, which sets IsOn to
                // that same value, from queuing a redundant command if setting IsOn raises this
                // event.
                if(value != Panel.IsLocked)
                {
                    historyManager.EnqueueAction(CommandCatalog.SetPanelIsLocked(Panel.Id, value));
                }
            });
        }

        private bool SetPanel(FormatPanel panel)
        {
            Panel = panel;
            // Icon and title depend only on the panel's content type.
            contentTypeIcon.vectorImageData = contentData.GetIcon(panel.PanelContentFormat.PanelType);
            headerTitle.text = contentData.GetName(panel.PanelContentFormat.PanelType);

            // Fields of the previous panel are destroyed before the new controller adds its own.
            CleanupContainer(fieldsContainer);
            fieldsController = FormatInspectorFieldsControllerFactory.CreateFieldsController(panel.PanelContentFormat);
            fieldsController.Initialize(this, panel.PanelContentFormat, fieldsCatalog, fieldsContainer);
            fieldsController.PopulateSpecificFieldsContainer();
            return fieldsController.ShowInspector;
        }

        private void CleanupContainer(RectTransform container)
        {
            // Destroy is deferred to the end of the frame, so each child is detached first to make
            // childCount drop and end the loop; taking the last index keeps the remaining indices
            // unchanged.
            while (container.childCount > 0)
            {
                Transform child = container.GetChild(container.childCount - 1);
                child.SetParent(null);
                Destroy(child.gameObject);
            }
        }

        private void Refresh()
        {
            RefreshCommonFields();
            RefreshSpecificFields();
        }

        private void RefreshCommonFields()
        {
            fieldIdInputField.inputField.text = Panel.PanelName;
            // When the controller does not allow main-field status, the switch is hidden rather
            // than shown switched off.
            if (fieldsController.CanBeMainField)
            {
                mainFieldSwitch.gameObject.SetActive(true);
                // On only when this panel is the card format's main panel.
                mainFieldSwitch.IsOn = Panel.Id == formatManager.CardFormat.MainPanelId;
            }
            else
            {
                mainFieldSwitch.gameObject.SetActive(false);
            }
            // The switch mirrors Panel.IsLocked directly.
            isEditableSwitch.IsOn = Panel.IsLocked;
        }

        private void RefreshSpecificFields()
        {
            fieldsController.RefreshFields(Panel.PanelContentFormat);
        }
    }
}
