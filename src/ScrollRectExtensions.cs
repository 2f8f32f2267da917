/*
 * Converts local-space distances into ScrollRect normalized positions, so that a target
 * RectTransform can be scrolled to the middle of the viewport.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CardCreator
{
	public static class ScrollRectExtensions
	{
		/// <summary>
		/// Divides a distance along an axis (0 for x, 1 for y) by how far the content can scroll.
		/// Content of 1000 in a view of 400 can scroll 600, so a distance of 150 becomes 0.25. It
		/// returns 0 when content and view are the same size, and uses the ScrollRect's own rect
		/// when there is no viewport.
		/// </summary>
		public static float NormalizeScrollDistance(this ScrollRect scrollRect, int axis, float distance)
		{
			var viewport = scrollRect.viewport != null ? scrollRect.viewport : scrollRect.GetComponent<RectTransform>();
			var viewRect = viewport.rect;
			var viewBounds = new Bounds(viewRect.center, viewRect.size);

			var contentBounds = scrollRect.content != null ? scrollRect.content.TransformBoundsTo(viewport) : new Bounds();
			
			float contentSize = contentBounds.size[axis];
			float viewSize = viewBounds.size[axis];
			float scrollableSize = contentSize - viewSize;

			if (Mathf.Approximately(scrollableSize, 0f))
				return 0f;

			return distance / scrollableSize;
		}

		public static void ScrollToCenter(this ScrollRect scrollRect, RectTransform target)
		{
			scrollRect.normalizedPosition = GetNormalizedCenterPosition(scrollRect, target);
		}

		public static Vector2 GetNormalizedCenterPosition(this ScrollRect scrollRect, RectTransform target)
		{
			var viewport = scrollRect.viewport != null ? scrollRect.viewport : scrollRect.GetComponent<RectTransform>();
			var viewportRect = viewport.rect;
			var bounds = target.TransformBoundsTo(viewport);

			// The offset from the target's centre to the viewport's centre is converted and
			// subtracted from the current position. The result is clamped to 0..1, so near the
			// ends the target may stop short of the centre.
			float scrollDistanceX = viewportRect.center.x - bounds.center.x;
			float scrollDistanceY = viewportRect.center.y - bounds.center.y;
			
			float normalizedX = scrollRect.horizontalNormalizedPosition - scrollRect.NormalizeScrollDistance(0, scrollDistanceX);
			float normalizedY = scrollRect.verticalNormalizedPosition - scrollRect.NormalizeScrollDistance(1, scrollDistanceY);
			
			return new Vector2(Mathf.Clamp(normalizedX, 0, 1), Mathf.Clamp(normalizedY, 0, 1));
		}
	}
}
