/*
 * Converts one card set to and from JSON using Newtonsoft JObject and JArray trees. Serialize
 * walks set, cards, layers, panels and panel content, writing only values that are set or differ
 * from their defaults, and drops layers and panels that carry nothing. Deserialize needs the list
 * of loaded blueprints. It rebuilds layers and panels by walking the blueprint's own layers and
 * panels and matching JSON entries to them by blueprint id, so the result follows blueprint order.
 * Blueprint items with no JSON entry get default content, and JSON entries whose id matches
 * nothing are ignored. Each nested level is handed down as a re-stringified JSON fragment that the
 * callee parses again.
 */
using System.Collections.Generic;
using UnityEngine;
using CardCreator;
using CardCreator.Models;
using Atto;
using Newtonsoft.Json.Linq;
using System;
using CardCreator.PDF;
using CardCreator.Logic;
using CardCreator.Utils;

/// <summary>
/// Every member is static. The tag strings are the JSON keys, and the writer and reader must use
/// the same ones for a saved set to load back.
/// </summary>
public class CardSetSerializerJSON : MonoBehaviour
{
	/////////////////////////////////////////////////////////////
	/// TAGS

	private static readonly string cardSetVersionTag = "version";
	/// <summary>
	/// A missing id is replaced by a fresh Guid on read, so the set's identity only survives if
	/// this key is written.
	/// </summary>
	private static readonly string cardSetIdTag = "cardset_id";
	private static readonly string cardSetNameTag = "name";
    private static readonly string cardSetBlueprintIdTag = "blueprint_id";
    /// <summary>
    /// Written from the cardSetIndex argument and read back into CardSet.HintOrderIndex, with 0
    /// when absent.
    /// </summary>
    private static readonly string cardSetHintOrderIndexTag = "hint_order_index";
	private static readonly string cardSetCardsTag = "cards";

	private static readonly string cardIdTag = "card_id";
	private static readonly string cardAmountTag = "amount";
	private static readonly string cardFrontLayersTag = "front_layers";
	private static readonly string cardBackLayersTag = "back_layers";

	/// <summary>
	/// Matched against FormatLayer.Id on read; this is the only link between a saved layer and its
	/// blueprint layer.
	/// </summary>
	private static readonly string layerBlueprintIdTag = "blueprint_layer_id";
	private static readonly string layerPanelsTag = "panels";

	/// <summary>
	/// Every written panel carries this key, which is why SerializePanels drops objects whose key
	/// count is only 1.
	/// </summary>
	private static readonly string panelBlueprintIdTag = "blueprint_panel_id";
	private static readonly string panelEnabledTag = "enabled";
	private static readonly string panelRotationTag = "rotation";
	private static readonly string panelPaddingTag = "padding";
	private static readonly string panelDataTypeTag = "type";
	/// <summary>
	/// Holds a nested object. The key of the same name for scan codes lives inside that object, so
	/// the two never clash.
	/// </summary>
	private static readonly string panelDataTag = "data";

	private static readonly string textPanelContentTag = "text";
	private static readonly string textPanelColorTag = "color";
	private static readonly string textPanelOutlineLengthTag = "outline_length";
	private static readonly string textPanelOutlineColorTag = "outline_color";
	private static readonly string textPanelImageScalingTag = "image_scaling";
	private static readonly string textPanelImageOffsetTag = "image_offset";

	private static readonly string imagePanelUriTag = "uri";
	private static readonly string imagePanelMaskUriTag = "mask_uri";
	private static readonly string imagePanelFitModeTag = "fit_mode";
	private static readonly string imagePanelZoomTag = "zoom";
	private static readonly string imagePanelOffsetTag = "offset";
	private static readonly string imagePanelTintTag = "tint";

	/// <summary>
	/// Shares "uri" with the image tag; the two never meet because the panel "type" decides which
	/// content reader parses the data object.
	/// </summary>
	private static readonly string iconPanelUriTag = "uri";
	private static readonly string iconPanelTintTag = "color_tint";
	private static readonly string iconPanelBackgroundColorTag = "color_background";

