/*
 * Provides the edit options overlay for a single panel, covering padding, rotation and material,
 * plus the popup content used to pick a material. PanelEditOptionsController is attached to a
 * panel by Show and detached by Hide. While shown, it listens to FormatManager events so its
 * fields follow changes made elsewhere. User input becomes history commands through
 * HistoryManager, except non-definitive material picks, which are applied directly.
 * MaterialPopupContent wraps a MaterialInspectorField, relays its picks and reports focus changes
 * as its dropdown or colour picker opens and closes.
 */
using UnityEngine;
using UnityEngine.UI;
using MaterialUI;
using I2.Loc;
using CardCreator.Logic;
using CardCreator.Events;
using CardCreator.Models;
using CardCreator.Utils;

namespace CardCreator.UI
{
	public class MaterialPopupContent : BasePopupContent
	{
		[SerializeField]
		private MaterialInspectorField materialField;

		public EventX<PanelMaterialDefinition, bool> OnMaterialSelected = new EventX<PanelMaterialDefinition, bool>("event");

		/// <summary>
		/// Guards InitializeAsAwake so the listeners are added only once.
		/// </summary>
		private bool isInitializeAsAwake;

		private void Awake()
		{
			InitializeAsAwake();
		}

		public void SelectMaterial(string materialName, int selection, Color tint)
		{
			materialField.SelectMaterial(materialName, selection, tint);
		}

		private void InitializeAsAwake()
		{
			if(!isInitializeAsAwake)
			{
				// Opening the dropdown or the colour picker signals lost focus to the popup base;
				// choosing an option or hiding the picker signals regained focus.
				materialField.DropdownField.OnDropdownDeployed.AddListener(()=>
				{
					onContentLosesFocus.InvokeIfNotNull();
				});

				materialField.DropdownField.OnOptionSelected.AddListener((int option)=>
				{
					onContentRegainsFocus.InvokeIfNotNull();
				});

				// isDefinitive is passed through unchanged; the listener uses it to choose between
				// a history command and a direct apply.
				materialField.OnMaterialSelected.AddListener((PanelMaterialDefinition definition, bool isDefinitive)=>
				{
					OnMaterialSelected.Invoke(definition, isDefinitive);
				});

				materialField.ColorField.OnColorPickerShown.AddListener(()=>
				{
					onContentLosesFocus.InvokeIfNotNull();
				});

				materialField.ColorField.OnColorPickerHidden.AddListener(()=>
				{
					onContentRegainsFocus.InvokeIfNotNull();
				});

				isInitializeAsAwake = true;
			}
		}
	}

	// options when editing different panel settings
	public class PanelEditOptionsController : MonoBehaviour
	{
		[Header("Padding")]
		[SerializeField]
		private PaddingInspectorField paddingField;

		[Header("Rotation")]
		[SerializeField]
		private global::MaterialUI.MaterialButton ccwRotation;

		[SerializeField]
		private global::MaterialUI.MaterialButton cwRotation;

		[Header("Material")]
		[SerializeField]
		private MaterialPopupContent materialContentPrefab;

		[SerializeField]
		private global::MaterialUI.MaterialButton materialButton;

		private FormatManager formatManager;
		private HistoryManager historyManager;
		private PopupManager popupManager;

		private FormatPanelController panelController;
		private MaterialPopupContent materialField;
		private RectTransform rectTransform;

		/// <summary>
		/// Lets both Awake and Show call InitializeAsAwake while the setup runs only once.
		/// </summary>
		private bool isInitializedAsAwake;

		private void Awake()
		{
			InitializeAsAwake();
		}

		/// <summary>
		/// Calls InitializeAsAwake itself because Show may run before Awake on an inactive object.
		/// It subscribes on every call, so each Show needs a matching Hide to remove the listeners.
		/// </summary>
		public void Show(FormatPanelController panelController)
		{
			InitializeAsAwake();
			this.panelController = panelController;
			Initialize(panelController);
			
			SubscribeEvents();
		}

		/// <summary>
		/// Unsubscribes before clearing panelController, so the event handlers, which dereference
		/// it, are no longer registered once it is null.
		/// </summary>
		public void Hide()
		{
			UnsubscribeEvents();
			panelController = null;
			transform.SetParent(null);
			gameObject.SetActive(false);
		}
		
		/// <summary>
		/// Padding is stored as a fraction and shown as a percentage, so a model padding of 0.05
		/// appears as 5. Events for other panels are ignored.
		/// </summary>
		private void OnPanelPaddingChange(IEventData eventData)
		{
			var e = eventData as FormatPanelChangePaddingEvent;

			if(e.Panel == panelController.Panel)
			{
				paddingField.SetPadding(e.Padding * 100);
			}
		}

		private void OnPanelMaterialSetEvent(IEventData eventData)
		{
			var e = eventData as FormatPanelSetPanelMaterialEvent;

			if(e.FormatPanel == panelController.Panel)
			{
				// materialField stays null until the material popup has been shown once.
				if(materialField != null)
				{
					materialField.SelectMaterial(e.Definition.MaterialName, e.Definition.Selection, e.Definition.Tint);
				}
			}
		}

