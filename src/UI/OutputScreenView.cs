/*
 * Acts as the controller of the output screen. Panels call its setters, which write into the
 * export manager's PrintSettings and set the dirty flag. The next Update then runs Refresh, which
 * pushes the stored values back out to every registered panel and to the preview. Changes to
 * spacing, scale, paper size or rotation also ask the export manager to rebuild its cards. The
 * export manager is resolved from Atto.Core on first use, and every read-only property reads
 * through it, so each one reflects the current print settings. Enabling subscribes the export
 * button and rebuilds the cards, and disabling unsubscribes.
 */
using CardCreator.Events;
using CardCreator.Logic;
using CardCreator.Models;
using CardCreator.PDF;
using CardCreator.Utils;
using DG.Tweening;
using MaterialUI;
using UnityEngine;

namespace CardCreator.UI {
	public class OutputScreenView : OutputViewComponent {

		private static readonly string OutputTutorialURL = "http://steamcommunity.com/sharedfiles/filedetails/?id=1128569896";

		/// <summary>
		/// Bounds on the stored image height, applied both to typed heights and to heights derived
		/// from DPI.
		/// </summary>
		private static readonly int MinImageHeight = 64;
		private static readonly int MaxImageHeight = 2400;

		[Header("UI References")]
		[SerializeField]
		private MaterialButton exportButton;

		[Header("References")]
		[SerializeField]
		private OutputPanelManager outputPanelManager;
		[SerializeField]
		private ExportPreviewController previewController;

		[Header("Entry")]
		[SerializeField]
		private Transform rootTransform;
		[SerializeField]
		private float entryDuration = 0.2f;
		[SerializeField]
		private DG.Tweening.Ease entryEase = DG.Tweening.Ease.OutBack;
		/// <summary>
		/// Starting x offset of the root before it slides into place; -50 starts it 50 units to the
		/// left.
		/// </summary>
		[SerializeField]
		private float movementMagnitude = -50;

		private ExportManager exportManager;
		private CursorManager cursorManager;
		private ProjectManager projectManager;

		#region Properties

		public FormatType OutputFormatType { get { return PrintSettings.OutputFormatType; } }
		public int OutputImageHeight { get { return PrintSettings.OutputImageHeight; } }
		public int ImageQuality { get { return PrintSettings.ImageQuality; } }
		public bool Steganography { get { return PrintSettings.Steganography; } }
		public string ImageFileNameFormat { get { return PrintSettings.ImageFileNameFormat; } }

		public PaperFormat PaperFormat { get { return PrintSettings.PaperFormat; } }
		public float SheetWidth { get { return PrintSettings.CalculatedSheetWidth(); } }
		public float SheetHeight { get { return PrintSettings.CalculatedSheetHeight(); } }
		public bool RotatedPaper { get { return PrintSettings.RotatedPaper; } }
		public bool BorderGap { get { return PrintSettings.BorderGap; } }
		public int BorderGapSize { get { return PrintSettings.BorderTotalGap(); } }
		public bool CardSpacingEnabled { get { return PrintSettings.CardSpacingEnabled; } }
		public int CardSpacing { get { return PrintSettings.GetCardSpacing(); } }
		public float ScaleOverride { get { return PrintSettings.ScaleOverride; } }
		public bool IntercalatePages { get { return PrintSettings.IntercalatePages; } }
		public GuidesType GuidesType { get { return PrintSettings.GuideType; } }

		public PrintType PrintType { get { return PrintSettings.PrintType; } }
		public PrintType PrintFaceType { get { return PrintSettings.PrintFaceType; } }

		public Vector2Int TabletopSimulatorSize { get { return PrintSettings.TabletopSimulatorSize; } }

		/// <summary>
		/// The page the preview shows, which the image panel uses to derive DPI.
		/// </summary>
		public int CurrentPage { get { return previewController.CurrentPage; } }

		public int CardsCount { get { return ExportManager.ExportCardData.CardCount; } }