	private static readonly string scanCodePanelDataTag = "data";
	private static readonly string scanCodePanelColorTag = "color";

	/////////////////////////////////////////////////////////////
	/// SERIALIZATION

	public static string Serialize(float jsonVersion, CardSet cardSet, int cardSetIndex)
	{
		// The version is written but never read by Deserialize.
		JObject cardSetObject = new JObject
		{
			[cardSetVersionTag] = jsonVersion,
			[cardSetIdTag] = cardSet.Id,
			[cardSetNameTag] = cardSet.Name,
			[cardSetBlueprintIdTag] = cardSet.BlueprintId,
			[cardSetHintOrderIndexTag] = cardSetIndex,
			[cardSetCardsTag] = SerializeCards(cardSet.CardList),
		};

		// JToken.ToString() produces indented JSON.
		return cardSetObject.ToString();
	}

	private static JArray SerializeCards(List<CardInfo> cards)
	{
		JArray cardsList = new JArray();

		foreach(CardInfo card in cards)
		{
			JObject cardObject = new JObject();
			// Both sides are built first so that empty arrays can be left out; on read a missing
			// side is still filled with default layers from the blueprint.
			JArray frontLayers = SerializeLayers(card.FrontLayers);
			JArray backLayers = SerializeLayers(card.BackLayers);

			cardObject[cardIdTag] = card.Id;
			cardObject[cardAmountTag] = card.Amount;

			if(frontLayers.Count > 0) cardObject[cardFrontLayersTag] = frontLayers;
			if(backLayers.Count > 0) cardObject[cardBackLayersTag] = backLayers;

			cardsList.Add(cardObject);
		}

		return cardsList;
	}

	/// <summary>
	/// A layer whose panels were all dropped is itself dropped. Reading rebuilds it from the
	/// blueprint with default panels, so nothing is lost.
	/// </summary>
	private static JArray SerializeLayers(List<CardLayer> layers)
	{
		JArray layersList = new JArray();

		foreach(CardLayer layer in layers)
		{
			JObject layerObject = new JObject();
			JArray panelList = SerializePanels(layer.Panels);

			layerObject[layerBlueprintIdTag] = layer.FormatLayerId;
			layerObject[layerPanelsTag] = panelList;

			if(panelList.Count > 0) layersList.Add(layerObject);
		}

		return layersList;
	}

	private static JArray SerializePanels(List<CardPanel> panels)
	{
		JArray panelsList = new JArray();

		foreach(CardPanel panel in panels)
		{
			JObject panelObject = new JObject();
			JObject panelData = SerializePanelData(panel.PanelContent);

			panelObject[panelBlueprintIdTag] = panel.FormatPanelId;

			// Enabled is written only when false, so a missing key is read back as true.
			if(!panel.IsEnabled)
				panelObject[panelEnabledTag] = panel.IsEnabled;

			// Stored as the enum's integer value. Omitting None matches the None fallback used on
			// read.
			if(panel.Rotation != PanelRotationType.None)
				panelObject[panelRotationTag] = (int)panel.Rotation;

			// Written as Padding's string form; Padding.Parse turns it back on read.
			if(panel.Padding.IsSet)
				panelObject[panelPaddingTag] = panel.Padding.Value.ToString();

			// The type is written only together with non-empty data. When it is absent, the reader
			// falls back to the blueprint panel's content type.
			if(panelData.HasValues)
			{
				// The enum name in lower case, for example Text becomes "text"; the image fit mode
				// uses the same form.
				panelObject[panelDataTypeTag] = panel.PanelContent.PanelType.ToString().ToLower();
				panelObject[panelDataTag] = panelData;
			}

			if(panelObject.Count > 1)
				panelsList.Add(panelObject);
		}

		return panelsList;
	}

