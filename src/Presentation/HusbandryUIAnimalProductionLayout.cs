/*
 * Layout group that places its active children evenly on a circle around the centre. Each of the
 * four layout callbacks runs the same SetChildren. It counts the active children, reads the
 * radius, the child scale and the starting angle from curves evaluated at that count, and steps
 * the angle by 360 divided by the count.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ElleLia.VF.Breeding.Presentation
{
	internal class HusbandryUIAnimalProductionLayout : LayoutGroup
	{
		[SerializeField] private AnimationCurve _distanceCurve;
		[SerializeField] private AnimationCurve _scaleCurve;
		[SerializeField] private AnimationCurve _angleCurve;

		public override void CalculateLayoutInputVertical()
		{
			SetChildren();
		}

		public override void CalculateLayoutInputHorizontal()
		{
			SetChildren();
		}

		public override void SetLayoutHorizontal()
		{
			SetChildren();
		}

		public override void SetLayoutVertical()
		{
			SetChildren();
		}

		private void SetChildren()
		{
			// Clearing releases driven properties on children that have since become inactive,
			// before the active ones are registered again.
			m_Tracker.Clear();

			var activeChildCount = GetActiveChildCount();
			if (transform.childCount == 0 || activeChildCount == 0)
			{
				return;
			}

			var distance = _distanceCurve.Evaluate(activeChildCount);
			var scale = _scaleCurve.Evaluate(activeChildCount);

			const DrivenTransformProperties drivenProperties =
				DrivenTransformProperties.AnchoredPosition | DrivenTransformProperties.Anchors | DrivenTransformProperties.Pivot;
			// This is integer division. 3 children get 120 degrees each, but 7 get 51, which
			// leaves a 3-degree gap after the last child.
			var angleStep = 360 / activeChildCount;
			var angle = _angleCurve.Evaluate(activeChildCount);

			for (var index = 0; index < transform.childCount; index++)
			{
				if (transform.GetChild(index) is not RectTransform child) continue;
				if (child == null || !child.gameObject.activeSelf) continue;

				m_Tracker.Add(this, child, drivenProperties);

				// A child's position is the unit vector at its angle times the radius. An angle of
				// 0 with a distance of 100 gives (100, 0).
				var vector = new Vector3(Mathf.Cos(angle * Mathf.Deg2Rad), Mathf.Sin(angle * Mathf.Deg2Rad), 0);
				child.localPosition = vector * distance;
				child.localScale = Vector3.one * scale;
				// Centring the anchors and pivot makes each position an offset from the middle of
				// the group.
				child.anchorMin = child.anchorMax = child.pivot = new Vector2(0.5f, 0.5f);

				angle += angleStep;
			}
		}

		private int GetActiveChildCount()
		{
			var childCount = 0;
			for (var index = 0; index < transform.childCount; index++)
			{
				if (transform.GetChild(index).gameObject.activeSelf)
				{
					childCount++;
				}
			}

			return childCount;
		}
	}
}
