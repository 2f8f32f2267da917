using Atto;
using CardCreator.Events;
using CardCreator.Logic;
using CardCreator.Models;
using CardCreator.Services;
using CardCreator.Utils;
using DG.Tweening;
using MaterialUI;
using UnityEngine;
using UnityEngine.UI;

namespace CardCreator.UI
{
    public class FormatGridInspector : MonoBehaviour
    {
        private const int MIN_SQUARES = 3;

        [Header("References")] [SerializeField]
        private LayoutElement inspectorLayout;

        [SerializeField] private LayoutElement headerLayout;
        [SerializeField] private LayoutElement contentLayout;
        [SerializeField] private Button foldButton;
        [SerializeField] private ToggleInspectorField showGridSwitch;
        
        [SerializeField] private MaterialSlider gridSizeSliderH;
        [SerializeField] private MaterialSlider gridSizeSliderV;
        [SerializeField] private MaterialInputField gridSizeInputH;
        [SerializeField] private MaterialInputField gridSizeInputV;

        [SerializeField] private MaterialSlider offsetSliderH;
        [SerializeField] private MaterialSlider offsetSliderV;
        [SerializeField] private MaterialInputField offsetInputH;
        [SerializeField] private MaterialInputField offsetInputV;
        [SerializeField] private MaterialSwitch squareGridSwitch;
        [SerializeField] private MaterialSwitch centerIntersectionSwitch;

        [Header("Settings")] [SerializeField] private bool isFolded;
        [SerializeField] private float tweenTime;

        private FormatManager formatManager;
        private HistoryManager historyManager;
        
        private Sequence foldSequence;
        
        private Vector2 currentGridSize;
        private Vector2 currentOffset;
        private bool squareGrid;
        private bool centerIntersection;

        private void Awake()
        {
            formatManager = Core.Get<FormatManager>();
            historyManager = Core.Get<HistoryManager>();
            currentGridSize = Vector2.one * float.NaN;
            currentOffset = Vector2.one * float.NaN;
            squareGrid = false;
            centerIntersection = false;
        }

        private void Start()
        {
            InitializeFields();
            RefreshFields();
            SubscribeEvents();
            RefreshFold();
            
            Core.Get<DataBase>().Load<bool>("ShowGridDataBaseId", false).Catch(e =>
            {
                formatManager.Events.TriggerEvent(new FormatChangeShowGridEvent(false));
            }).Done(value =>
            {
                formatManager.Events.TriggerEvent(new FormatChangeShowGridEvent(value));
            });
        }

        public void RequestSetShowAndFitGrid(bool value)
        {
            var changeShowGridCommand = CommandCatalog.SetShowAndFitGrid(value);
            historyManager.EnqueueAction(changeShowGridCommand, false);
        }
        
        public void RequestSetGridSizeH(float value)
        {
            LayoutSettings layoutSettings = formatManager.CardFormat.LayoutSettings;
            value = NormalizeSliderValue(value, layoutSettings.Height);
            RequestSetGridSize(new Vector2(value, currentGridSize.y));
        }
        
        public void RequestSetGridSizeV(float value)
        {
            LayoutSettings layoutSettings = formatManager.CardFormat.LayoutSettings;
            value = NormalizeSliderValue(value, layoutSettings.Width);
            RequestSetGridSize(new Vector2(currentGridSize.x, value));
        }

        private void RequestSetGridSize(Vector2 value)
        {
            currentGridSize = value;
            RefreshFields();
            UpdateGrid();
        }

        public void RequestSetOffsetH(float value)
        {
            LayoutSettings layoutSettings = formatManager.CardFormat.LayoutSettings;
            value = NormalizeSliderValue(value, layoutSettings.Height);
            RequestSetOffset(new Vector2(value, currentOffset.y));
        }
        
        public void RequestSetOffsetV(float value)
        {
            LayoutSettings layoutSettings = formatManager.CardFormat.LayoutSettings;
            value = NormalizeSliderValue(value, layoutSettings.Width);
            RequestSetOffset(new Vector2(currentOffset.x, value));
        }

        private void RequestSetOffset(Vector2 value)
        {
            currentOffset = value;
            UpdateGrid();
        }
        
