/*
 * Loads card images by URI into Texture2D objects and keeps them in a size-limited memory cache.
 * GetTexture answers from entries when a texture is held, joins a download already running for
 * that URI, or starts a new one. DownloadTexture expands placeholder prefixes, turns paths into
 * file URLs, fetches through the browser, shrinks oversized images and registers the result.
 * entries keeps one TextureEntry per URI even after its texture is dropped, while cachedEntries
 * and currentMemSizeKB track load order and total size for first-in, first-out eviction.
 */
using I2.Loc;
using RSG;
using System;
using System.Collections.Generic;
using System.IO;
using Atto;
using CardCreator.Models;
using CardCreator.Utils;
using UnityEngine;
using UnityEngine.Networking;

namespace CardCreator.Logic {
	public class TextureManager {

		private Dictionary<string, TextureEntry> entries;
		private Dictionary<string, Promise<TextureEntry>> texturesDownloading;
		private Queue<string> cachedEntries;
		private int currentMemSizeKB;

		private static readonly string StreamingAssetsFilter = "%STREAMINGASSETS%";
		private static readonly string ProjectFilter = "%PROJECT%";

		private static readonly int MaxTextureSize = 2048;
		/// <summary>
		/// This limit is in kilobytes, the same unit as currentMemSizeKB.
		/// </summary>
		private static readonly int MaxCachedEntriesSize = 2 * 1024 * 1024;

		private TinyBrowser browser;
		private InterfaceManager interfaceManager;
		private ProjectManager projectManager;

		public TextureManager() {
			entries = new Dictionary<string, TextureEntry>();
			texturesDownloading = new Dictionary<string, Promise<TextureEntry>>();

			cachedEntries = new Queue<string>();

			browser = Core.Get<TinyBrowser>();

			interfaceManager = Core.Get<InterfaceManager>();
			projectManager = Core.Get<ProjectManager>();
		}

		/// <summary>
		/// Returns true once an entry exists, even if its texture was evicted. HasTexture also
		/// needs the texture itself to be loaded.
		/// </summary>
		public bool HasThumbnail(string url) {
			return !string.IsNullOrEmpty(url) && entries.ContainsKey(url) && entries[url] != null;
		}

		public bool HasTexture(string url) {
			return !string.IsNullOrEmpty(url) && entries.ContainsKey(url) && entries[url] != null && entries[url].Texture != null;
		}

		public IPromise<TextureEntry> GetTexture(string uri) {
			Promise<TextureEntry> promise;

			if (string.IsNullOrEmpty(uri)) {
				promise = new Promise<TextureEntry>();
				promise.Reject(new ArgumentException("url cannot be null nor empty"));
			} else {
				TextureEntry entry;
				// An entry whose texture was evicted falls through to the download branches and is
				// fetched again.
				if (entries.TryGetValue(uri, out entry) && entry.Texture != null) {
					promise = new Promise<TextureEntry>();
					promise.Resolve(entry);
				} else if (!texturesDownloading.TryGetValue(uri, out promise)) {
					promise = DownloadTexture(uri) as Promise<TextureEntry>;
				}
			}

			return promise;
		}

		private IPromise<TextureEntry> DownloadTexture(string uri) {
			Promise<TextureEntry> result = new Promise<TextureEntry>();
			// The promise is registered before the request starts so concurrent GetTexture calls
			// can find it. Both the failure path and RegisterNewTexture remove it again.
			texturesDownloading.Add(uri, result);

			string filteredUri = FilterUrl(uri);
			string finalUri = FilePathToFileUrl(filteredUri);

			browser.GetTexture(finalUri, false).Then(texture => {
					return ProcessDownloadedTexture(texture); 
				}).Catch(e => {
					Debug.Log("Error: " + e.Message + " -> " + uri + " (" + filteredUri + ")");
					texturesDownloading.Remove(uri);
					interfaceManager.ShowToast(ScriptLocalization.Process(ScriptLocalization.Project.ImageNotFound, uri, e.Message));
					result.Reject(e);
				}).Done(texture => {
					texture.wrapMode = TextureWrapMode.Repeat;
					texture.Apply();

					var textureEntry = RegisterNewTexture(texture, uri, finalUri);
					result.Resolve(textureEntry);
				});

			return result;
		}

