/*
 * Renders card sides to textures off-screen and hands them back through promises. Callers queue
 * requests with RequestPreview, and Update walks the queue each frame. DispatchThumbnail either
 * answers from the texture cache or, when no render is running, lays out the shared thumbnail card
 * on a sized canvas and waits for its content plus one frame. It then renders the preview camera
 * into a temporary render texture and copies the result into a new Texture2D. A single
 * waitingForPreview flag keeps one render running at a time. The cache is keyed on card, side,
 * size and bleeding, and it is cleared when a project is created or loaded.
 */
using Atto;
using CardCreator.Events;
using CardCreator.Logic;
using CardCreator.Models;
using MaterialUI;
using RSG;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace CardCreator.UI
{
	public class ThumbnailGenerator: MonoBehaviour
	{
		/// <summary>
		/// Card size used to lay out the thumbnail card; the requested size only scales the final
		/// texture and the canvas pixel density.
		/// </summary>
		public float ReferenceMaxCardSize { get { return referenceMaxCardSize; } }

		[Header("References")]
		[SerializeField] private RectTransform canvasTransform = null;
		[SerializeField] private CanvasScaler canvasScaler = null;
		[SerializeField] private MaterialUIScaler materialScaler = null;
		[SerializeField] private ThumbnailCardController thumbnailCard = null;
		[SerializeField] private Camera previewCamera = null;

		[Header("Settings")]
		[SerializeField] private float referenceMaxCardSize = 460f;

		private ProjectManager projectManager;

		private List<PreviewRequest> requests;
		private List<PreviewCache> caches;

		/// <summary>
		/// True from the start of a render until it resolves or rejects; while it is set, requests
		/// that miss the cache stay queued.
		/// </summary>
		private bool waitingForPreview = false;



		private class PreviewCache
		{
			public CardInfo card;
			public CardSide side;
			public float maxCardSize;
			public bool showBleeding;
			public Texture2D cachedTexture;

			public PreviewCache(CardInfo card, CardSide side, float maxCardSize, bool showBleeding, Texture2D cachedTexture)
			{
				this.card = card;
				this.side = side;
				this.maxCardSize = maxCardSize;
				this.showBleeding = showBleeding;
				this.cachedTexture = cachedTexture;
			}
		}
		private class PreviewRequest
		{
			/// <summary>
			/// Every caller sharing this request; the request leaves the queue on cancellation only
			/// once the last of them cancels.
			/// </summary>
			public HashSet<object> requesterSet;
			public CardInfo card;
			public CardSide side;
			public float maxCardSize;
			public bool showBleeding;
			public bool rebuildCache;
			public IPromise<Texture2D> promise;

			public PreviewRequest(object requester, CardInfo card, CardSide side, float maxCardSize, bool showBleeding, bool rebuildCache, IPromise<Texture2D> promise)
			{
				this.requesterSet = new HashSet<object>();
				this.requesterSet.Add(requester);
				this.card = card;
				this.side = side;
				this.maxCardSize = maxCardSize;
				this.showBleeding = showBleeding;
				this.rebuildCache = rebuildCache;
				this.promise = promise;
			}
		}

		private void Awake()
		{
			projectManager = Core.Get<ProjectManager>();

			requests = new List<PreviewRequest>();
			ClearCache();
			// Textures cached for earlier cards are discarded whenever a project is created or
			// loaded.
			Core.Get<FormatManager>().Events.AddListener(e => ClearCache(), ProjectManagerOnNewProjectEvent.EVENT_TYPE);
			Core.Get<FormatManager>().Events.AddListener(e => ClearCache(), ProjectManagerOnLoadProjectEvent.EVENT_TYPE);
		}
		/// <summary>
		/// Replaces the cache list, clears Unity's asset bundle cache and unloads unused assets.
		/// </summary>
		public void ClearCache()
		{
			caches = new List<PreviewCache>();
			Caching.ClearCache();
			Resources.UnloadUnusedAssets();
		}

		private void Update()
		{
			if (requests.Count > 0)
			{
				for (int i = 0; i < requests.Count; i++)
				{
					if (DispatchThumbnail(requests[i]))
					{
						// Stepping i back after a removal keeps the next request from being
						// skipped.
						requests.RemoveAt(i--);
					}
				}
			}
		}

		public IPromise<Texture2D> RequestPreview(object requestId, CardInfo card, CardSide side, float maxPreviewSize, bool showBleeding = false, bool rebuildCache = true)
		{
			Promise<Texture2D> promise = new Promise<Texture2D>();

			// Requests match on card (compared with ==), side, size and bleeding. A match gains
			// the new requester and hands back its existing promise. rebuildCache can only turn on
			// here: once any caller asks for a rebuild, the shared request rebuilds.
			PreviewRequest searchRequest = requests.Find(x =>
				x.card == card &&
				x.side == side &&
				x.maxCardSize == maxPreviewSize &&
				x.showBleeding == showBleeding);
			
			if (searchRequest != null)
			{
				searchRequest.requesterSet.Add(requestId);
				if (rebuildCache)
					searchRequest.rebuildCache = true;
				promise = searchRequest.promise as Promise<Texture2D>;
			}
			else
			{
				requests.Add(
					new PreviewRequest(requestId, card, side, maxPreviewSize, showBleeding, rebuildCache, promise));
			}

			return promise;
		}
		public void CancelRequest(object requestId)
		{
			// Removes the requester from every request it joined, and drops any request left with
			// no requesters from the queue.
			List<PreviewRequest> searchRequest = requests.FindAll(x => x.requesterSet.Contains(requestId));
			if (searchRequest.Count > 0)
			{
				foreach (var s in searchRequest)
				{
					s.requesterSet.Remove(requestId);
					if (s.requesterSet.Count <= 0)
						requests.Remove(s);
				}
			}
		}
		
		/// <summary>
		/// Returns true when the request is done with: served from cache, render started, or
		/// failed. Returns false only when a render is already running, which leaves the request
		/// for a later frame.
		/// </summary>
		private bool DispatchThumbnail(PreviewRequest request)
		{
			// A cached texture is used only when the request did not ask for a rebuild.
			if (!request.rebuildCache)
			{
				PreviewCache searchCache;
				for (int i = 0; i < caches.Count; i++)
				{
					searchCache = caches[i];
					if (searchCache.card == request.card &&
						searchCache.side == request.side &&
						searchCache.maxCardSize == request.maxCardSize &&
						searchCache.showBleeding == request.showBleeding)
					{
						(request.promise as Promise<Texture2D>).Resolve(searchCache.cachedTexture);
						return true;
					}
				}
			}
			//don't start a new render if one is still in progress
			if (waitingForPreview)
				return false;

			waitingForPreview = true;

			try
			{
				// Layout happens at referenceMaxCardSize, and the requested size only sets the
				// output resolution. Example: a 200x100 format gives a 460x230 card, and a
				// maxCardSize of 230 gives scale 230/200 = 1.15 and previewSize 230x115.
				Vector2 cardSize = GetCardDimensions(request.card, referenceMaxCardSize, request.showBleeding);
				Vector2 canvasSize = GetCanvasDimensions(request.card, cardSize, request.showBleeding);

				CardFormat cardFormat = projectManager.Formats.Find(x => x.Id == request.card.FormatId);
				Vector2 realCardSize = new Vector2(cardFormat.LayoutSettings.Width, cardFormat.LayoutSettings.Height);
				float scale;
				if (realCardSize.x > realCardSize.y)
					scale = request.maxCardSize / realCardSize.x;
				else
					scale = request.maxCardSize / realCardSize.y;

				Vector2 previewSize = realCardSize * scale;

				//canvas dimensions
				bool forceCanvasUpdate = canvasTransform.sizeDelta != canvasSize;
				canvasTransform.sizeDelta = canvasSize;
				// Pixel density grows with the requested size relative to the reference and stays
				// within 1 to 2.2: 920 gives 2, 1380 gives 2.2, and anything at or below 460 gives
				// 1.
				canvasScaler.dynamicPixelsPerUnit = Mathf.Clamp(Mathf.Max(1f, request.maxCardSize / referenceMaxCardSize), 1f, 2.2f);
				if (forceCanvasUpdate) 
					Canvas.ForceUpdateCanvases();

				// Rendering starts only after every panel's content has loaded and one more frame
				// has passed.
				thumbnailCard.Initialize(request.card, request.side, cardSize)
					.Then(() => SkipFrames(1))
					.Then(() =>
					{
						// The texture covers the whole canvas, bleed included, scaled so the
						// canvas's longer side matches the same side of previewSize. Example with
						// bleeding: canvas 480.9x250.9 and previewSize 230x115 give a ratio of
						// 230/480.9 ≈ 0.478 and about 230x120 pixels. Without bleeding, the canvas
						// equals the card and the texture equals previewSize rounded up.
						float weirdRatioThing = canvasSize.x / canvasSize.y;
						int previewWidth = Mathf.CeilToInt(previewSize.x);
						int previewHeight = Mathf.CeilToInt(previewSize.y);
						if (canvasSize.x > canvasSize.y)
						{
							weirdRatioThing = previewSize.x / canvasSize.x;
						}
						else
						{
							weirdRatioThing = previewSize.y / canvasSize.y;
						}
						Vector2 finalTextureSize = canvasSize * weirdRatioThing;
						previewWidth = Mathf.CeilToInt(finalTextureSize.x);
						previewHeight = Mathf.CeilToInt(finalTextureSize.y);

						//magic
						var rTexture = RenderTexture.GetTemporary(previewWidth, previewHeight, 24);

						// An orthographic size of half the canvas height makes the camera's view
						// exactly as tall as the canvas.
						previewCamera.orthographicSize = canvasSize.y / 2f;
						previewCamera.targetTexture = rTexture;
						previewCamera.Render();

						// ReadPixels copies from the active render texture, so it is set before
						// reading and cleared afterwards.
						RenderTexture.active = rTexture;
						var texture = new Texture2D(rTexture.width, rTexture.height, TextureFormat.ARGB32, false)
						{
							filterMode = FilterMode.Trilinear
						};
						Rect sourceRect = new Rect(0, 0, rTexture.width, rTexture.height);
						texture.ReadPixels(sourceRect, 0, 0, false);
						// Apply uploads the pixels and marks the texture no longer readable, which
						// drops its CPU-side copy.
						texture.Apply(false, true);
						RenderTexture.active = null;

						previewCamera.targetTexture = null;
						RenderTexture.ReleaseTemporary(rTexture);

						AddRequestToCache(request, texture);

						// The flag is cleared before resolving, so the next queued request can
						// start on the next Update.
						waitingForPreview = false;

						(request.promise as Promise<Texture2D>).Resolve(texture);
					})
					.Catch((e) =>
					{
						// A failure while loading or rendering clears the flag and rejects the
						// promise, so the queue keeps moving.
						waitingForPreview = false;
						(request.promise as Promise<Texture2D>).Reject(e);
					});
			}
			catch (Exception e)
			{
				waitingForPreview = false;
				(request.promise as Promise<Texture2D>).Reject(e);
			}

			// Returned even after a failure, so a rejected request also leaves the queue.
			return true;
		}
		/// <summary>
		/// Replaces the texture of a matching cache entry or appends a new entry, so each key has
		/// at most one entry.
		/// </summary>
		private void AddRequestToCache(PreviewRequest request, Texture2D newTexture)
		{
			bool alreadyCached = false;

			PreviewCache searchCache;
			for (int i = 0; i < caches.Count; i++)
			{
				searchCache = caches[i];
				if (searchCache.card == request.card &&
					searchCache.side == request.side &&
					searchCache.maxCardSize == request.maxCardSize &&
					searchCache.showBleeding == request.showBleeding)
				{
					searchCache.cachedTexture = newTexture;
					alreadyCached = true;
					break;
				}
			}
			if (!alreadyCached)
			{
				caches.Add(new PreviewCache(request.card, request.side, request.maxCardSize, request.showBleeding, newTexture));
			}
		}
		private Vector2 GetCardDimensions(CardInfo card, float maxPreviewSize, bool showBleeding)
		{
			LayoutSettings cardSettings = projectManager.Formats.Find(x => x.Id == card.FormatId).LayoutSettings;
			// The longer side becomes maxPreviewSize and the other side follows the format's
			// aspect ratio; a square format takes the else branch and gets maxPreviewSize on both
			// sides.
			var aspectRatio = cardSettings.Width / cardSettings.Height;
			float height, width;
			if (cardSettings.Width > cardSettings.Height)
			{
				width = maxPreviewSize;
				height = width / aspectRatio;
			}
			else
			{
				height = maxPreviewSize;
				width = height * aspectRatio;
			}
			return new Vector2(width, height);
		}
		private Vector2 GetCanvasDimensions(CardInfo card, Vector2 cardSize, bool showBleeding)
		{
			Vector2 canvasSize = cardSize;
			if (showBleeding)
			{
				CardFormat cardSettings = projectManager.Formats.Find(x => x.Id == card.FormatId);
				var bleeding = cardSettings.GetMaxBleeding();
				// Bleed is added equally to both axes as a share of the shorter side. With
				// bleeding 0.1 and a 460x230 card, 230/1.1*0.1 ≈ 20.9, giving a canvas of about
				// 480.9x250.9.
				float expectedSideSquare = Mathf.Min(canvasSize.x, canvasSize.y) / (1f + bleeding) * bleeding;
				Vector2 expectedCanvasSizeChange = Vector2.one * expectedSideSquare;
				canvasSize += expectedCanvasSizeChange;
			}
			return canvasSize;
		}
		/// <summary>
		/// Wraps a coroutine that yields the given number of frames and then resolves, so a frame
		/// wait can sit in a promise chain.
		/// </summary>
		private IPromise SkipFrames(int value = 1)
		{
			Promise result = new Promise();
			StartCoroutine(SkipFramesRoutine(value, () => { result.Resolve(); }));
			return result;
		}
		private IEnumerator SkipFramesRoutine(int value, System.Action onResolve)
		{
			for (int i = 0; i < value; i++)
				yield return null;
			onResolve();
		}
	}
}
