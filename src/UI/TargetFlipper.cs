using System;
using DG.Tweening;
using MaterialUI;
using UnityEngine;
using UnityEngine.Events;

namespace CardCreator.UI
{
	/// <summary>
	/// Turns target through a half rotation around Y while the object hops 50 units up and back.
	/// Events mark the start, the 90° point and the end.
	/// </summary>
	public class TargetFlipper : MonoBehaviour
	{
		[SerializeField]
		private Transform target;
		[SerializeField]
		private float flipTime;
		[SerializeField]
		private Ease flipEase;
		public UnityEvent OnFlipStarted = new UnityEvent();
		public UnityEvent OnHalfFlipReached = new UnityEvent();
		public UnityEvent OnFlipCompleted = new UnityEvent();
		private Guid TweenId;
		public bool IsFlipping { get; private set; }

		private void Reset()
		{
			flipTime = 1f;
			flipEase = Ease.InOutSine;
		}

		private void Awake()
		{
			TweenId = Guid.NewGuid();
			InitializeFlipDependencies();
		}

		private void Start()
		{
			DOTween.Init();
		}

		[ContextMenu("Flip")]
		public void Flip()
		{
			// Completes any running flip first, so its completion callbacks fire before the new
			// flip starts.
			DOTween.Kill(TweenId, true);
			// Completing the flip may start its downward hop, which is then completed as well.
			DOTween.Kill(TweenId, true);
			
			bool halfFlipReached = false;
			
			DOTween.Sequence()
				.SetId(TweenId)
				.Join(
					transform.DOMoveY(50f, flipTime * 0.5f).SetRelative(true).SetEase(Ease.OutQuad)
						.OnComplete(() =>
						{
							// Created in a callback, so it is not part of the sequence, but it
							// carries the same id.
							transform.DOMoveY(-50f, flipTime * 0.5f).SetRelative(true).SetEase(Ease.InQuad).SetId(TweenId);
						})
				)
				.Join(
					DOTween
						.To(
							() => target.rotation.y,
							(float value) =>
							{
								float calculatedValue = value;
								// Past 90° the angle is mirrored, e.g. 120 becomes 60, and the
								// half-flip event fires once. X and Z tilt by 15% and 12.5% of the
								// angle, e.g. 13.5° of X at 90°.
								if (value > 90)
								{
									calculatedValue = 180f - value;
									if (!halfFlipReached)
									{
										OnHalfFlipReached.InvokeIfNotNull();
										halfFlipReached = true;
									}
								}
								Vector3 rotationVector = target.rotation.eulerAngles;
								rotationVector.y = calculatedValue;
								rotationVector.x = calculatedValue * 0.15f;
								rotationVector.z = calculatedValue * 0.125f;
								target.rotation = Quaternion.Euler(rotationVector);
							},
							180,
							flipTime
						)
						.SetEase(flipEase)
						.OnStart(() =>
						{
							IsFlipping = true;
							OnFlipStarted.InvokeIfNotNull();
						})
						.OnComplete(() =>
						{
							IsFlipping = false;
							OnFlipCompleted.InvokeIfNotNull();
						})
						.OnKill(() => IsFlipping = false)
				);
		}

		private void InitializeFlipDependencies()
		{
			if (target == null)
			{
				target = transform;
			}
		}
	}

}