		public ExportManager ExportManager {
			get {
				// Resolved on first access from Atto.Core and cached for later calls.
				if (exportManager == null) {
					exportManager = Atto.Core.Get<ExportManager>();
				}
				return exportManager;
			}
		}

		PrintSettings PrintSettings { get { return ExportManager.PrintSettings; } }

		#endregion

		#region Unity Methods

		private void Awake() {
			projectManager = Atto.Core.Get<ProjectManager>();
			cursorManager = Atto.Core.Get<CursorManager>();
			// Creating or loading a project empties the export path and sets the dirty flag, so
			// the path field is cleared on the next refresh.
			projectManager.Events.AddListener((IEventData x) => { ClearExportPath(); }, ProjectManagerOnNewProjectEvent.EVENT_TYPE);
			projectManager.Events.AddListener((IEventData x) => { ClearExportPath(); }, ProjectManagerOnLoadProjectEvent.EVENT_TYPE);
		}

		protected override void OnEnable() {
			base.OnEnable();
			SubscribeEvents();
			Initialize();
		}

		protected override void OnDisable() {
			base.OnDisable();
			UnsubscribeEvents();
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Card sizes come from the page's export card data and are scaled by the print settings;
		/// the DPI conversions divide the height by 25.4.
		/// </summary>
		public float GetScaledCardWidth(int page) {
			return PrintSettings.CardWidth(ExportManager.ExportCardData.GetCardWidth(page));
		}

		public float GetScaledCardHeight(int page) {
			return PrintSettings.CardHeight(ExportManager.ExportCardData.GetCardHeight(page));
		}

		/// <summary>
		/// The sheet capacity and layout helpers pass the page's card width, height and largest
		/// bleed to ExportManagerUtils along with the print settings. GetCardLayout also passes the
		/// card count and the page index.
		/// </summary>
		public int GetMaxCardsPerSheet(int page) {
			return ExportManagerUtils.GetMaxCardPerSheet(PrintSettings, ExportManager.ExportCardData.GetCardWidth(page), ExportManager.ExportCardData.GetCardHeight(page), ExportManager.ExportCardData.GetMaxBleeding(page));
		}

		public int[,] GetCardLayout(int page) {
			return ExportManagerUtils.GetCardLayout(PrintSettings, ExportManager.ExportCardData.GetCardWidth(page), ExportManager.ExportCardData.GetCardHeight(page), ExportManager.ExportCardData.GetMaxBleeding(page), ExportManager.ExportCardData.CardCount, page);
		}

		public int GetMaxHorizontalCards(int page) {
			return ExportManagerUtils.GetMaxHorizontalCards(PrintSettings, ExportManager.ExportCardData.GetCardWidth(page), ExportManager.ExportCardData.GetMaxBleeding(page));
		}

		public int GetMaxVerticalCards(int page) {
			return ExportManagerUtils.GetMaxVerticalCards(PrintSettings, ExportManager.ExportCardData.GetCardHeight(page), ExportManager.ExportCardData.GetMaxBleeding(page));
		}

		public string GetExportName() {
			return ExportManager.ExportName;
		}

		public int TotalPageNumber() {
			return ExportManager.ExportCardData.ExportOutput.TotalPages;
		}

		/// <summary>
		/// Index 0 undoes, 1 redoes, 2 opens OutputTutorialURL in the browser and 3 opens the
		/// rename dialog from InterfaceManager. Any other index does nothing.
		/// </summary>
		public void OnMoreOptionsSelected(int option) {
			switch (option) {
				case 0:
					Atto.Core.Get<HistoryManager>().Undo();
					break;
				case 1:
					Atto.Core.Get<HistoryManager>().Redo();
					break;
				case 2:
					Application.OpenURL(OutputTutorialURL);
					break;
				case 3:
					Atto.Core.Get<InterfaceManager>().OpenRenameCardsTTSDialog();
					break;
			}
		}

		void OnNewExportRequest(ExportManagerRequest request) { }

		public void SetImageFormat(int value) {
			// Negative indices are ignored, other values are cast straight to FormatType, and only
			// a real change sets the dirty flag.
			if (value < 0)
				return;

			FormatType newOutputFormatType = (FormatType)value;

			if (newOutputFormatType != PrintSettings.OutputFormatType) {
				PrintSettings.OutputFormatType = newOutputFormatType;
				SetDirty();
			}
		}

		public void SetImageHeight(string value) {
			// Setting the dirty flag before parsing means unparsable text such as "abc" is
			// replaced by the stored height on the next refresh.
			SetDirty();

			if (!int.TryParse(value, out int resultHeight)) {
				return;
			}

			// For example, 5000 becomes 2400 and 10 becomes 64.
			resultHeight = Mathf.Clamp(resultHeight, MinImageHeight, MaxImageHeight);

			if (resultHeight != PrintSettings.OutputImageHeight) {
				PrintSettings.OutputImageHeight = resultHeight;
			}
		}

		public void SetDpi(string value) {
			// The dirty flag is set first for the same reason as in SetImageHeight.
			SetDirty();
			
			if (!int.TryParse(value, out int resultDpi)) {
				return;
			}

			// Example: a card 88.9 mm tall gives 88.9 / 25.4 = 3.5, so 300 DPI becomes 1050 pixels.
			float dpmm = GetScaledCardHeight(0) / 25.4f;
			// This conversion always uses the card height of page 0, whichever page the preview
			// shows.
			int resultHeight = Mathf.Clamp(Mathf.FloorToInt(resultDpi * dpmm), MinImageHeight, MaxImageHeight);

			if (resultHeight != PrintSettings.OutputImageHeight) {
				PrintSettings.OutputImageHeight = resultHeight;
			}
		}

		public void SetImageQuality(float value) {
			// The slider's float is truncated toward zero, so 74.9 is stored as 74.
			int newImageQuality = (int)value;

			if (newImageQuality != PrintSettings.ImageQuality) {
				PrintSettings.ImageQuality = newImageQuality;
				SetDirty();
			}
		}

		public void SetImageFileNameFormat(string value) {
			if (value != PrintSettings.ImageFileNameFormat) {
				// Null or empty text falls back to the default pattern, so this setter never
				// stores an empty pattern.
				if (string.IsNullOrEmpty(value)) {
					value = "%n - %i (%s)";
				}
				PrintSettings.ImageFileNameFormat = value;
				SetDirty();
			}
		}

		public void SetCardSpacing(float value) {
			// The value is truncated like image quality, and a real change rebuilds the cards
			// before setting the dirty flag.
			int newCardSpacing = (int)value;

			if (newCardSpacing != PrintSettings.CardSpacing) {
				PrintSettings.CardSpacing = newCardSpacing;
				UpdateCollectionCards();
				SetDirty();
			}
		}

		public void SetScaleOverride(float value) {
			// The value is clamped to 0.1 to 4.0 and the cards are rebuilt only on a real change,
			// but the dirty flag is always set so the field shows the clamped value.
			float newScaleOverride = Mathf.Clamp(value, 0.1f, 4.0f);
			if (newScaleOverride != PrintSettings.ScaleOverride) {
				PrintSettings.ScaleOverride = newScaleOverride;
				UpdateCollectionCards();
			}
			SetDirty();
		}

		public void ClearExportPath() {
			SetDirty();
			ExportManager.ExportPath = string.Empty;
		}

		public void SetExportPath(string path) {
			SetDirty();
			// A path that is not an existing directory is dropped, and the refresh that the dirty
			// flag triggers puts the stored path back into the field.
			if (FileUtils.ExistDirectory(path)) {
				ExportManager.ExportPath = path;
			}
		}

		public void SetExportName(string name) {
			SetDirty();
			ExportManager.ExportName = name;
		}

		public void SetSize(int value) {
			// Indices are handled as in SetImageFormat, and a change is followed by a card
			// rebuild.
			if (value < 0) {
				return;
			}

			PaperFormat newPaperFormat = (PaperFormat)value;

			if (newPaperFormat != PrintSettings.PaperFormat) {
				PrintSettings.PaperFormat = newPaperFormat;
				UpdateCollectionCards();
				SetDirty();
			}
		}

		/// <summary>
		/// Rebuilds the pages for the turned paper and animates the sheet; the preview is not
		/// marked dirty here.
		/// </summary>
		public void SetRotation(bool value) {
			// The rebuild and the sheet tween run only when the value changes, so the echo from
			// Refresh setting the switch does nothing.
			if (value != PrintSettings.RotatedPaper) {
				PrintSettings.RotatedPaper = value;
				UpdateCollectionCards();
				previewController.RotateSheetTween();
			}
		}

		public void SetIntercalatePages(bool value) {
			if (value != PrintSettings.IntercalatePages) {
				// Only the setting is written here; no rebuild or dirty flag follows.
				PrintSettings.IntercalatePages = value;
			}
		}

		public void SetTabletopSimulatorSize(Vector2 value) {
			// Columns are clamped to 2..10 and rows to 2..7, then truncated, so (12.6, 1.5)
			// becomes (10, 2).
			int x = (int)Mathf.Clamp(value.x, 2, 10);
			int y = (int)Mathf.Clamp(value.y, 2, 7);

			Vector2Int newTabletopSimulatorSize = new Vector2Int(x, y);
			PrintSettings.TabletopSimulatorSize = newTabletopSimulatorSize;
			SetDirty();
		}

		public void SetCutMarks(int value) {
			if (value < 0) {
				return;
			}

			GuidesType newCutMarksType = (GuidesType)value;

			if (newCutMarksType != PrintSettings.GuideType) {
				PrintSettings.GuideType = newCutMarksType;
				SetDirty();
			}
		}

		public void SetPrintSides(PrintType printType) {
			if (printType != PrintSettings.PrintType) {
				PrintSettings.PrintType = printType;
				SetDirty();
			}
		}

		public void SetPrintFaces(PrintType printType) {
			if (printType != PrintSettings.PrintFaceType) {
				PrintSettings.PrintFaceType = printType;
				SetDirty();
			}
		}

		public void DoExportPDF() {
			ExportManager.RequestExportFiles();
		}

		public void SetExportOptions(ExportOptions options) {
			PrintSettings.ExportOptions = options;
		}

		#endregion

		#region Private Methods

		private void Initialize() {
			// Each time the screen is enabled, this rebuilds the cards, forces a canvas layout
			// pass and resets the cursor.
			UpdateCollectionCards();
			Canvas.ForceUpdateCanvases();
			cursorManager.SetCursor(CursorType.Default);
		}

		private void UpdateCollectionCards() {
			ExportManager.UpdateCards();
		}

		private void SubscribeEvents() {
			exportButton.buttonObject.onClick.AddListener(DoExportPDF);
			ExportManager.OnNewExportRequest += OnNewExportRequest;
		}

		private void UnsubscribeEvents() {
			exportButton.buttonObject.onClick.RemoveListener(DoExportPDF);
			ExportManager.OnNewExportRequest -= OnNewExportRequest;
		}

		#endregion

		#region MonoDispatcher Methods

		public override void Refresh() {
			// Nothing refreshes until Bootstrap reports it is initialized. The panels' Refresh is
			// called directly here, whatever their own dirty flags say.
			if (Bootstrap.IsInitialized) {
				base.Refresh();
				foreach (OutputPanelView viewComponent in outputPanelManager.OutputPanelViews)
					viewComponent.Refresh();
				previewController.Refresh();
			}
		}

		protected override void OnEntry() {
			base.OnEntry();
			// The root jumps to movementMagnitude on x and eases back to zero over entryDuration.
			rootTransform.localPosition = Vector3.right * movementMagnitude;
			rootTransform.DOLocalMove(Vector3.zero, entryDuration).SetEase(entryEase);
		}

		#endregion
	}
}
