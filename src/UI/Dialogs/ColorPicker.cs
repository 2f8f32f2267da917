/*
 * Lets the user choose a colour through an SV square, a hue strip, RGBA sliders, a hex field or a
 * list of recent colours, keeping an RGB and an HSV copy of the same colour in step. RGB-side
 * edits rebuild the HSV copy from the RGB one. SV and hue edits rebuild the RGB copy from the HSV
 * one. Either way Refresh then pushes the result to every widget. Initialize must run before use,
 * since it stores the callbacks, builds the hue ramp and sets the starting colour.
 */
namespace CardCreator.UI.Dialogs {
	using UnityEngine;
	using UnityEngine.UI;
	using MaterialUI;
	using Utils;


	public class ColorPicker:MaterialDialog {
		#region editor fields

		[Header("References")]
		[SerializeField]
		private Image colorPreview;
		[SerializeField]
		private Image previousColorPreview;
		[SerializeField]
		private MaterialInputField hexInputField;
		[SerializeField]
		private RawImage SVRamp;
		[SerializeField]
		private RectTransform SVMarker;
		[SerializeField]
		private RawImage HUERamp;
		[SerializeField]
		private Scrollbar[] hueMarkers;
		[SerializeField]
		private Slider redSlider;
		[SerializeField]
		private Slider greenSlider;
		[SerializeField]
		private Slider blueSlider;
		[SerializeField]
		private Slider alphaSlider;
		[SerializeField]
		private RecentlyUsedColorsController recentColors;

		#endregion
		#region private fields

		/// <summary>
		/// Dialog size captured in Awake and reapplied on every Initialize.
		/// </summary>
		private Vector2 initialSize;
		private HSVColor hsvColor;
		private Color32 rgbColor;
		private System.Action<Color> onAffirmativeClicked;
		private System.Action onDismissiveClicked;
		private Texture2D svRampTexture;

		#endregion


		#region unity events

		private void Awake() {
			initialSize = rectTransform.sizeDelta;
			recentColors.OnColorSelected.AddListener(OnPreviousColorPicked);
		}

		#endregion


		#region public methos

		/// <summary>
		/// A fully transparent start colour is replaced by opaque black. The colour shown after the
		/// refresh is copied to the previous-colour swatch as a reference.
		/// </summary>
		public void Initialize(Color32 initialColor,System.Action<Color> onAffirmativeClicked,System.Action onDismissiveClicked) {
			if (initialColor == Color.clear) {
				initialColor = Color.black;
			}

			this.rgbColor = initialColor;
			this.hsvColor = new HSVColor(initialColor);

			this.onAffirmativeClicked = onAffirmativeClicked;
			this.onDismissiveClicked = onDismissiveClicked;

			GenerateRamps();
			Refresh();
			Initialize(); // MDialog initialization

			//restore initial size
			rectTransform.sizeDelta = initialSize;

			recentColors.LoadRecentColors();
			Canvas.ForceUpdateCanvases();
			previousColorPreview.color = colorPreview.color;
		}

		/// <summary>
		/// Input is centred on zero, so -0.5..0.5 maps to 0..1 (x 0.2 gives S 0.7). The SV texture
		/// depends only on hue, so it is not rebuilt here.
		/// </summary>
		public void OnSVChanged(Vector2 value) {
			float s = Mathf.Clamp01(value.x + 0.5f);
			float v = Mathf.Clamp01(value.y + 0.5f);
			hsvColor.S = s;
			hsvColor.V = v;

			UpdateRGBColor(hsvColor);

			Refresh(false);
		}

		/// <summary>
		/// Only the vertical axis is used. The full Refresh rebuilds the SV texture for the new
		/// hue.
		/// </summary>
		public void OnHueChanged(Vector2 value) {
			float h = Mathf.Clamp01(value.y + 0.5f);
			hsvColor.H = h;

			UpdateRGBColor(hsvColor);

			Refresh();
		}

		public void OnRedChanged(float value) {
			// The slider value is floored into a byte, so 128.9 becomes 128.
			rgbColor.r = (byte)Mathf.FloorToInt(value);
			hsvColor = ColorToHSVColor(rgbColor);

			Refresh();
		}

		public void OnGreenChanged(float value) {
			rgbColor.g = (byte)Mathf.FloorToInt(value);
			hsvColor = ColorToHSVColor(rgbColor);

			Refresh();
		}

		public void OnBlueChanged(float value) {
			rgbColor.b = (byte)Mathf.FloorToInt(value);
			hsvColor = ColorToHSVColor(rgbColor);

			Refresh();
		}

		public void OnAlphaChanged(float value) {
			rgbColor.a = (byte)Mathf.FloorToInt(value);
			hsvColor = ColorToHSVColor(rgbColor);

			Refresh();
		}

		/// <summary>
		/// TryParseHtmlString reads hex only after a leading '#', so one is added when missing. On
		/// a failed parse the stored colour stays and the widgets are redrawn from it.
		/// </summary>
		public void OnHexColorChanged(string value) {
			Color c;
			string hex = value;
			if (!string.IsNullOrEmpty(value) && value[0] != '#') {
				hex = "#" + value;
			}
			if (ColorUtility.TryParseHtmlString(hex,out c)) {
				rgbColor = c;
				hsvColor = ColorToHSVColor(rgbColor);
			}
			Refresh();
		}