        public void RequestSetSquareGrid(bool value)
        {
            squareGrid = value;
            RefreshFields();
            UpdateGrid();
        }
        public void RequestSetCenterIntersection(bool value)
        {
            centerIntersection = value;
            RefreshFields();
            UpdateGrid();
        }

        private float NormalizeSliderValue(float value, float reference)
        {
            return Mathf.InverseLerp(0, reference, Mathf.Abs(value)) * Mathf.Sign(value);
        }

        private void InitializeFields()
        {
            LayoutSettings layoutSettings = formatManager.CardFormat.LayoutSettings;
            currentGridSize = new Vector2(layoutSettings.GridSizeH, layoutSettings.GridSizeV);
            currentOffset = layoutSettings.Offset;
            squareGrid = layoutSettings.SquareGrid;
            centerIntersection = layoutSettings.CenterIntersection;
        }
        
        private void RefreshFields()
        {
            LayoutSettings layoutSettings = formatManager.CardFormat.LayoutSettings;

            // grid size H
            float gridSizeH = layoutSettings.Height * currentGridSize.x;
            float minGridH = layoutSettings.Height * FormatManager.MinGridSize;
            float maxGridH = layoutSettings.Height * FormatManager.MaxGridSize;
            if (squareGrid && !centerIntersection)
            {
                maxGridH = layoutSettings.Height / MIN_SQUARES;
            }
            RefreshField(gridSizeSliderH, gridSizeInputH, gridSizeH, minGridH, maxGridH);

            // grid size V
            float gridSizeV = layoutSettings.Width * currentGridSize.y;
            float minGridV = layoutSettings.Width * FormatManager.MinGridSize;
            float maxGridV = layoutSettings.Width * FormatManager.MaxGridSize;
            if (squareGrid)
            {
                gridSizeSliderV.interactable = false;
                gridSizeSliderV.UpdateColors();
                RefreshField(gridSizeSliderV, gridSizeInputH, gridSizeH, minGridH, maxGridH);
            }
            else
            {
                gridSizeSliderV.interactable = showGridSwitch.IsOn;
                gridSizeSliderV.UpdateColors();
                RefreshField(gridSizeSliderV, gridSizeInputV, gridSizeV, minGridV, maxGridV);
            }

            // Offset H
            float offsetH = layoutSettings.Height * currentOffset.x;
            RefreshField(offsetSliderH, offsetInputH, offsetH, -gridSizeH, gridSizeH);

            // Offset V
            float offsetV = layoutSettings.Width * currentOffset.y;
            RefreshField(offsetSliderV, offsetInputV, offsetV, -gridSizeV, gridSizeV);
            
            RefreshField(squareGridSwitch, squareGrid);
            RefreshField(centerIntersectionSwitch, centerIntersection);
        }

        private void RefreshField(MaterialSlider materialSlider, MaterialInputField materialInput, float current, float min, float max)
        {
            materialSlider.slider.maxValue = max;
            materialSlider.slider.minValue = min;
            materialSlider.slider.value = current;
            materialSlider.OnSliderValueChanged(materialSlider.slider.value);

            materialInput.inputField.text = materialSlider.slider.value.ToString();
        }
        
        private void RefreshField(MaterialSwitch materialSwitch, bool value)
        {
            materialSwitch.toggle.isOn = value;
        }

        private void UpdateGrid()
        {
            formatManager.SetGridSize(
                currentGridSize.x,
                currentGridSize.y, 
                currentOffset, 
                squareGrid, 
                centerIntersection,
                false);
        }

        private void SubscribeEvents()
        {
            formatManager.Events.AddListener(OnFormatInitialized, InitializeFormatEvent.EVENT_TYPE);
            formatManager.Events.AddListener(OnChangeShowGrid, FormatChangeShowGridEvent.EVENT_TYPE);
            formatManager.Events.AddListener(OnChangeDimensions, CardFormatChangeDimensionsEvent.EVENT_TYPE);
            
            foldButton.onClick.AddListener(FoldToggle);
            showGridSwitch.OnValueChanged.AddListener(RequestSetShowAndFitGrid);
            SubscribeSliderTextInput(gridSizeSliderH, gridSizeInputH, RequestSetGridSizeH);
            SubscribeSliderTextInput(gridSizeSliderV, gridSizeInputV, RequestSetGridSizeV);
            SubscribeSliderTextInput(offsetSliderH, offsetInputH, RequestSetOffsetH);
            SubscribeSliderTextInput(offsetSliderV, offsetInputV, RequestSetOffsetV);
            squareGridSwitch.toggle.onValueChanged.AddListener(RequestSetSquareGrid);
            centerIntersectionSwitch.toggle.onValueChanged.AddListener(RequestSetCenterIntersection);
        }
        
