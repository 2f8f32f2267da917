/*
 * Shows an inspector for the card panel that is currently selected in the editor. When a panel is
 * selected, it finds that panel's format panel and has the factory build a fields controller for
 * the panel's content type. It then fills the shared container, refreshes the common fields
 * (enabled, padding) and the type-specific fields, and fades the container in; on deselection, or
 * when the controller hides the inspector, it fades out. Edits in the common fields become
 * commands queued on the history manager, and collection events about the same panel refresh the
 * fields again. SetContext must run before Start, because Start subscribes to the context's
 * events.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using CardCreator.Events;
using CardCreator.Models;
using CardCreator.Logic;
using CardCreator.Definitions;
using CardCreator.Utils;
using MaterialUI;

namespace CardCreator.UI
{
    public class CardContentInspectorController : MonoBehaviour
    {
        // ------------------------- ScriptableObjects -------------------------

        [Header("ScriptableObjects")]
        [SerializeField] private ContentFormatTypeCollectionData contentData;
        /// <summary>
        /// Handed to each fields controller, which instantiates its field prefabs from this
        /// catalog.
        /// </summary>
        [SerializeField] private InspectorFieldsData fieldsCatalog;

        // ---------------------------- References -----------------------------

        [Header("References")]

        [SerializeField] private VectorImage contentTypeIcon;
        [SerializeField] private Text headerText;
        [SerializeField] private RectTransform fieldsContainer;
        /// <summary>
        /// Its alpha and interactable flag track whether a panel is being inspected.
        /// </summary>
        [SerializeField] private CanvasGroup containerCanvasGroup;

        // ------------------- Common Field References ---------------------

        [Header("Common Field References")]
        [SerializeField] private ToggleInspectorField enabledField;
        [SerializeField] private PaddingInspectorField paddingField;
        [SerializeField] private ButtonsInspectorField rotationField;


        // -------------------------- Private members --------------------------

        private CollectionManager collectionManager;
        private ProjectManager projectManager;
        private HistoryManager historyManager;

        /// <summary>
        /// Assigned through SetContext; Start reads its Events, so it must be set before Start
        /// runs.
        /// </summary>
        private CardEditorController context;

        /// <summary>
        /// Panel under inspection, null until the first selection; each listener compares the
        /// event's panel to it by reference.
        /// </summary>
        private CardPanel panel;
        /// <summary>
        /// Resolved in SetPanel from the panel's FormatPanelId; it gives the fallback padding and
        /// rotation used when the panel has none of its own.
        /// </summary>
        private FormatPanel formatPanel;
        /// <summary>
        /// Replaced on every SetPanel call; RefreshSpecificFields and content events go through
        /// whichever instance was created last.
        /// </summary>
        private CardInspectorFieldsController fieldsController;

        // --------------------------- Properties ----------------------------

        public CardPanel Panel { get { return panel; } }
        public FormatPanel FormatPanel { get { return formatPanel; } }

        // --------------------------- Unity callbacks -----------------------

        private void Awake()
        {
            // The managers are resolved here so that Start and the listeners can use them.
            collectionManager = Atto.Core.Get<CollectionManager>();
            projectManager = Atto.Core.Get<ProjectManager>();
            historyManager = Atto.Core.Get<HistoryManager>();

        }
        
        private void Start()
        {
            // The inspector starts hidden and appears only once a panel is selected.
            containerCanvasGroup.alpha = 0f;

            SubscribeListeners();
        }

        // ---------------------------- Public methods -----------------------

        public void SetContext(CardEditorController context)
        {
            this.context = context;
        }

        /// <summary>
        /// Hides at once, with no tween, and destroys the field objects; panel and fieldsController
        /// keep their current values.
        /// </summary>
        public void Cleanup()
        {
            containerCanvasGroup.alpha = 0f;
            CleanupContainer(fieldsContainer);
        }

        // Listeners

        private void OnPanelSelectionStateChanged(IEventData eventData)
        {
            CollectionPanelChangeSelectionStateEvent castedData = eventData as CollectionPanelChangeSelectionStateEvent;

            bool wasPanelSet = false;
            if(castedData.SelectionState)
            {
                // SetPanel stores the panel even when it returns false; false means the new
                // controller's ShowInspector said no, and the inspector then stays hidden.
                wasPanelSet = SetPanel(castedData.PanelController.Panel);
                if(wasPanelSet)
                {
                    Refresh();

                    // Fade the container in.
                    containerCanvasGroup.DOKill();
                    // Interactable is set at once, after DOKill above has dropped any running
                    // fade-out, so that fade-out's OnComplete cannot switch interaction off after
                    // the fade-in begins.
                    containerCanvasGroup.interactable = true;
                    containerCanvasGroup.DOFade(1f, 0.3f);
                }
            }

            // Runs on deselection and also when a selected panel's controller hides the inspector.
            if(!castedData.SelectionState || !wasPanelSet)
            {
                FadeOutContainer();
            }
        }

        private void OnPanelEnabledChange(IEventData eventData)
        {
            CardCollectionPanelSetEnabledEvent castedData = eventData as CardCollectionPanelSetEnabledEvent;

            // Events about other panels are ignored.
            if(castedData.Panel == panel)
            {
                RefreshCommonFields();
            }
        }

        private void OnPanelRotationChange(IEventData eventData)
        {
            CardCollectionChangePanelRotationEvent castedData = eventData as CardCollectionChangePanelRotationEvent;

            if(castedData.Panel == panel)
            {
                // A rotation change reuses the common refresh, which rewrites the enabled and
                // padding fields.
                RefreshCommonFields();
            }
        }

        private void OnPanelUpdateContent(IEventData eventData)
        {
            CardPanelUpdateContentEvent castedData = eventData as CardPanelUpdateContentEvent;

            if(castedData.Panel == panel)
            {
                // Content changes only re-render the type-specific fields, through the current
                // fields controller.
                RefreshSpecificFields();
            }
        }

        private void SubscribeListeners()
        {
            // Throws if SetContext has not been called before Start.
            context.Events.AddListener(OnPanelSelectionStateChanged, CollectionPanelChangeSelectionStateEvent.EVENT_TYPE);
            collectionManager.Events.AddListener(OnPanelEnabledChange, CardCollectionPanelSetEnabledEvent.EVENT_TYPE);
            collectionManager.Events.AddListener(OnPanelRotationChange, CardCollectionChangePanelRotationEvent.EVENT_TYPE);
            collectionManager.Events.AddListener(OnPanelUpdateContent, CardPanelUpdateContentEvent.EVENT_TYPE);

            // Field events

            enabledField.OnValueChanged.AddListener(value =>
            {
                // The comparison keeps a no-op command off the history; if RefreshIsEnabledField
                // setting IsOn raises this event, nothing is queued, because the values already
                // match.
                if(value != panel.IsEnabled)
                {
                    ICommand action = CommandCatalog.SetCollectionPanelEnabled(panel.Id, value);

                    historyManager.EnqueueAction(action);
                }
            });

            paddingField.OnValueChange.AddListener((value) =>
            {
                // The field works in percent and the model in fractions: a field value of 25
                // becomes 0.25; RefreshPadding multiplies by 100 on the way back.
                Padding pad = value / 100f;
                if(pad != panel.Padding.Value)
                {
                    ICommand action = CommandCatalog.SetCollectionPanelPadding(panel.Id, pad);

                    historyManager.EnqueueAction(action);
                }
            });

            rotationField.OnButtonClicked.AddListener((option) =>
            {
                // None means the panel follows its format, so the step starts from the format's
                // rotation, which is the one in effect.
                PanelRotationType currentRot = panel.Rotation;
                if(currentRot == PanelRotationType.None)
                {
                    currentRot = formatPanel.Rotation;
                }

                PanelRotationType newRot;
                // Option 0 steps to the next rotation, 1 to the previous one, and any other option
                // resets to None.
                switch(option)
                {
                    case 0:
                        newRot = PanelRotationTypeUtils.GetNextRotationType(currentRot);
                        break;
                    case 1:
                        newRot = PanelRotationTypeUtils.GetPreviousRotationType(currentRot);
                        break;
                    default:
                        newRot = PanelRotationType.None;
                        break;
                }

                // A rotation equal to the format's is stored as None, so the panel keeps following
                // the format instead of holding an explicit copy of the same value.
                if(newRot == formatPanel.Rotation)
                {
                    newRot = PanelRotationType.None;
                }

                // Queues a command only when the stored value changes; stepping that lands back on
                // the format's rotation while the panel is already None queues nothing.
                if(newRot != panel.Rotation)
                {
                    ICommand action = CommandCatalog.SetCollectionPanelRotation(panel.Id, newRot);

                    historyManager.EnqueueAction(action);
                }
            });
        }

        // ---------------------------- Private methods ----------------------
        
        private void FadeOutContainer()
        {
            // Interaction stays on during the fade and is switched off only when it completes; a
            // fade-in started meanwhile kills this tween first, so that callback never runs.
            containerCanvasGroup.DOFade(0f, 0.3f).OnComplete(() => {

                containerCanvasGroup.interactable = false;
            });
        }
        
        /// <summary>
        /// Sets the shared panel state, updates the header, rebuilds the type-specific fields and
        /// returns whether the inspector should show.
        /// </summary>
        private bool SetPanel(CardPanel panel)
        {
            this.panel = panel;

            // Depends on a format panel existing with the panel's FormatPanelId; the lines below
            // dereference the result directly.
            formatPanel = projectManager.FindFormatPanel((x) => x.Id == panel.FormatPanelId);

            contentTypeIcon.vectorImageData = contentData.GetIcon(formatPanel.PanelContentFormat.PanelType);
            headerText.text = contentData.GetName(formatPanel.PanelContentFormat.PanelType);

            // Refresh fields.
            CleanupContainer(fieldsContainer);

            // The old field objects are destroyed above before the new controller populates the
            // same container.
            fieldsController = CardInspectorFieldsControllerFactory.CreateFieldsController(panel.PanelContent);
			// Initialize must come before PopulateFieldsContainer, because AddField uses the
			// container and catalog passed here.
			fieldsController.Initialize(this, panel.PanelContent, formatPanel.PanelContentFormat, fieldsContainer, fieldsCatalog);
			fieldsController.PopulateFieldsContainer();

            // Some controllers have no default field, so the selection is optional.
            if(fieldsController.DefaultSelectedField != null)
            {
                fieldsController.DefaultSelectedField.Select();
            }

            return fieldsController.ShowInspector;
        }
        
        private void Refresh()
        {
            RefreshCommonFields();
            RefreshSpecificFields();
        }

        // Refresh logic

        private void RefreshCommonFields()
        {
            RefreshIsEnabledField();
            RefreshPadding();
        }

        private void RefreshIsEnabledField()
        {
            enabledField.IsOn = panel.IsEnabled;
        }

        private void RefreshPadding()
        {
            // An unset panel padding falls back to the format panel's; the field shows it times
            // 100, so 0.1 appears as 10.
            Padding pad = panel.Padding.Value;
            if(!panel.Padding.IsSet)
            {
                pad = formatPanel.Padding;
            }

            paddingField.SetPadding(pad * 100f);
        }

		private void RefreshSpecificFields()
        {
            fieldsController.RefreshFields(panel.PanelContent, formatPanel.PanelContentFormat);
        }

		private void CleanupContainer(RectTransform container)
		{
			// Works from the last child; SetParent(null) detaches it at once so childCount drops,
			// while Destroy only takes effect at the end of the frame, so without detaching the
			// loop would keep seeing the same child.
			while(container.childCount > 0) {
				Transform child = container.GetChild(container.childCount - 1);
				child.SetParent(null);
				Destroy(child.gameObject);
			}
		}


     }
}
