/*
 * Extension methods that measure a RectTransform in another transform's local space and test how
 * much of it lies inside a viewport's rect.
 */
using UnityEngine;

namespace CardCreator
{
	public static class RectTransformExtensions
	{
		/// <summary>
		/// One shared corner buffer is reused by every call instead of allocating a new array each
		/// time.
		/// </summary>
		private static readonly Vector3[] Corners = new Vector3[4];
		
		/// <summary>
		/// Maps the four world corners into the target's local space and returns their axis-aligned
		/// box. A null source gives an empty Bounds at the origin.
		/// </summary>
		public static Bounds TransformBoundsTo(this RectTransform source, Transform target)
		{
			var bounds = new Bounds();
			if (source != null)
			{
				source.GetWorldCorners(Corners);

				var vMin = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
				var vMax = new Vector3(float.MinValue, float.MinValue, float.MinValue);

				var matrix = target.worldToLocalMatrix;
				for (int i = 0; i < 4; i++)
				{
					var v = matrix.MultiplyPoint3x4(Corners[i]);
					vMin = Vector3.Min(v, vMin);
					vMax = Vector3.Max(v, vMax);
				}

				// A zero-size box at vMin, grown to include vMax, spans exactly from min to max.
				bounds = new Bounds(vMin, Vector3.zero);
				bounds.Encapsulate(vMax);
			}
			return bounds;
		}
		
		public static bool IsVisible(this RectTransform transform, RectTransform viewport)
		{
			// Both boxes are in the viewport's local space, so they compare directly. The rect
			// counts as visible if any corner is inside, or if it straddles the viewport's top or
			// right edge.
			var viewportBounds = new Bounds(viewport.rect.center, viewport.rect.size);
			var bounds = transform.TransformBoundsTo(viewport);

			bool isVisible = viewportBounds.Contains(bounds.min) || viewportBounds.Contains(bounds.max) ||
			                 viewportBounds.Contains(bounds.center + new Vector3(bounds.extents.x, -bounds.extents.y)) ||
			                 viewportBounds.Contains(bounds.center + new Vector3(-bounds.extents.x, bounds.extents.y)) ||
			                 (bounds.max.y > viewportBounds.max.y && bounds.min.y < viewportBounds.max.y && (bounds.min.x < viewportBounds.max.x || bounds.max.x > viewportBounds.max.x)) ||
			                 (bounds.max.x > viewportBounds.max.x && bounds.min.x < viewportBounds.max.x && (bounds.min.y < viewportBounds.max.y || bounds.max.y > viewportBounds.max.y));

			return isVisible;
		}
		
		public static bool IsFullyVisible(this RectTransform transform, RectTransform viewport)
		{
			var viewportBounds = new Bounds(viewport.rect.center, viewport.rect.size);
			var bounds = transform.TransformBoundsTo(viewport);
			
			// Fully visible requires all four corners to be inside the viewport box.
			return viewportBounds.Contains(bounds.min) && viewportBounds.Contains(bounds.max) &&
			                 viewportBounds.Contains(bounds.center + new Vector3(bounds.extents.x, -bounds.extents.y)) &&
			                 viewportBounds.Contains(bounds.center + new Vector3(-bounds.extents.x, bounds.extents.y));
		}
	}
}
