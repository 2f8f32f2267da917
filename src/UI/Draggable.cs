using System.Collections.Generic;
using Atto;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CardCreator.UI
{
	/// <summary>
	/// Drags itemTransform over the canvas while a placeholder holds its slot in the layout. The
	/// placeholder moves between allowed DropAreas, and displaced siblings animate into their new
	/// slots. While dragging, the drop area's ScrollRect scrolls when the pointer nears its edge.
	/// </summary>
	public class Draggable : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		//STATIC
		private static readonly float scrollAreaSize = 50.0f;
		
		//REFERENCES
		[Header("References")]
		[SerializeField]
		private RectTransform itemTransform; //in case you want to move another one, not the same where the script is applied
		[SerializeField]
		private RectTransform parentOnDrag;  //override transform where you want to drag this object, ej. if its child of a scrollrect, when you drag it outside scrollrect object this scrollrect disable dragging, and the preferable is not have the scrollrect as parent of this draggable

		//SETTINGS
		[Header("Settings")]
		[SerializeField]
		private List<string> allowedDropAreaIds;
		[SerializeField]
		private bool moveScrollRectHorizontal;
		[SerializeField]
		private bool moveScrollRectVertical;

		/// <summary>
		/// Falls back to the nearest parent Canvas on first read and caches it. If there is no
		/// canvas it stays null, and OnBeginDrag then does nothing.
		/// </summary>
		public RectTransform ParentOnDrag
		{
			get
			{
				if (parentOnDrag == null)
				{
					Canvas canvas = gameObject.GetComponentInParent<Canvas>();
					if (canvas != null)
					{
						parentOnDrag = canvas.transform as RectTransform;
					}
				}
				return parentOnDrag;
			}
			set => parentOnDrag = value;
		}

		public RectTransform ItemTransform
		{
			get => itemTransform;
			set => itemTransform = value;
		}

		public List<string> AllowedDropAreaIds => allowedDropAreaIds;

		//delegates
		public delegate void BeginDragDelegate(Draggable draggable, DropArea originArea, int dragIndex);
		public delegate void DragDelegate(Draggable draggable, DropArea dragArea, int dragIndex);
		public delegate void EndDragDelegate(Draggable draggable, DropArea originalArea, DropArea destinyArea, int originalIndex, int dropIndex);

		//events
		public event BeginDragDelegate OnBeginDragEvent;
		public event DragDelegate OnDragEvent;
		public event EndDragDelegate OnEndDragEvent;

		//private
		private bool isDraggable;
		private bool isDragging;
		private DropArea currentDropArea;
		private DropArea originalDropArea;
		private RectTransform placeHolder;
		private Vector3 dragOffset;
		private int originalIndex;
		private LayoutElement itemTransformLayout;
		private bool originalIgnoreLayout;
		private ScrollRect dropAreaScrollRect;
		private Camera inputCamera;

		private void Reset()
		{
			itemTransform = transform as RectTransform;
			parentOnDrag = null;

			moveScrollRectHorizontal = true;
			moveScrollRectVertical = true;
		}

		private void Awake()
		{
			isDraggable = true;
			isDragging = false;
		}

		public void Update()
		{
			MoveScrollRect();
		}

		/// <summary>
		/// Created on demand with no parent. Once the placeholder is destroyed, Unity's null check
		/// is true, so the next read builds a fresh one.
		/// </summary>
		public RectTransform PlaceHolder
		{
			get
			{
				if (placeHolder == null)
				{
					GameObject placeHolderObject = new GameObject(string.Format("{0}'s Placeholder", gameObject.name));
					placeHolder = placeHolderObject.AddComponent<RectTransform>();
				}
				return placeHolder;
			}
		}

		/// <summary>
		/// Drops every subscriber; the empty handlers keep the events non-null.
		/// </summary>
		public void ClearEvents()
		{
			OnBeginDragEvent = delegate(Draggable a, DropArea b, int c) {};
			OnDragEvent = delegate(Draggable a, DropArea b, int c) {};
			OnEndDragEvent = delegate(Draggable a, DropArea b, DropArea c, int e, int f) {};
		}

		/// <summary>
		/// Runs on siblings displaced by a drag, only if the item actually moved. The item jumps
		/// back to lastPosition under ParentOnDrag and then tweens into its new layout slot over
		/// 0.2 s. isDraggable stays false until it lands, so a drag cannot start mid-animation.
		/// </summary>
		public void TweenDisplacement(Vector2 lastPosition, int tweenSiblingIndex)
		{
			if (lastPosition != (Vector2) itemTransform.position)
			{
				PlaceHolder.SetParent(itemTransform.parent);
				PlaceHolder.SetSiblingIndex(itemTransform.GetSiblingIndex());
				PlaceHolder.position = itemTransform.position;
				PlaceHolder.sizeDelta = itemTransform.sizeDelta;
				if (ParentOnDrag != null)
				{
					itemTransform.SetParent(ParentOnDrag.transform);
				}					
				itemTransform.SetSiblingIndex(tweenSiblingIndex);
				itemTransform.position = lastPosition;
				// The placeholder keeps the item's size in the layout group while ignoreLayout
				// takes the item itself out of it.
				SetupPlaceholderLayoutElement();
				itemTransformLayout = itemTransform.GetOrAddComponent<LayoutElement>();
				originalIgnoreLayout = itemTransformLayout.ignoreLayout;
				itemTransformLayout.ignoreLayout = true;
				isDraggable = false;
				// On landing, the item restores its layout flag and takes the placeholder's parent
				// and index before the placeholder is destroyed.
				itemTransform.DOMove(PlaceHolder.position, 0.2f).OnComplete(() =>
				{
					itemTransformLayout.ignoreLayout = originalIgnoreLayout;
					itemTransform.SetParent(PlaceHolder.parent);
					itemTransform.SetSiblingIndex(PlaceHolder.GetSiblingIndex());
					PlaceHolder.SetParent(null);
					Destroy(PlaceHolder.gameObject);
					isDraggable = true;
				});
			}
		}

		public bool IsDragging()
		{
			return isDragging;
		}

		public void OnBeginDrag(PointerEventData eventData)
		{
			// Ignored while a displacement or drop tween is running, or when no canvas exists to
			// drag over.
			if (isDraggable && ParentOnDrag != null)
			{
				inputCamera = eventData.pressEventCamera;

				// originalIndex and originalDropArea are reported unchanged in OnEndDragEvent.
				originalIndex = itemTransform.GetSiblingIndex();
				//the current drop zone
				currentDropArea = GetComponentInParent<DropArea>();
				originalDropArea = currentDropArea; //store original to notify it
				
				//store the scrollrect from dropzone
				dropAreaScrollRect = null;
				if (currentDropArea != null)
				{
					dropAreaScrollRect = currentDropArea.GetComponentInParent<ScrollRect>();
				}
				
				// The placeholder takes the item's slot before the item is reparented, so the
				// layout keeps the gap open.
				PlaceHolder.SetParent(itemTransform.parent);
				PlaceHolder.SetSiblingIndex(itemTransform.GetSiblingIndex());
				PlaceHolder.position = itemTransform.position;
				PlaceHolder.sizeDelta = itemTransform.sizeDelta;
				
				itemTransform.SetParent(ParentOnDrag.transform);
				SetupPlaceholderLayoutElement();
				itemTransformLayout = itemTransform.GetOrAddComponent<LayoutElement>();
				originalIgnoreLayout = itemTransformLayout.ignoreLayout;
				itemTransformLayout.ignoreLayout = true;
				// Keeps the grab point under the pointer instead of snapping the item's pivot to
				// it.
				dragOffset = (Vector3) eventData.position - itemTransform.position;
				isDragging = true;
				OnBeginDragEvent?.Invoke(this, currentDropArea, PlaceHolder.GetSiblingIndex());
			}
		}

		public void OnDrag(PointerEventData eventData)
		{
			if (isDragging)
			{
				itemTransform.position = (Vector3) eventData.position - dragOffset;
				
				//the new drop zone
				PointerEventData draggableEventData = new PointerEventData(EventSystem.current);
				draggableEventData.position = itemTransform.position;
				List<RaycastResult> results = new List<RaycastResult>();
				EventSystem.current.RaycastAll(draggableEventData, results);
				DropArea auxDropArea = null;
				foreach (RaycastResult raycastResult in results)
				{
					if (auxDropArea == null)
					{
						auxDropArea = raycastResult.gameObject.GetComponent<DropArea>();
					}
				}

				//if there is a drop zone where the item is hovering
				if (auxDropArea != null && auxDropArea != currentDropArea)
				{
					// An area not on the list is ignored, and the placeholder stays in its current
					// area.
					bool match = allowedDropAreaIds.Count == 0; //empty list, mean accepted any area
					for (int i = 0; !match && i <= allowedDropAreaIds.Count - 1; i++)
					{
						match = allowedDropAreaIds[i] == auxDropArea.AreaId;
					}
					if (match)
					{
						//change the current drop zone
						currentDropArea = auxDropArea;
						PlaceHolder.SetParent(currentDropArea.transform);
						//change the parent scrollrect where whats happening
						dropAreaScrollRect = currentDropArea.GetComponentInParent<ScrollRect>();							
					}											
				}
				
				#region REORGANIZE SIBLING CHILD INDEX
				//siblin index change, to drag zone order
				int closest = 0;
				float closestDistance = float.PositiveInfinity;
				List<float> distances = new List<float>();
				//search closest node
				foreach (Transform transformChild in PlaceHolder.parent)
				{
					float auxDistance = Vector2.Distance(itemTransform.position, transformChild.position);
					distances.Add(auxDistance);
					if (auxDistance < closestDistance)
					{
						closestDistance = auxDistance;
						closest = transformChild.GetSiblingIndex();
					}
				}
				//paint the siblin index
				if (PlaceHolder.GetSiblingIndex() != closest)
				{
					// Positions are recorded before the index change, and ForceUpdateCanvases
					// relayouts immediately. Each displaced Draggable can then tween from its old
					// position to its new slot.
					List<Transform> transformChildList = new List<Transform>();
					List<Vector2> previousPositions = new List<Vector2>();
					foreach (Transform transformChild in PlaceHolder.parent)
					{
						transformChildList.Add(transformChild);
						previousPositions.Add(transformChild.position);
					}
					
					PlaceHolder.SetSiblingIndex(closest);
					Canvas.ForceUpdateCanvases();
					//not do nothing for the dragging gameobject (itemTranform), the other game objects, tween or lerp the change
					for (int i = 0; i < transformChildList.Count; i++)
					{
						Transform transformChild = transformChildList[i];
						if (transformChild != itemTransform.transform)
						{
							// The Draggable may sit on the child itself or deeper inside it.
							Draggable draggableComponent = transformChild.GetComponent<Draggable>();
							if (draggableComponent == null)
							{
								draggableComponent = transformChild.GetComponentInChildren<Draggable>();
							}
							if (draggableComponent != null)
							{
								draggableComponent.TweenDisplacement(previousPositions[i], itemTransform.GetSiblingIndex());
							}
						}
					}						
				}
				#endregion								
				OnDragEvent?.Invoke(this, currentDropArea, PlaceHolder.GetSiblingIndex());
			}
		}
		
		//events
		private void OnDisable()
		{
			FinishDrag();
		}
		
		public void OnEndDrag(PointerEventData eventData)
		{
			FinishDrag();
		}

		/// <summary>
		/// Runs on end of drag and on disable. isDragging stays true and the end event waits until
		/// the item lands in the placeholder, so no new drag starts during the 0.2 s tween.
		/// </summary>
		private void FinishDrag()
		{
			if (isDragging)
			{
				isDraggable = false;
				itemTransform.DOMove(PlaceHolder.position, 0.2f).OnComplete(() =>
				{
					itemTransformLayout.ignoreLayout = originalIgnoreLayout;
					itemTransform.SetParent(PlaceHolder.parent);
					itemTransform.SetSiblingIndex(PlaceHolder.GetSiblingIndex());
					PlaceHolder.SetParent(null);
					Destroy(PlaceHolder.gameObject);
					// dropIndex is the item's final index, read after it takes the placeholder's
					// slot.
					OnEndDragEvent?.Invoke(this, originalDropArea, currentDropArea, originalIndex, itemTransform.GetSiblingIndex());
                    dropAreaScrollRect = null;
                    isDragging = false;
                    isDraggable = true;
				});
			}
		}

		//helper functions
		private void MoveScrollRect()
		{
			// While the pointer is inside the drop area's ScrollRect and within 50 local units of
			// an edge, this sends one scroll step per frame toward that edge. It uses
			// Input.mousePosition with the camera captured at drag start.
			if (dropAreaScrollRect != null)
			{
				Rect scrollRect = ((RectTransform) dropAreaScrollRect.transform).rect;
				Vector2 localMousePosition;
				RectTransformUtility.ScreenPointToLocalPointInRectangle(dropAreaScrollRect.transform as RectTransform, Input.mousePosition, inputCamera, out localMousePosition);

				if (scrollRect.Contains(localMousePosition))
				{
					PointerEventData scrollEventData = new PointerEventData(EventSystem.current);
					scrollEventData.scrollDelta = Vector2.zero;
					if (dropAreaScrollRect.vertical && moveScrollRectVertical)
					{
						if (localMousePosition.y > scrollRect.yMax - scrollAreaSize)
						{
							scrollEventData.scrollDelta = Vector2.up;
							dropAreaScrollRect.OnScroll(scrollEventData);
						}

						if (localMousePosition.y < scrollRect.yMin + scrollAreaSize)
						{
							scrollEventData.scrollDelta = Vector2.down;
							dropAreaScrollRect.OnScroll(scrollEventData);
						}
					}

					if (dropAreaScrollRect.horizontal && moveScrollRectHorizontal)
					{
						if (localMousePosition.x > scrollRect.xMax - scrollAreaSize)
						{
							scrollEventData.scrollDelta = Vector2.right;
							dropAreaScrollRect.OnScroll(scrollEventData);
						}

						if (localMousePosition.x < scrollRect.xMin + scrollAreaSize)
						{
							scrollEventData.scrollDelta = Vector2.left;
							dropAreaScrollRect.OnScroll(scrollEventData);
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Pins the placeholder to the item's size, with no flexible growth, so the layout reserves
		/// exactly the item's footprint.
		/// </summary>
		private LayoutElement SetupPlaceholderLayoutElement()
		{
			LayoutElement placeholderLayoutElement = PlaceHolder.GetOrAddComponent<LayoutElement>();
			placeholderLayoutElement.preferredHeight = itemTransform.sizeDelta.y;
			placeholderLayoutElement.preferredWidth = itemTransform.sizeDelta.x;
			placeholderLayoutElement.minHeight = itemTransform.sizeDelta.y;
			placeholderLayoutElement.flexibleHeight = 0;
			placeholderLayoutElement.flexibleWidth = 0;
			return placeholderLayoutElement;
		}
		
	}
}
