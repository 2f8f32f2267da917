/*
 * Holds an image panel's content: image and mask URIs plus fit mode, zoom, offset and tint as
 * Settable values, with copy, clone and string round-trip support.
 */
using System;
using Atto;
using CardCreator.Logic;
using UnityEngine;

namespace CardCreator.Models
{
	public class ImagePanelContent : IPanelContent, ICloneable
	{
		public PanelType PanelType => PanelType.Image;
		public string CardName => Uri;

		public string Uri { get; set; }
		public Settable<ImageFitMode> FitMode { get; set; }
		public Settable<float> Zoom { get; set; }
		public Settable<Vector2> Offset { get; set; }
		public string MaskUri { get; set; }
		public Settable<UnityEngine.Color> Tint { get; set; }


		public ImagePanelContent ( string uri, Settable<ImageFitMode> fitMode, Settable<float> zoom, Settable<Vector2> offset, string maskUri, Settable<UnityEngine.Color> tint )
		{
			Uri = uri;
			FitMode = fitMode;
			Zoom = zoom;
			Offset = offset;
			MaskUri = maskUri;
			Tint = tint;
		}

		public ImagePanelContent () : this ( string.Empty, new Settable<ImageFitMode>(), new Settable<float>(), new Settable<Vector2>(), string.Empty, new Settable<UnityEngine.Color>() )
		{

		}

		public void Initialize ( IPanelContent prototype )
		{
			// Requires an exact type match, so a subclass prototype is also rejected; on a
			// mismatch the error is logged and every field stays as it was.
			if ( prototype.GetType () != typeof ( ImagePanelContent ) )
			{
				Core.Log.Error ( "prototype's type is not ImagePanelContent. Can't initialize." );
				return;
			}

			var other = prototype as ImagePanelContent;
			Uri = other.Uri;
			// Settable values are copied so the two contents don't share them; the URI strings are
			// immutable and assigned directly.
			FitMode = other.FitMode.Copy();
			Zoom = other.Zoom.Copy();
			Offset = other.Offset.Copy();
			MaskUri = other.MaskUri;
			Tint = other.Tint.Copy();
		}

		public object Clone ()
		{
			return new ImagePanelContent( Uri, FitMode.Copy(), Zoom.Copy(), Offset.Copy(), MaskUri, Tint.Copy() );
		}

		public string SerializeContent ()
		{
			// Only the URI is written, so fit mode, zoom, offset, mask and tint do not survive a
			// serialize and deserialize round trip.
			return Uri;
		}

		public void DeserializeContent ( string serializedContent )
		{
			Uri = serializedContent;
		}
	} // End class
} // End namespace