	/// <summary>
	/// None yields an empty object, so no data or type is written. A PanelType value outside the
	/// five cases throws.
	/// </summary>
	private static JObject SerializePanelData(IPanelContent data)
	{
		JObject contentObject = null;

		switch(data.PanelType)
		{
			case PanelType.None: contentObject = new JObject(); break;
			case PanelType.Text: contentObject = SerializeTextPanelData(data as TextPanelContent); break;
			case PanelType.Image: contentObject = SerializeImagePanelData(data as ImagePanelContent); break;
			case PanelType.Icon: contentObject = SerializeIconPanelData(data as IconPanelContent); break;
			case PanelType.ScanCode: contentObject = SerializeScanCodePanelData(data as ScanCodePanelContent); break;
			default: throw new Exception("Unsupported panel type");
		}

		return contentObject;
	}

	private static JObject SerializeTextPanelData(TextPanelContent data)
	{
		JObject contentObject = new JObject();

		// Stripping carriage returns turns CRLF line breaks into LF, so the same text saves
		// identically on every platform.
		if(!String.IsNullOrEmpty(data.Text.Value))
			contentObject[textPanelContentTag] = data.Text.Value.Replace("\r", "");

		if(data.Color.IsSet)
			contentObject[textPanelColorTag] = data.Color.Value.ToHexadecimal();

		if(data.OutlineDistance.IsSet)
			contentObject[textPanelOutlineLengthTag] = data.OutlineDistance.Value;

		if(data.OutlineColor.IsSet)
			contentObject[textPanelOutlineColorTag] = data.OutlineColor.Value.ToHexadecimal();

		if(data.ImageScaling.IsSet)
			contentObject[textPanelImageScalingTag] = data.ImageScaling.Value;

		if(data.ImageOffset.IsSet)
			contentObject[textPanelImageOffsetTag] = data.ImageOffset.Value.Serialize();

		return contentObject;
	}

	private static JObject SerializeImagePanelData(ImagePanelContent data)
	{
		JObject contentObject = new JObject();

		if(!String.IsNullOrEmpty(data.Uri))
			contentObject[imagePanelUriTag] = data.Uri;

		if(!String.IsNullOrEmpty(data.MaskUri))
			contentObject[imagePanelMaskUriTag] = data.MaskUri;

		if(data.FitMode.IsSet)
			contentObject[imagePanelFitModeTag] = data.FitMode.Value.ToString().ToLower();

		if(data.Zoom.IsSet)
			contentObject[imagePanelZoomTag] = data.Zoom.Value;

		if(data.Offset.IsSet)
			contentObject[imagePanelOffsetTag] = data.Offset.Value.Serialize();

		if(data.Tint.IsSet)
			contentObject[imagePanelTintTag] = data.Tint.Value.ToHexadecimal();

		return contentObject;
	}

	private static JObject SerializeIconPanelData(IconPanelContent data)
	{
		JObject contentObject = new JObject();

		// The three icon keys are written together or not at all. An icon with no image data saves
		// as an empty object and so leaves no data key.
		if(data.Icon.IsSet && data.Icon.Image.ContainsData())
		{
			contentObject[iconPanelUriTag] = VectorImageDataUtils.Serialize(data.Icon.Image);
			contentObject[iconPanelTintTag] = data.Icon.PrimaryColor.ToHexadecimal();
			contentObject[iconPanelBackgroundColorTag] = data.Icon.SecondaryColor.ToHexadecimal();
		}

		return contentObject;
	}

	private static JObject SerializeScanCodePanelData(ScanCodePanelContent data)
	{
		JObject contentObject = new JObject();

		if(!String.IsNullOrEmpty(data.Data))
			contentObject[scanCodePanelDataTag] = data.Data;

		if(data.Color.IsSet)
			contentObject[scanCodePanelColorTag] = data.Color.Value.ToHexadecimal();

		return contentObject;
	}

	/////////////////////////////////////////////////////////////
	/// DESERIALIZATION


