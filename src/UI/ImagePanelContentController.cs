/*
 * Shows an image panel's picture and optional mask. Each refresh takes image URL, fit mode,
 * offset, zoom, tint and mask from the format, and set card values override them unless the format
 * panel is locked. It then loads the image and the mask together and reports the content as loaded
 * once both settle. Zoom and offset changes from the image controller go back as history actions
 * that write into the card panel's ImagePanelContent. InitializeAsAwake must run first so the
 * managers and the Mask component exist.
 */
using Atto;
using CardCreator.Helpers;
using CardCreator.Logic;
using CardCreator.Models;
using MaterialUI;
using RSG;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace CardCreator.UI
{
	public class ImagePanelContentController : PanelContentController
	{
		[SerializeField]
		private ImageController imageController;

		[SerializeField]
		private RawImage maskImage;

		[SerializeField]
		private Texture missingTexture;

		private HistoryManager historyManager;
		private TextureManager textureManager;
		private Mask maskComponent;

		private UnityEvent onSpecificContentLoaded = new UnityEvent();

		public override PanelType PanelType => PanelType.Image;
		public override bool ContentIsLoaded { get; protected set; }
		protected override UnityEvent OnSpecificContentLoaded { get => onSpecificContentLoaded; set => onSpecificContentLoaded = value; }

		#region Concrete panel initialization

		protected override void InitializeAsAwake()
		{
			historyManager = Atto.Core.Get<HistoryManager>();
			textureManager = Atto.Core.Get<TextureManager>();

			// The Mask starts disabled so nothing is clipped until LoadMask has assigned a mask
			// texture and enabled it.
			maskComponent = maskImage.GetOrAddComponent<Mask>();
			maskComponent.enabled = false;

			ContentIsLoaded = false;
		}

		protected override void InitializeSpecificFields(IPanel panel, IPanelContent content, IPanelContentFormat contentFormat)
		{
			ContentIsLoaded = false;

			// Each zoom change is queued as a history action that writes the new zoom into the
			// ImagePanelContent of the panel with this id.
			imageController.OnZoomChanged.AddListener((zoom) =>
			{
				historyManager.EnqueueAction(CommandCatalog
					.UpdatePanelContent<ImagePanelContent>(panel.Id, (panelContent) =>
					{
						panelContent.Zoom.Value = zoom;
					}), false);
			});

			imageController.OnOffsetChanged.AddListener((offset) =>
			{
				// An offset is queued only when the card has no offset yet or the new one differs,
				// so repeated identical offsets add no history entries.
				if (!(cardPanel.PanelContent as ImagePanelContent).Offset.IsSet || offset != (cardPanel.PanelContent as ImagePanelContent).Offset.Value)
				{
					historyManager.EnqueueAction(CommandCatalog
						.UpdatePanelContent<ImagePanelContent>(panel.Id, (panelContent) =>
						{
							panelContent.Offset.Value = offset;
						}), false);
				}
			});
		}

		protected override void RefreshSpecificFields(IPanelContent content, IPanelContentFormat contentFormat)
		{
			ImagePanelContent imageContent = content as ImagePanelContent;
			ImagePanelContentFormat imageContentFormat = contentFormat as ImagePanelContentFormat;

			string url = imageContentFormat.Image;
			ImageFitMode fitMode = imageContentFormat.FitMode;
			Vector2 offset = imageContentFormat.Offset;
			float zoom = imageContentFormat.Zoom;
			Color tint = imageContentFormat.Tint;
			string maskUri = imageContentFormat.Mask;

			// When the format panel is locked, every card-level override is ignored; otherwise a
			// non-empty card URI or mask URI, or any set optional value, replaces the format
			// default.
			if (!formatPanel.IsLocked)
			{
				if (!string.IsNullOrEmpty(imageContent.Uri))
				{
					url = imageContent.Uri;
				}

				if (imageContent.FitMode.IsSet)
				{
					fitMode = imageContent.FitMode.Value;
				}

				if (imageContent.Offset.IsSet)
				{
					offset = imageContent.Offset.Value;
				}
				if (imageContent.Zoom.IsSet)
				{
					zoom = imageContent.Zoom.Value;
				}

				if (imageContent.Tint.IsSet)
				{
					tint = imageContent.Tint.Value;
				}
				if (!string.IsNullOrEmpty(imageContent.MaskUri))
				{
					maskUri = imageContent.MaskUri;
				}
			}

			// Both loads run in parallel, and success and failure both mark the content loaded and
			// raise the event, so the base class's OnContentLoaded fires even when the image or
			// the mask fails.
			Promise.All(imageController.RefreshImage(url, fitMode, offset, zoom, tint, missingTexture), LoadMask(maskUri))
				.Then(() =>
				{
					ContentIsLoaded = true;
					onSpecificContentLoaded.InvokeIfNotNull();
				})
				.Catch((e) =>
				{
					// The logged URL is the image URL, even when the rejection came from the mask
					// load.
					Debug.Log("Error: " + e.Message + " -> " + url);
					ContentIsLoaded = true;
					onSpecificContentLoaded.InvokeIfNotNull();
				});
		}
		#endregion

		#region Mask
		/// <summary>
		/// With no URL, it hides the mask and resolves at once; otherwise it waits for the texture
		/// manager, enables the RawImage and Mask only on success, and rejects with the same error
		/// on failure.
		/// </summary>
		private IPromise LoadMask(string maskUrl)
		{
			Promise result = new Promise();
			if (string.IsNullOrEmpty(maskUrl))
			{
				maskImage.texture = null;
				maskImage.enabled = false;
				maskComponent.enabled = false;

				result.Resolve();
			}
			else
			{
				textureManager.GetTexture(maskUrl)
					.Done((textureEntry) =>
					{
						maskImage.texture = textureEntry.Texture;

						maskComponent.enabled = true;
						maskImage.enabled = true;

						result.Resolve();
					}, (e) =>
					{
						Debug.LogException(e);
						result.Reject(e);
					});
			}

			return result;
		}
		#endregion
	}
}