		/// <summary>
		/// Only a confirmed colour is added to the recent list. Cancel leaves that list untouched.
		/// </summary>
		public void OnOkButtonClicked() {
			if (onAffirmativeClicked != null) {
				onAffirmativeClicked(rgbColor);
			}

			recentColors.AddRecentColor(rgbColor);

			Hide();
		}

		public void OnCancelButtonClicked() {
			if (onDismissiveClicked != null) {
				onDismissiveClicked();
			}

			Hide();
		}

		private void OnPreviousColorPicked(Color32 color) {
			this.rgbColor = color;
			this.hsvColor = ColorToHSVColor(color);

			Refresh();
		}

		#endregion


		#region private methods

		/// <summary>
		/// The HSV conversion yields its own alpha, so the current alpha is kept.
		/// </summary>
		private void UpdateRGBColor(HSVColor color) {
			byte alpha = rgbColor.a;
			Color32 newRgb = color.ToRGB();
			rgbColor = new Color32(newRgb.r,newRgb.g,newRgb.b,alpha);
		}

		private void Refresh(bool refreshSVRamp = true) {
			RefreshPreviewColor();
			RefreshHexColor();
			RefreshSliders();
			RefreshSVMarker();
			RefreshHueMarkers();

			if (refreshSVRamp)
				RefreshSVRamp();
		}

		private void RefreshPreviewColor() {
			colorPreview.color = rgbColor;
		}

		private void RefreshHexColor() {
			// Yields eight hex digits without '#'. The field is written only when its text
			// differs.
			string hexColor = ColorUtility.ToHtmlStringRGBA(rgbColor);
			if (hexColor != hexInputField.inputText.text)
				hexInputField.inputField.text = hexColor;
		}

		private void RefreshSliders() {
			RefreshSlider(redSlider,rgbColor.r);
			RefreshSlider(greenSlider,rgbColor.g);
			RefreshSlider(blueSlider,rgbColor.b);
			RefreshSlider(alphaSlider,rgbColor.a);
		}

		private void RefreshSlider(Slider slider,int value) {
			if (slider.value != value)
				slider.value = value;
		}

		private void RefreshSVRamp() {
			Rect ramp = SVRamp.rectTransform.rect;
			// Unity textures are not freed by garbage collection, so the old ramp is destroyed
			// before it is replaced.
			if (svRampTexture != null)
				Destroy(svRampTexture);
			svRampTexture = GenerateSVRamp(Mathf.FloorToInt(ramp.width),Mathf.FloorToInt(ramp.height),hsvColor.H);
			SVRamp.texture = svRampTexture;
		}

		private void RefreshSVMarker() {
			Rect ramp = SVRamp.rectTransform.rect;

			// S and V map linearly onto the ramp's local size. For example, S 0.5 on a ramp 200
			// wide gives x 100.
			float x = Mathf.Lerp(0,ramp.width,hsvColor.S);
			float y = Mathf.Lerp(0,ramp.height,hsvColor.V);
			SVMarker.anchoredPosition = new Vector2(x,y);
		}

		private void RefreshHueMarkers() {
			for (int i = 0; i < hueMarkers.Length; i++) {
				hueMarkers[i].value = hsvColor.H;
			}
		}

		private void GenerateRamps() {
			Rect hueRamp = HUERamp.rectTransform.rect;
			HUERamp.texture = GenerateHueRamp(Mathf.FloorToInt(hueRamp.height));
		}

		/// <summary>
		/// One pixel wide: row y gets hue y/height, so with a height of 100 the hue runs from 0 to
		/// 0.99. Apply(false,true) drops the CPU-side copy. The strip is built only once, in
		/// Initialize.
		/// </summary>
		private Texture2D GenerateHueRamp(int height) {
			Texture2D texture = new Texture2D(1,height,TextureFormat.ARGB32,false);

			Color[] cols = new Color[height];

			for (int y = 0; y < height; y++) {
				float v = Mathf.Lerp(0,1f,(float)y / (float)height);
				Color c = Color.HSVToRGB(v,1f,1f);
				cols[y] = c;
			}

			texture.SetPixels(cols);
			texture.Apply(false,true);

			return texture;
		}

		private Texture2D GenerateSVRamp(int width,int height,float hue) {
			Texture2D texture = new Texture2D(width,height,TextureFormat.ARGB32,false);

			Color[] cols = new Color[width * height];

			// Pixels are laid out row by row, so index advances by width for each row. x drives
			// saturation and y drives value, matching the marker placement.
			for (int y = 0,index = 0; y < height; y++) {
				float v = Mathf.Lerp(0f,1f,(float)y / (float)height);
				for (int x = 0; x < width; x++) {
					float s = Mathf.Lerp(0f,1f,(float)x / (float)width);

					cols[x + index] = Color.HSVToRGB(hue,s,v);
				}

				index += width;
			}

			texture.SetPixels(cols);
			texture.Apply(false,true);

			return texture;
		}

		private HSVColor ColorToHSVColor(Color color) {
			return new HSVColor(color) {
				A = color.a
			};
		}

		#endregion
	}
}