	public static void Deserialize(string json, List<CardSet> cardSets, List<CardFormat> blueprints)
	{
		// Invalid JSON returns quietly, and nothing is added to cardSets.
		if(!json.IsValidJson()) return;

		JToken jsonToken = JToken.Parse(json);
		
		Guid cardSetId = jsonToken.GetValue(cardSetIdTag, Guid.NewGuid());
		string name = jsonToken.GetValue(cardSetNameTag, "");
		// When the key is missing, the fallback is a fresh Guid that no blueprint carries, so the
		// lookup below fails and the set is skipped.
		Guid blueprintId = jsonToken.GetValue(cardSetBlueprintIdTag, Guid.NewGuid());
		// A set whose blueprint is not loaded can't be read, and nothing is added to cardSets.
		CardFormat blueprint = blueprints.Find(b => b.Id == blueprintId);
		if(blueprint == null) return;
		List<CardInfo> cards = new List<CardInfo>();
		// Without a cards key the set is created with an empty card list.
		if(jsonToken.HasValue(cardSetCardsTag)) DeserializeCards(jsonToken[cardSetCardsTag].ToString(), cards, blueprint, cardSetId);

		CardSet cardSet = new CardSet(name, cardSetId, blueprintId, cards);
		cardSet.HintOrderIndex = jsonToken.GetValue(cardSetHintOrderIndexTag, 0);
		cardSets.Add(cardSet);
	}

	/// <summary>
	/// Cards keep JSON order and are appended to the caller's list. Layers and panels are ordered
	/// by the blueprint instead.
	/// </summary>
	public static void DeserializeCards(string json, List<CardInfo> cards, CardFormat blueprint, Guid cardSetId)
	{
		if(!json.IsValidJson()) return;

		JArray cardsList = JArray.Parse(json);

		foreach(JToken cardToken in cardsList)
		{
			Guid inputId = cardToken.GetValue(cardIdTag, Guid.NewGuid());
			// A missing amount becomes 0.
			int amout = cardToken.GetValue(cardAmountTag, 0);
			List<CardLayer> frontLayers = new List<CardLayer>();
			List<CardLayer> backLayers = new List<CardLayer>();

			// Passing "[]" when a side is absent still produces one default layer per blueprint
			// layer.
			if(cardToken.HasValue(cardFrontLayersTag)) DeserializeLayers(cardToken[cardFrontLayersTag].ToString(), frontLayers, blueprint.FrontLayers);
			else DeserializeLayers("[]", frontLayers, blueprint.FrontLayers);

			if(cardToken.HasValue(cardBackLayersTag)) DeserializeLayers(cardToken[cardBackLayersTag].ToString(), backLayers, blueprint.BackLayers);
			else DeserializeLayers("[]", backLayers, blueprint.BackLayers);
			
			// The card takes its set and blueprint ids from the caller, not from the JSON.
			CardInfo card = new CardInfo(inputId, cardSetId, blueprint.Id, amout, frontLayers, backLayers);
			cards.Add(card);
		}
	}

	/// <summary>
	/// Builds exactly one layer per blueprint layer, in blueprint order. When two JSON entries
	/// share an id, the first wins because of the break. Entries matching no blueprint layer are
	/// ignored.
	/// </summary>
	public static void DeserializeLayers(string json, List<CardLayer> layers, List<FormatLayer> blueprintLayers)
	{
		if(!json.IsValidJson()) return;

		JArray layersList = JArray.Parse(json);

		foreach(FormatLayer formatLayer in blueprintLayers)
		{
			bool found = false;

			foreach(JToken layerToken in layersList)
			{
				// An entry without an id gets a fresh Guid, so it matches no blueprint layer and
				// is skipped.
				Guid layerId = layerToken.GetValue(layerBlueprintIdTag, Guid.NewGuid());

				if(layerId != formatLayer.Id) continue;

				List<CardPanel> panels = new List<CardPanel>();
				// With no panels key the layer keeps an empty panel list. A layer missing
				// entirely, by contrast, gets default panels below.
				if(layerToken.HasValue(layerPanelsTag)) DeserializePanels(layerToken[layerPanelsTag].ToString(), panels, formatLayer.RootPanels);
				
				// Card layers get a new Guid on every load; only the blueprint layer id persists.
				CardLayer layer = new CardLayer(Guid.NewGuid(), formatLayer.Id, panels);
				layers.Add(layer);

				found = true;
				break;
			}

			if(!found)
			{
				List<CardPanel> panels = new List<CardPanel>();
				DeserializePanels("[]", panels, formatLayer.RootPanels);
				layers.Add(new CardLayer(Guid.NewGuid(), formatLayer.Id, panels));
			}
		}
	}

