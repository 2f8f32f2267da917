/*
 * Holds a scan-code panel's content: the data text, which also serves as the card name, and a
 * Settable color.
 */
using System;
using Atto;
using CardCreator.Logic;
using UnityEngine;

namespace CardCreator.Models
{
	public class ScanCodePanelContent : IPanelContent, ICloneable
	{
		public PanelType PanelType => PanelType.ScanCode;
		public string CardName => Data;


		#region Content Fields
		public string Data { get; set; }
		public Settable<Color> Color { get; set; }
		#endregion /Content Fields


		public ScanCodePanelContent ( string data, Settable<UnityEngine.Color> color )
		{
			Data = data;
			Color = color;
		}

		public ScanCodePanelContent () : this ( string.Empty, new Settable<UnityEngine.Color>() )
		{

		}

		public void Initialize ( IPanelContent prototype )
		{
			// Requires an exact type match; otherwise the error is logged and the fields are left
			// unchanged.
			if ( prototype.GetType () != typeof ( ScanCodePanelContent ) )
			{
				Core.Log.Error ( "prototype's type is not ScanCodePanelContent. Can't initialize." );
				return;
			}

			var other = prototype as ScanCodePanelContent;
			Data = other.Data;
			// The color is copied so this content doesn't share the prototype's Settable.
			Color = other.Color.Copy();
		}

		public object Clone ()
		{
			return new ScanCodePanelContent( Data, Color.Copy() );
		}

		public string SerializeContent ()
		{
			// Only Data is written, so the color is not carried through serialization.
			return Data;
		}

		public void DeserializeContent ( string serializedContent )
		{
			Data = serializedContent;
		}

	} // End class
} // End namespace