        private void SubscribeSliderTextInput(
            MaterialSlider materialSlider, 
            MaterialInputField materialInputField, 
            System.Action<float> request)
        {
            Slider slider = materialSlider.slider;
            InputField inputField = materialInputField.inputField;
            slider.onValueChanged.AddListener(x => request(x));
            inputField.onEndEdit.AddListener(value =>
            {
                float.TryParse(value, out float floatValue);
                slider.value = floatValue;
                request(slider.value);
                inputField.text = slider.value.ToString();
            });
        }

        private void OnFormatInitialized(IEventData eventData)
        {
            RefreshFields();
        }

        private void OnChangeShowGrid(IEventData eventData)
        {
            FormatChangeShowGridEvent formatChangeShowGridEvent = eventData as FormatChangeShowGridEvent;
            showGridSwitch.IsOn = formatChangeShowGridEvent.ShowGrid;
            gridSizeSliderH.interactable = showGridSwitch.IsOn;
            gridSizeSliderH.UpdateColors();
            gridSizeSliderV.interactable = showGridSwitch.IsOn;
            gridSizeSliderV.UpdateColors();
            offsetSliderH.interactable = showGridSwitch.IsOn;
            offsetSliderH.UpdateColors();
            offsetSliderV.interactable = showGridSwitch.IsOn;
            offsetSliderV.UpdateColors();
            squareGridSwitch.interactable = showGridSwitch.IsOn;
            centerIntersectionSwitch.interactable = showGridSwitch.IsOn;
            
            RefreshFields();
        }

        private void OnChangeDimensions(IEventData eventData)
        {
            RefreshFields();
        }
        
        private void RefreshFold()
        {
            if (isFolded)
            {
                foldButton.transform.localEulerAngles = Vector3.zero;
                contentLayout.gameObject.SetActive(false);
                inspectorLayout.minHeight = headerLayout.minHeight;
            }
            else
            {
                foldButton.transform.localEulerAngles = Vector3.forward * -90;
                contentLayout.gameObject.SetActive(true);
                inspectorLayout.minHeight = headerLayout.minHeight + contentLayout.minHeight;
            }
        }

        private void FoldToggle()
        {
            if (isFolded)
            {
                Unfold();
            }
            else
            {
                Fold();
            }

            isFolded = !isFolded;
        }

        private void Unfold()
        {
            float progress = StopSequence(foldSequence);
            float time = tweenTime * progress;
            float targetHeight = headerLayout.minHeight + contentLayout.minHeight;
            Vector2 targetMinSize = new Vector2(inspectorLayout.preferredWidth, targetHeight);
            contentLayout.gameObject.SetActive(false);
            foldSequence = DOTween.Sequence()
                .Join(inspectorLayout.DOMinSize(targetMinSize, time).SetEase(Ease.OutCubic))
                .Join(foldButton.transform.DOLocalRotate(new Vector3(0, 0, -90), time)
                    .SetEase(Ease.OutCubic)).OnComplete(() =>
                {
                    RefreshFold();
                });
        }

        private void Fold()
        {
            float progress = StopSequence(foldSequence);
            float time = tweenTime * progress;
            float targetHeight = headerLayout.minHeight;
            Vector2 targetMinSize = new Vector2(inspectorLayout.preferredWidth, targetHeight);
            contentLayout.gameObject.SetActive(false);
            foldSequence = DOTween.Sequence()
                .Join(inspectorLayout.DOMinSize(targetMinSize, time).SetEase(Ease.OutCubic))
                .Join(foldButton.transform.DOLocalRotate(new Vector3(0, 0, 0), time)
                    .SetEase(Ease.OutCubic)).OnComplete(() =>
                {
                    RefreshFold();
                });
        }

        private float StopSequence(Sequence sequence)
        {
            float progress = 1f;
            if (sequence != null && sequence.IsPlaying())
            {
                progress = sequence.ElapsedPercentage();
                sequence.Kill();
            }

            return progress;
        }
    }
}