	public static void DeserializePanels(string json, List<CardPanel> panels, List<FormatPanel> blueprintPanels)
	{
		if(!json.IsValidJson()) return;

		JArray panelsList = JArray.Parse(json);

		// One card panel is produced for each panel GetAllChildren returns for the layer's root
		// panels, in that order, with the same first-match rule as layers.
		foreach(FormatPanel formatPanel in FormatPanel.GetAllChildren(blueprintPanels))
		{
			bool found = false;

			foreach(JToken panelToken in panelsList)
			{
				Guid panelId = panelToken.GetValue(panelBlueprintIdTag, Guid.NewGuid());

				if(panelId != formatPanel.Id) continue;

				// The default of true pairs with the writer omitting the key for enabled panels.
				bool isEnabled = panelToken.GetValue(panelEnabledTag, true);
				Padding padding = Padding.Parse(panelToken.GetValue(panelPaddingTag, formatPanel.Padding.ToString()));
				PanelRotationType rotation = panelToken.GetEnum(panelRotationTag, PanelRotationType.None);

				PanelType panelContentType = panelToken.GetEnum(panelDataTypeTag, formatPanel.PanelContentFormat.PanelType);
				// Missing data becomes "{}", so the content object is built with every settable
				// unset.
				string panelContentJson = panelToken.HasValue(panelDataTag) ? panelToken[panelDataTag].ToString() : "{}";
				IPanelContent panelContent = DeserializePanelData(panelContentJson, panelContentType);

				CardPanel panel = new CardPanel(
					Guid.NewGuid(), 
					formatPanel.Id, 
					isEnabled, 
					GetSettable(padding, panelToken.HasValue(panelPaddingTag)),
					rotation, 
					panelContent
				);
				
				panels.Add(panel);

				found = true;
				break;
			}

			// Blueprint panels with no JSON entry were saved enabled, with empty content of the
			// blueprint type and no rotation. Any other type leaves the content null.
			if(!found)
			{
				IPanelContent panelContent = null;

				switch(formatPanel.PanelContentFormat.PanelType)
				{
					case PanelType.None: panelContent = new NonePanelContent(); break;
					case PanelType.Text: panelContent = new TextPanelContent(); break;
					case PanelType.Image: panelContent = new ImagePanelContent(); break;
					case PanelType.Icon: panelContent = new IconPanelContent(); break;
					case PanelType.ScanCode: panelContent = new ScanCodePanelContent(); break;
				}
				
				CardPanel panel = new CardPanel(
					Guid.NewGuid(), 
					formatPanel.Id, 
					true, 
					GetSettable(formatPanel.Padding, false),
					PanelRotationType.None, 
					panelContent
				);
				
				panels.Add(panel);
			}
		}
	}

	/// <summary>
	/// None ignores the JSON. Any other unlisted type, and any invalid JSON passed to the readers,
	/// produces null.
	/// </summary>
	public static IPanelContent DeserializePanelData(string json, PanelType type)
	{
		IPanelContent content = null;

		switch(type)
		{
			case PanelType.None: content = new NonePanelContent(); break;
			case PanelType.Text: content = DeserializeTextPanelData(json); break;
			case PanelType.Image: content = DeserializeImagePanelData(json); break;
			case PanelType.Icon: content = DeserializeIconPanelData(json); break;
			case PanelType.ScanCode: content = DeserializeScanCodePanelData(json); break;
		}

		return content;
	}