		private void SubscribeEvents()
		{
			formatManager.Events.AddListener(OnPanelPaddingChange, FormatPanelChangePaddingEvent.EVENT_TYPE);
			formatManager.Events.AddListener(OnPanelMaterialSetEvent, FormatPanelSetPanelMaterialEvent.EVENT_TYPE);
		}

		private void UnsubscribeEvents()
		{
			formatManager.Events.RemoveListener(OnPanelPaddingChange, FormatPanelChangePaddingEvent.EVENT_TYPE);
			formatManager.Events.RemoveListener(OnPanelMaterialSetEvent, FormatPanelSetPanelMaterialEvent.EVENT_TYPE);
		}

		/// <summary>
		/// The overlay is parented without keeping its world position and placed last, so it draws
		/// above the panel's other children. A zero sizeDelta, position and rotation make it fit
		/// its anchors inside the panel.
		/// </summary>
		private void Initialize(FormatPanelController panelController)
		{
			gameObject.SetActive(true);
			transform.SetParent(panelController.transform, false);
			transform.SetAsLastSibling();

			rectTransform.sizeDelta = Vector2.zero;
			rectTransform.localPosition = Vector3.zero;
			rectTransform.localRotation = Quaternion.identity;

			// Panel padding
			paddingField.SetPadding(panelController.Panel.Padding * 100);
		}

		// show material popup
		private void ShowMaterialPopup()
		{
			var panelMaterial = panelController.Panel.PanelMaterial;

			// A new popup content is instantiated on each button click and stored in
			// materialField, replacing the previous reference.
			materialField = Instantiate<MaterialPopupContent>(materialContentPrefab);
			materialField.SelectMaterial(panelMaterial.MaterialName, panelMaterial.Selection, panelMaterial.Tint);
			materialField.OnMaterialSelected.AddListener( (definition, isDefinitive) => {
				var panelModel = panelController.Panel;
				// Picks equal to the panel's current material are ignored; definitive picks become
				// undoable commands, while previews only change the model.
				if(definition.MaterialName != panelModel.PanelMaterial.MaterialName
					|| definition.Selection != panelModel.PanelMaterial.Selection
					|| definition.Tint != panelModel.PanelMaterial.Tint
				)
				{
					if(isDefinitive)
					{
						historyManager.EnqueueAction(CommandCatalog.SetPanelMaterial(panelModel.Id, definition), false);
					}
					else
					{
						formatManager.SetPanelMaterial(panelModel.Id, definition);
					}
				}
			});

			popupManager.ShowPopup(materialButton.rectTransform, TextAnchor.UpperCenter, materialField);
		}

		// rotate panel CCW
		private void RotateCCW()
		{
			// Does nothing while no panel is shown.
			if(panelController != null)
			{
				var rotation = PanelRotationTypeUtils.GetNextRotationType(panelController.Panel.Rotation);
				CommitRotation(rotation);
			}
		}

		// rotate panel CW
		private void RotateCW()
		{
			if(panelController != null)
			{
				var rotation = PanelRotationTypeUtils.GetPreviousRotationType(panelController.Panel.Rotation);
				CommitRotation(rotation);
			}
		}

		// commit rotation action
		private void CommitRotation(PanelRotationType rotation)
		{
			// Enqueues nothing when the rotation is unchanged.
			if(rotation != panelController.Panel.Rotation)
			{
				var rotateCmd = CommandCatalog.SetFormatPanelRotation(panelController.Panel.Id, rotation);
				historyManager.EnqueueAction(rotateCmd, false);
			}
		}

		private void AnimateShowingUp()
		{
		}

		private void AnimateField(GameObject gameObject)
		{
		}

		private void InitializeAsAwake()
		{
			if(!isInitializedAsAwake)
			{
				this.formatManager = Atto.Core.Get<FormatManager>();
				this.historyManager = Atto.Core.Get<HistoryManager>();
				this.popupManager = Atto.Core.Get<PopupManager>();
				this.rectTransform = GetComponent<RectTransform>();
				
				// Panel padding
				this.paddingField.OnValueChange.AddListener( (value) => {
					// Converts the field's percentage back to a fraction, so 10 becomes 0.1; a
					// value equal to the current padding adds no history entry.
					var paddingAction = value / 100f;

					if(panelController != null && paddingAction != panelController.Panel.Padding)
					{
						var paddingCommand = CommandCatalog.SetFormatPanelPadding(panelController.Panel.Id, paddingAction);
						historyManager.EnqueueAction(paddingCommand, false);
					}
				});

				// Rotation
				this.cwRotation.buttonObject.onClick.AddListener(RotateCW);
				this.ccwRotation.buttonObject.onClick.AddListener(RotateCCW);

				// Material
				this.materialButton.buttonObject.onClick.AddListener(ShowMaterialPopup);

				isInitializedAsAwake = true;
			}
		}
	}
}
