/*
 * Edits the card format's width and height through two input fields and picks the display unit
 * through a dropdown. Sizes are stored in millimetres but shown in the preferred unit. Each edit
 * is parsed, turned back into millimetres, clamped and queued on the history manager as a command.
 * Refresh rewrites the fields from the stored format on start and on the format's initialisation
 * and dimension events and the settings' unit event. Hovering fades the panel in and out, and a
 * click deselects the selected panel.
 */
using CardCreator.Events;
using MaterialUI;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using CardCreator.Logic;
using DG.Tweening;

namespace CardCreator.UI
{
	public class FormatCardDimensionsController : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
	{
		[SerializeField]
		private CanvasGroup container;

		[SerializeField]
		private MaterialInputField widthInputField;

		[SerializeField]
		private MaterialInputField heightInputField;

		[SerializeField]
		private MaterialDropdown magnitudeDropdown;

		/// <summary>
		/// Side limits in millimetres; CurateInput clamps every edit into 1..2000 after any inch
		/// conversion, so a typed 100 inches (2540 mm) is stored as 2000.
		/// </summary>
		private static float MinSideValue = 1;
		private static float MaxSideValue = 2000;
		/// <summary>
		/// 1 mm is 1/25.4 inch, so 100 mm shows as about 3.937; dividing by this factor converts
		/// inches back.
		/// </summary>
		private static readonly float InchesFactor = 0.03937008f;

		private FormatManager formatManager;
		private SettingsManager settingsManager;
		private HistoryManager historyManager;
		[SerializeField]
		private FormatCardController formatCardController;

		private void Awake()
		{
			formatManager = Atto.Core.Get<FormatManager>();
			settingsManager = Atto.Core.Get<SettingsManager>();
			historyManager = Atto.Core.Get<HistoryManager>();
			formatCardController = GameObject.FindObjectOfType<FormatCardController>();
			DOTween.Init();
		}

		private void Start()
		{
			// Starts transparent and inactive, so the first Show fades in over the full 0.3
			// seconds.
			container.alpha = 0;
			container.gameObject.SetActive(false);

			Refresh();
			SubscribeEvents();
		}

		public void Show()
		{
			// Killing the running fade lets Show interrupt a Hide midway; the duration scales with
			// the alpha still to go, so from alpha 0.4 it takes 0.3 × 0.6 = 0.18 seconds.
			DOTween.Kill(container);
			container.gameObject.SetActive(true);
			float factor = 1 - container.alpha;
			container.DOFade(1, 0.3f * factor);
		}

		public void Hide()
		{
			DOTween.Kill(container);
			// Kept active while the alpha drops; OnComplete deactivates it only when the fade
			// finishes, and a Show that kills this tween first keeps it active.
			container.gameObject.SetActive(true);
			float factor = container.alpha;
			container.DOFade(0, 0.3f * factor)
				.OnComplete(() =>
				{
					container.gameObject.SetActive(false);
				});
		}

		public void OnPointerEnter(PointerEventData eventData)
		{
			Show();
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			Hide();
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			formatCardController.DeselectSelectedPanel();
		}

		private void OnFormatChangeDimensions(IEventData eventData)
		{
			Refresh();
		}

		private void OnMagnitudeChangeEvent(IEventData eventData)
		{
			Refresh();
		}

		private void SubscribeEvents()
		{
			widthInputField.inputField.onEndEdit.AddListener((string value) =>
			{
				float width;
				// Unparseable text falls back to the stored width, shown in the preferred unit,
				// so it converts back to millimetres before being clamped.
				if (!float.TryParse(value, out width))
				{
					width = GetPreferredMagnitudeValue(formatManager.CardFormat.LayoutSettings.Width);
				}
				// The typed number is in the preferred unit, so inch input is divided back to
				// millimetres before clamping: 2 inches becomes about 50.8 mm.
				if (settingsManager.PreferredMagnitude == Magnitude.inch)
				{
					width = ConvertToMillimetres(width);
				}
				width = CurateInput(width);
				historyManager.EnqueueAction(CommandCatalog.SetWidth(width));
				// The field is rewritten with the value in the preferred unit.
				UpdateWidth(width);
			});

			heightInputField.inputField.onEndEdit.AddListener((string value) =>
			{
				float height;
				if (!float.TryParse(value, out height))
				{
					height = GetPreferredMagnitudeValue(formatManager.CardFormat.LayoutSettings.Height);
				}
				if (settingsManager.PreferredMagnitude == Magnitude.inch)
				{
					height = ConvertToMillimetres(height);
				}
				height = CurateInput(height);
				historyManager.EnqueueAction(CommandCatalog.SetHeight(height));
				UpdateHeight(height);
			});

			// The button shows the current unit only when the stored setting is a defined
			// Magnitude value.
			if (Enum.IsDefined(typeof(Magnitude), settingsManager.PreferredMagnitude))
			{
				magnitudeDropdown.buttonTextContent.text = settingsManager.PreferredMagnitude.ToString();
			}

			List<OptionData> optionList = new List<OptionData>();

			string[] magnitudeNames = Enum.GetNames(typeof(Magnitude));
			for (uint i = 0; i < magnitudeNames.Length; ++i)
			{
				optionList.Add(new OptionData(magnitudeNames[i]));
			}
			magnitudeDropdown.optionDataList.options = optionList;

			magnitudeDropdown.onItemSelected.AddListener((int option) =>
			{
				// The item index is cast straight to Magnitude, matching the option order built
				// above; IsDefined drops indexes with no value. The fields are refreshed only when
				// the settings manager raises SettingsChangeMagnitudeEvent.
				var magnitude = (Magnitude)option;
				if (Enum.IsDefined(typeof(Magnitude), option))
				{
					settingsManager.PreferredMagnitude = magnitude;
				}
			});

			formatManager.Events.AddListener(OnFormatChangeDimensions, InitializeFormatEvent.EVENT_TYPE);
			formatManager.Events.AddListener(OnFormatChangeDimensions, CardFormatChangeDimensionsEvent.EVENT_TYPE);
			settingsManager.Events.AddListener(OnMagnitudeChangeEvent, SettingsChangeMagnitudeEvent.EVENT_TYPE);
		}

		private void Refresh()
		{
			UpdateWidth(formatManager.CardFormat.LayoutSettings.Width);
			UpdateHeight(formatManager.CardFormat.LayoutSettings.Height);
			magnitudeDropdown.buttonTextContent.text = settingsManager.PreferredMagnitude.ToString();
		}

		private void UpdateWidth(float value)
		{
			widthInputField.inputField.text = GetPreferredMagnitudeValue(value).ToString();
		}

		private void UpdateHeight(float value)
		{
			heightInputField.inputField.text = GetPreferredMagnitudeValue(value).ToString();
		}

		private float GetPreferredMagnitudeValue(float value)
		{
			var ammoutToAdd = value;
			var preferredMagnitude = settingsManager.PreferredMagnitude;

			if (preferredMagnitude == Magnitude.inch)
			{
				ammoutToAdd = value * InchesFactor;
			}

			return ammoutToAdd;
		}

		private float ConvertToMillimetres(float inches)
		{
			return inches / InchesFactor;
		}

		private float CurateInput(float input)
		{
			return Mathf.Clamp(input, MinSideValue, MaxSideValue);
		}
	}
}
