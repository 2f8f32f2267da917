/*
 * Writes PrintSettings to a JSON string and reads it back, with one key per setting. Serialization
 * writes every key on each call, lowercasing enum names and splitting the ExportOptions flags into
 * three booleans. Deserialization starts from a new PrintSettings and overwrites a field only
 * where its key is present, so absent keys keep the constructor's values. The export flags are the
 * exception, since they are rebuilt from the booleans alone.
 */
using UnityEngine;
using CardCreator;
using CardCreator.Models;
using Atto;
using Newtonsoft.Json.Linq;
using System;
using CardCreator.PDF;

public class ExportSettingsSerializerJSON : MonoBehaviour
{
	/////////////////////////////////////////////////////////////
	/// TAGS

	private static readonly string versionTag = "version";

	private static readonly string imageFormatTag = "image_format";
	private static readonly string imageHeightTag = "image_height";
	private static readonly string imageDpiTag = "image_dpi";

	private static readonly string paperSizeTag = "paper_size";
	private static readonly string paperLandscapeTag = "paper_landscape";
	private static readonly string scaleOverrideTag = "scale_override";
	private static readonly string cardSpacingTag = "card_spacing";

	private static readonly string faceTypeTag = "face_type";
	private static readonly string imageFileNameFormatTag = "image_filename_format";
	private static readonly string pdfIntercalatePagesTag = "pdf_intercalate_pages";
	private static readonly string ttsGridTag = "tts_grid";

	private static readonly string exportImagesTag = "export_images";
	private static readonly string exportPdfTag = "export_pdf";
	private static readonly string exportTtsTag = "export_tts";

	/////////////////////////////////////////////////////////////
	/// SERIALIZATION

	public static string Serialize(float jsonVersion, PrintSettings settings)
	{
		// The version key is written but Deserialize does not read it. Each export flag becomes
		// its own boolean, e.g. Images|PDF is written as true, true, false.
		JObject cardSetObject = new JObject
		{
			[versionTag] = jsonVersion,

			[imageFormatTag] = settings.OutputFormatType.ToString().ToLower(),
			[imageHeightTag] = settings.OutputImageHeight,
			[imageDpiTag] = settings.ImageQuality,

			[paperSizeTag] = settings.PaperFormat.ToString().ToLower(),
			[paperLandscapeTag] = settings.RotatedPaper,
			[scaleOverrideTag] = settings.ScaleOverride,
			[cardSpacingTag] = settings.CardSpacing,

			[faceTypeTag] = settings.PrintFaceType.ToString().ToLower(),
			[imageFileNameFormatTag] = settings.ImageFileNameFormat,
			[pdfIntercalatePagesTag] = settings.IntercalatePages,
			[ttsGridTag] = settings.TabletopSimulatorSize.Serialize(),

			[exportImagesTag] = (settings.ExportOptions & ExportOptions.Images) != ExportOptions.None,
			[exportPdfTag] = (settings.ExportOptions & ExportOptions.PDF) != ExportOptions.None,
			[exportTtsTag] = (settings.ExportOptions & ExportOptions.Tabletop) != ExportOptions.None,
		};

		return cardSetObject.ToString();
	}

	/////////////////////////////////////////////////////////////
	/// DESERIALIZATION

	public static PrintSettings Deserialize(string json)
	{		
		// Starting from a fresh PrintSettings means invalid JSON returns the constructor's
		// defaults instead of null.
		PrintSettings settings = new PrintSettings();

		if(json.IsValidJson())
		{
			JToken jsonToken = JToken.Parse(json);

			// Each read passes the current field as its fallback, so a missing key keeps the
			// constructor default.
			settings.OutputFormatType = jsonToken.GetEnum(imageFormatTag, settings.OutputFormatType);
			settings.OutputImageHeight = jsonToken.GetValue(imageHeightTag, settings.OutputImageHeight);
			settings.ImageQuality = jsonToken.GetValue(imageDpiTag, settings.ImageQuality);

			settings.PaperFormat = jsonToken.GetEnum(paperSizeTag, settings.PaperFormat);
			settings.RotatedPaper = jsonToken.GetValue(paperLandscapeTag, settings.RotatedPaper);
			settings.ScaleOverride = jsonToken.GetValue(scaleOverrideTag, settings.ScaleOverride);
			settings.CardSpacing = jsonToken.GetValue(cardSpacingTag, settings.CardSpacing);

			settings.PrintFaceType = jsonToken.GetEnum(faceTypeTag, settings.PrintFaceType);
			settings.ImageFileNameFormat = jsonToken.GetValue(imageFileNameFormatTag, settings.ImageFileNameFormat);
			settings.IntercalatePages = jsonToken.GetValue(pdfIntercalatePagesTag, settings.IntercalatePages);
			// The grid is read back as a Vector2Int from the value written by
			// TabletopSimulatorSize.Serialize.
			settings.TabletopSimulatorSize = jsonToken.GetVector2Int(ttsGridTag, settings.TabletopSimulatorSize);

			// Export options are rebuilt from scratch and a missing key counts as false, so a file
			// without the three flags yields ExportOptions.None whatever the default was.
			settings.ExportOptions = ExportOptions.None
				| (jsonToken.GetValue(exportImagesTag, false) ? ExportOptions.Images : ExportOptions.None)
				| (jsonToken.GetValue(exportPdfTag, false) ? ExportOptions.PDF : ExportOptions.None)
				| (jsonToken.GetValue(exportTtsTag, false) ? ExportOptions.Tabletop : ExportOptions.None);
		}
		
		return settings;
	}
}
