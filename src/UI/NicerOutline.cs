using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Atto;
using CardCreator.Logic;

namespace CardCreator.UI
{
	/// <summary>
	/// Draws the outline by repeating the mesh at offsets around the glyphs. Export uses more
	/// passes, and the 65000 vertex cap limits how many fit.
	/// </summary>
	[AddComponentMenu("UI/Effects/Extensions/Nicer Outline")]
	public class NicerOutline : BaseMeshEffect
	{
		[SerializeField]
		private Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);

		public Color effectColor
		{
			get
			{
				return this.m_EffectColor;
			}
			set
			{
				this.m_EffectColor = value;
				if (base.graphic != null)
					base.graphic.SetVerticesDirty();
			}
		}

		[SerializeField]
		private float m_EffectDistance = 1f;

		public float effectDistance
		{
			get
			{
				return this.m_EffectDistance;
			}
			set
			{
				// Clamped to [-50, 50]; setting the same value does not dirty the graphic.
				if (value > 50f)
					value = 50f;
				if (value < -50f)
					value = -50f;
				if (value > 50f)
					value = 50f;
				if (value < -50f)
					value = -50f;
				if (this.m_EffectDistance == value)
					return;
				this.m_EffectDistance = value;
				if (base.graphic != null)
					base.graphic.SetVerticesDirty();
			}
		}

		[SerializeField]
		private bool m_UseGraphicAlpha = true;

		public bool useGraphicAlpha
		{
			get
			{
				return this.m_UseGraphicAlpha;
			}
			set
			{
				this.m_UseGraphicAlpha = value;
				if (base.graphic != null)
					base.graphic.SetVerticesDirty();
			}
		}

		/// <summary>
		/// Each vertex in [start, end) becomes the offset, tinted copy in place, and the untouched
		/// vertex is appended. The text therefore always ends up last and draws over every outline
		/// pass. With useGraphicAlpha, alpha is scaled by the vertex alpha, e.g. 128 * 128 / 255 =
		/// 64.
		/// </summary>
		protected void ApplyShadowZeroAlloc(List<UIVertex> verts, Color32 color, int start, int end, float x, float y)
		{
			UIVertex vt;

			var neededSpace = verts.Count * 2;
			if (verts.Capacity < neededSpace)
				verts.Capacity = neededSpace;

			for (var i = start; i < end; ++i)
			{
				vt = verts[i];
				verts.Add(vt);

				Vector3 v = vt.position;
				v.x += x;
				v.y += y;
				vt.position = v;
				var newColor = color;
				if (m_UseGraphicAlpha)
				{
					newColor.a = (byte)((newColor.a * verts[i].color.a) / 255);
				}
				vt.color = newColor;
				verts[i] = vt;
			}
		}

		protected void ApplyShadow(List<UIVertex> verts, Color32 color, int start, int end, float x, float y)
		{
			var neededSpace = verts.Count * 2;
			if (verts.Capacity < neededSpace)
				verts.Capacity = neededSpace;
			ApplyShadowZeroAlloc(verts, color, start, end, x, y);
		}

		public override void ModifyMesh(VertexHelper vh)
		{
			if (!IsActive())
				return;

			var output = new List<UIVertex>();
			vh.GetUIVertexStream(output);

			const int maxVertices = 65000;
			if (effectColor.a > 0 && output.Count > 0)
			{
				// Passes that still fit under the cap, e.g. 400 vertices give (65000 - 400) / 400
				// = 161.
				int neededIterations = Mathf.FloorToInt((float)(maxVertices - output.Count) / (float)output.Count);

				if (neededIterations <= 0)
				{
					Debug.Log($"Outline disabled - Max vertex count per mesh reached (vertex count: {output.Count}, ~{output.Count / 4} chars)");
					return;
				}

				//limit to 48 iterations without export because the unity UI mesh has limited vertices
				int iterations = neededIterations;
				
				if (Core.Get<ExportManager>().IsExporting)
				{
					//if exporting
					if (iterations < 192)
					{
						Debug.Log($"Outline - Only {iterations} of {192} iterations are possible (vertex count: {output.Count}, ~{output.Count / 4} chars)");
					}
					iterations = Mathf.Min(iterations, 192);
				}
				else
				{
					if (iterations < 48)
					{
						Debug.Log($"Outline - Only {iterations} of {48} iterations are possible (vertex count: {output.Count}, ~{output.Count / 4} chars)");
					}
					iterations = Mathf.Min(iterations, 48);
				}
				

				if (iterations > 12)
				{
					// Two thirds of the budget form a full-distance ring, and a third of that
					// forms a half-distance ring to fill the gaps. For example, 48 gives 32 passes
					// at 11.25° steps, then 10 at 36°.
					iterations               =  Mathf.FloorToInt(((float)iterations / 3.0f) * 2f);
					var start                = 0;
					var end                  = output.Count;
					var    rad45               = (Mathf.PI * 2) / (float) iterations;
					var    vectorPi            = 0f;
					
					for (var i = 0; i < iterations; i += 1)
					{
						if (output.Count > maxVertices)
						{
							break;
						}
						Vector2 direction = new Vector2(Mathf.Cos(vectorPi), Mathf.Sin(vectorPi)).normalized * effectDistance;
						ApplyShadow(output, effectColor, start, output.Count, direction.x, direction.y);
						
						// start moves to the block just appended, which is always the untouched
						// text.
						start = end;
						end   = output.Count;
						vectorPi += rad45;
					}
					
					rad45               =  (Mathf.PI * 2) / (float)(iterations / 3);
					vectorPi            = 0;
					
					for (var i = 0; i < (iterations / 3); i += 1)
					{
						if (output.Count > maxVertices)
						{
							break;
						}	
						Vector2 direction = new Vector2(Mathf.Cos(vectorPi), Mathf.Sin(vectorPi)).normalized * effectDistance * 0.5f;
						ApplyShadow(output, effectColor, start, output.Count, direction.x, direction.y);
						
						start        = end;
						end          = output.Count;
						vectorPi += rad45;
					}
				}
				else if (iterations >= 4)
				{
					var start = 0;
					var end   = output.Count;
					ApplyShadow(output, effectColor, start, output.Count, effectDistance, 0);
					start = end;
					end   = output.Count;
					ApplyShadow(output, effectColor, start, output.Count, -effectDistance, 0);
					start = end;
					end   = output.Count;
					ApplyShadow(output, effectColor, start, output.Count, 0, effectDistance);
					start = end;
					end   = output.Count;
					ApplyShadow(output, effectColor, start, output.Count, 0, -effectDistance);

					if (iterations >= 8)
					{
						start = end;
						end   = output.Count;
						ApplyShadow(output, effectColor, start, output.Count, effectDistance, effectDistance);
						start = end;
						end   = output.Count;
						ApplyShadow(output, effectColor, start, output.Count, effectDistance, -effectDistance);
						start = end;
						end   = output.Count;
						ApplyShadow(output, effectColor, start, output.Count, -effectDistance, effectDistance);
						start = end;
						end   = output.Count;
						ApplyShadow(output, effectColor, start, output.Count, -effectDistance, -effectDistance);
					}
				}
				else
				{
					Debug.LogError("Outline disabled - Text too large to apply an outline");
				}

				// The mesh is replaced only when the result stays under the cap; otherwise the
				// text is left without an outline.
				if (output.Count < maxVertices) //max vert count
				{
					vh.Clear();
					vh.AddUIVertexTriangleStream(output);
				}
				else
				{
					Debug.LogError("Outline disabled - Max vertex count reached (this should not happen)");
				}
			}
		}
	}
}
