/*
 * Renders a panel's scan code. Each refresh picks the data and color, encodes them with the
 * format's code type into a texture shown in a RawImage, and sizes that image to fit inside its
 * parent while keeping the texture's aspect ratio. Empty data hides the image. Loading finishes
 * synchronously inside the refresh, and the image is refitted whenever this RectTransform changes
 * size.
 */
using CardCreator.Models;
using CardCreator.Utils;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using MaterialUI;
using UnityEngine.Events;
using ZXing;

namespace CardCreator.UI
{
	public class ScanCodePanelContentController : PanelContentController
    {
        [SerializeField]
		private RawImage qrCode;

		private UnityEvent onSpecificContentLoaded = new UnityEvent();
		public override PanelType PanelType => PanelType.ScanCode;
		public override bool ContentIsLoaded { get; protected set; }
		protected override UnityEvent OnSpecificContentLoaded { get => onSpecificContentLoaded; set => onSpecificContentLoaded = value; }

		/// <summary>
		/// Unity can call this before any texture exists, and FitImage then only recenters the
		/// image.
		/// </summary>
		private void OnRectTransformDimensionsChange()
		{
			FitImage();
		}

		#region Concrete panel initialization

		protected override void InitializeAsAwake()
		{
		}

		protected override void InitializeSpecificFields(IPanel panel, IPanelContent content, IPanelContentFormat contentFormat)
		{
			ContentIsLoaded = false;
		}

		protected override void RefreshSpecificFields(IPanelContent content, IPanelContentFormat contentFormat)
		{
			ScanCodePanelContent scanCodeContent = content as ScanCodePanelContent;
			ScanCodePanelContentFormat scanCodeContentFormat = contentFormat as ScanCodePanelContentFormat;

			string data = scanCodeContent.Data;
			// The color starts from the format and is replaced by a set card color only when the
			// format panel is unlocked.
			Color color = scanCodeContentFormat.Color;

			if (!formatPanel.IsLocked)
			{
				// Only an empty card value falls back to the format data; when locked, the format's
				// own data is used.
				if (string.IsNullOrEmpty(data))
				{
					data = scanCodeContentFormat.Data;
				}

				if (scanCodeContent.Color.IsSet)
				{
					color = scanCodeContent.Color.Value;
				}
			}
			else
			{
				data = scanCodeContentFormat.Data;
			}

			if (string.IsNullOrEmpty(data))
			{
				qrCode.gameObject.SetActive(false);
				qrCode.texture = null;
			}
			else
			{
				qrCode.gameObject.SetActive(true);
				// FitImage runs right after the texture is assigned because the sizing depends on
				// the texture's width and height.
				qrCode.texture = ScanCodeUtils.Encode(data, scanCodeContentFormat.Format, color, 0);
				FitImage();
			}

			ContentIsLoaded = true;
			onSpecificContentLoaded.InvokeIfNotNull();
		}
		#endregion

		private void FitImage()
		{
			qrCode.rectTransform.anchoredPosition = Vector2.zero;

			if (qrCode.texture != null)
			{
				RectTransform contentRect = qrCode.transform.parent.transform as RectTransform;
				Vector2 containerSize = new Vector2(contentRect.rect.width, contentRect.rect.height);
				Vector2 textureSize = new Vector2(qrCode.texture.width, qrCode.texture.height);

				float containerRatio = containerSize.x / containerSize.y;
				float textureRatio = textureSize.x / textureSize.y;

				Vector2 newImageSize;
				// A texture that is relatively wider than the container fills the width, and any
				// other texture fills the height, so the result always fits inside. For example, a
				// 200x100 container (ratio 2) with a 50x50 code (ratio 1) fits by height to
				// 100x100.
				if (textureRatio > containerRatio)
				{
					newImageSize = GetFitWidthImageSize(containerSize, textureRatio);
				}
				else
				{
					newImageSize = GetFitHeightImageSize(containerSize, textureRatio);
				}

				qrCode.rectTransform.sizeDelta = newImageSize;
			}
		}

		private static Vector2 GetFitWidthImageSize(Vector2 containerSize, float textureRatio)
		{
			Vector2 newImageSize = new Vector2();
			newImageSize.x = containerSize.x;
			// Height follows from width; for example, a width of 300 with ratio 1.5 gives a height
			// of 200.
			newImageSize.y = newImageSize.x / textureRatio;

			return newImageSize;
		}

		private static Vector2 GetFitHeightImageSize(Vector2 containerSize, float textureRatio)
		{
			Vector2 newImageSize = new Vector2();
			newImageSize.y = containerSize.y;
			// Width follows from height; for example, a height of 100 with ratio 2 gives a width
			// of 200.
			newImageSize.x = newImageSize.y * textureRatio;

			return newImageSize;
		}
    }
}