		private IPromise<Texture2D> ProcessDownloadedTexture(Texture2D texture) {
			Promise<Texture2D> promise;

			// Example: a 4096x1024 image exceeds the 2048 limit on width and is resized, while a
			// 2048x2048 image passes unchanged.
			if (texture.width > MaxTextureSize || texture.height > MaxTextureSize) {
				promise = TextureUtils.Resize(texture, MaxTextureSize, false) as Promise<Texture2D>;
			} else {
				promise = new Promise<Texture2D>();
				promise.Resolve(texture);
			}

			return promise;
		}

		/// <summary>
		/// The texture is named after the file part of the final URL's path. An existing entry, one
		/// whose texture was evicted, is refilled in place rather than replaced.
		/// </summary>
		private TextureEntry RegisterNewTexture(Texture2D texture, string url, string filteredUrl) {
			string fileName = Path.GetFileName(new Uri(filteredUrl).AbsolutePath);

			texture.name = fileName;

			TextureEntry entry;
			if (entries.TryGetValue(url, out entry)) {
				entry.RefreshTexture(texture);
			} else {
				entry = new TextureEntry(url, texture);
				entries.Add(url, entry);
			}
			texturesDownloading.Remove(url);

			UpdateTextureCache(entry);

			return entry;
		}

		private void UpdateTextureCache(TextureEntry entry) {
			bool freeUnityResources = false;

			// Liberamos texturas hasta que nos quepa la nueva textura
			while (currentMemSizeKB > MaxCachedEntriesSize) {
				// The oldest loaded textures go first: each drop subtracts that entry's size and
				// frees its texture, and unused assets are unloaded once after the loop. The new
				// entry's size is added only after this check.
				var oldestEntryKey = cachedEntries.Dequeue();
				currentMemSizeKB -= entries[oldestEntryKey].TextureDetails.MemSizeKB;
				entries[oldestEntryKey].DropTexture();
				freeUnityResources = true;
			}

			if (freeUnityResources) {
				Resources.UnloadUnusedAssets();
			}

			cachedEntries.Enqueue(entry.Url);
			currentMemSizeKB += entry.TextureDetails.MemSizeKB;
		}

		/// <summary>
		/// Example: with the save file in C:\Work, %PROJECT%/cards/a.png becomes
		/// C:/Work/assets/images/cards/a.png. Without a current save file, the %PROJECT% text
		/// stays, because no prefix length is cut.
		/// </summary>
		private string FilterUrl(string url) {
			var sb = new System.Text.StringBuilder();
			int extraCharsToSubstract = 0;

			if (url.StartsWith(StreamingAssetsFilter)) {
				sb.Append(Application.streamingAssetsPath);
				extraCharsToSubstract = StreamingAssetsFilter.Length;
			}

			if (url.StartsWith(ProjectFilter) && projectManager.CurrentSaveFile != null) {
				sb.Append(projectManager.CurrentSaveFile.DirectoryName.Replace('\\', '/') + "/assets/images");
				extraCharsToSubstract = ProjectFilter.Length;
			}

			sb.Append(url.Substring(extraCharsToSubstract));

			return sb.ToString();
		}

		private string FixLocalUri(string uri) {
			string finalUri = uri;

			try {
				Uri tempUri = new Uri(uri);
				if (tempUri.IsFile) {
					finalUri = tempUri.AbsoluteUri;
				}
			} catch (Exception) { }

			return finalUri;
		}

		public static string FilePathToFileUrl(string filePath) {
			Uri uri;
			if (Uri.TryCreate(filePath, UriKind.Absolute, out uri)) {
				// Es una URI válida
				if (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps) {
					return filePath;
				}
			}

			// Si llegamos aquí, es un archivo local, así que lo convertimos en una URL de archivo
			var stringBuilder = new System.Text.StringBuilder();
			foreach (byte b in System.Text.Encoding.UTF8.GetBytes(filePath)) {
				if (b >= 'a' && b <= 'z' || b >= 'A' && b <= 'Z' || b >= '0' && b <= '9' ||
					b == '/' || b == ':' || b == '.' || b == '-' || b == '_' || b == '~' || b > 255) {
					stringBuilder.Append((char)b);
				} else if (b == Path.DirectorySeparatorChar || b == Path.AltDirectorySeparatorChar) {
					stringBuilder.Append('/');
				} else {
					stringBuilder.Append(String.Format("%{0:X2}", b));
				}
			}

			if (stringBuilder.Length >= 2 && stringBuilder[0] == '/' && stringBuilder[1] == '/') {
				stringBuilder.Insert(0, "file:");
			} else {
				stringBuilder.Insert(0, "file:///");
			}

			return stringBuilder.ToString();
		}
	}
}
