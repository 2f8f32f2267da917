/*
 * Holds a text panel's content as Settable values: the text, which also names the card, image
 * scaling and offset, color, outline color and outline distance.
 */
using System;
using Atto;
using CardCreator.Logic;
using UnityEngine;

namespace CardCreator.Models
{
	public class TextPanelContent : IPanelContent, ICloneable
	{
		public PanelType PanelType => PanelType.Text;
		public string CardName => Text.Value;
		
		
		#region Content Fields
		public Settable<string>  Text { get; set; }
		public Settable<float>  ImageScaling { get; set; }
		public Settable<Vector2>  ImageOffset { get; set; }
		public Settable<UnityEngine.Color>  Color { get; set; }
		public Settable<UnityEngine.Color>  OutlineColor { get; set; }
		public Settable<float>  OutlineDistance { get; set; }
		#endregion /Content Fields


		public TextPanelContent ( Settable<string> text, Settable<float> imageScaling, Settable<Vector2> imageOffset, Settable<UnityEngine.Color> color, Settable<UnityEngine.Color> outlineColor, Settable<float> outlineDistance )
		{
			Text = text;
			ImageScaling = imageScaling;
			ImageOffset = imageOffset;
			Color = color;
			OutlineColor = outlineColor;
			OutlineDistance = outlineDistance;
		}

		public TextPanelContent () : this ( new Settable<string>( string.Empty ), new Settable<float>(), new Settable<Vector2>(), new Settable<UnityEngine.Color>(), new Settable<UnityEngine.Color>(), new Settable<float>() )
		{
	
		}

		public void Initialize ( IPanelContent prototype )
		{
			// Requires an exact type match; on a mismatch the error is logged and nothing is
			// copied.
			if ( prototype.GetType () != typeof ( TextPanelContent ) )
			{
				Core.Log.Error ( "prototype's type is not TextPanelContent. Can't initialize." );
				return;
			}

			var other = prototype as TextPanelContent;
			// Every Settable is copied so edits to this content leave the prototype untouched.
			Text = other.Text.Copy();
			ImageScaling = other.ImageScaling.Copy();
			ImageOffset = other.ImageOffset.Copy();
			Color = other.Color.Copy();
			OutlineColor = other.OutlineColor.Copy();
			OutlineDistance = other.OutlineDistance.Copy();
		}

		public object Clone ()
		{
			return new TextPanelContent ( Text.Copy(), ImageScaling.Copy(), ImageOffset.Copy(), Color.Copy(), OutlineColor.Copy(), OutlineDistance.Copy() );
		}

		public string SerializeContent ()
		{
			// Carriage returns are stripped, so a\r\nb is stored as a\nb; only the text is
			// written, and the other fields are not serialized.
			return Text.Value.Replace ( "\r", "" );
		}

		public void DeserializeContent ( string serializedContent )
		{
			// Writes into the existing Text Settable instead of replacing it, and leaves the other
			// fields as they are.
			Text.Value = serializedContent;
		}

	} // End class
} // End namespace