	/// <summary>
	/// Each property counts as set only when its key exists. Values such as white, 0 and 1 are
	/// fallbacks that stay unset. For example, {"color": ...} yields a set Color while the other
	/// five properties stay unset.
	/// </summary>
	public static TextPanelContent DeserializeTextPanelData(string json)
	{
		if(!json.IsValidJson()) return null;
		JToken jsonToken = JToken.Parse(json);

		return new TextPanelContent() {
			Text = GetSettable(jsonToken.GetValue(textPanelContentTag, ""), jsonToken.HasValue(textPanelContentTag)),
			Color = GetSettable(jsonToken.GetColor(textPanelColorTag, Color.white), jsonToken.HasValue(textPanelColorTag)),
			OutlineDistance = GetSettable(jsonToken.GetValue(textPanelOutlineLengthTag, 0f), jsonToken.HasValue(textPanelOutlineLengthTag)),
			OutlineColor = GetSettable(jsonToken.GetColor(textPanelOutlineColorTag, Color.white), jsonToken.HasValue(textPanelOutlineColorTag)),
			ImageScaling = GetSettable(jsonToken.GetValue(textPanelImageScalingTag, 1f), jsonToken.HasValue(textPanelImageScalingTag)),
			ImageOffset = GetSettable(jsonToken.GetVector2(textPanelImageOffsetTag, Vector2.zero), jsonToken.HasValue(textPanelImageOffsetTag)),
		};
	}

	public static ImagePanelContent DeserializeImagePanelData(string json)
	{
		if(!json.IsValidJson()) return null;
		JToken jsonToken = JToken.Parse(json);

		return new ImagePanelContent() {
			Uri = jsonToken.GetValue(imagePanelUriTag, ""),
			MaskUri = jsonToken.GetValue(imagePanelMaskUriTag, ""),
			FitMode = GetSettable(jsonToken.GetEnum(imagePanelFitModeTag, ImageFitMode.Fit), jsonToken.HasValue(imagePanelFitModeTag)),
			Zoom = GetSettable(jsonToken.GetValue(imagePanelZoomTag, 1f), jsonToken.HasValue(imagePanelZoomTag)),
			Offset = GetSettable(jsonToken.GetVector2(imagePanelOffsetTag, Vector2.zero), jsonToken.HasValue(imagePanelOffsetTag)),
			Tint = GetSettable(jsonToken.GetColor(imagePanelTintTag, Color.white), jsonToken.HasValue(imagePanelTintTag)),
		};
	}

	/// <summary>
	/// The three keys are joined into a comma-separated string of uri, tint hex and background hex,
	/// and Icon.Parse builds the icon from it. Missing colors become white, and a missing uri
	/// leaves the first part empty.
	/// </summary>
	public static IconPanelContent DeserializeIconPanelData(string json)
	{
		if(!json.IsValidJson()) return null;

		JToken jsonToken = JToken.Parse(json);
		
		string uri = jsonToken.GetValue(iconPanelUriTag, "");
		Color tint = jsonToken.GetColor(iconPanelTintTag, Color.white);
		Color backgroundColor = jsonToken.GetColor(iconPanelBackgroundColorTag, Color.white);
		string laegacySerialized = uri + "," + tint.ToHexadecimal() + "," + backgroundColor.ToHexadecimal();

		Icon icon = Icon.Parse(laegacySerialized);
		
		return new IconPanelContent(icon);
	}

	public static ScanCodePanelContent DeserializeScanCodePanelData(string json)
	{
		if(!json.IsValidJson()) return null;
		JToken jsonToken = JToken.Parse(json);

		return new ScanCodePanelContent() {
			Data = jsonToken.GetValue(scanCodePanelDataTag, ""),
			Color = GetSettable(jsonToken.GetColor(scanCodePanelColorTag, Color.white), jsonToken.HasValue(scanCodePanelColorTag)),
		};
	}

	/// <summary>
	/// The value is always evaluated by the caller but is discarded when isSet is false, leaving a
	/// freshly constructed Settable.
	/// </summary>
	private static Settable<T> GetSettable<T>(T value, bool isSet)
	{
		Settable<T> result = new Settable<T>();
		if(isSet) result.Value = value;
		return result;
	}
}
