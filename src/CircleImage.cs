/*
 * Replaces the Image mesh with a triangle fan: a centre vertex at the pivot and rim points on a
 * circle, with fillPercent choosing how much of the circle is drawn. UVs place each position
 * inside the sprite's outer UV rectangle, around its middle.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Sprites;
using System.Collections.Generic;

[AddComponentMenu("UI/Circle Image")]
public class CircleImage : Image
{
	public float fillPercent = 1f;
	public bool fill = true;
	public int segements = 60;
	
	private List<Vector3> outerVertices = new List<Vector3> ();
	
	protected override void OnPopulateMesh (VertexHelper vh)
	{
		vh.Clear ();
		
		outerVertices.Clear();
		
		// With 60 segments each step is 2π/60, about 0.105 radians or 6 degrees.
		float segment_radius = (Mathf.PI * 2) / segements;
		
		// The cast truncates: 60 segments at 0.5 fill give 30 rim vertices.
		int vertex_count = (int)(segements * fillPercent);
		
		float w = rectTransform.rect.width;
		float h = rectTransform.rect.height;
		
		// The radius uses only width and pivot: a pivot of 0.5 and a width of 200 give 100. Height
		// is used only for the UVs.
		float radius = rectTransform.pivot.x * w;
		
		Vector4 outerUV = (overrideSprite != null) ? DataUtility.GetOuterUV (overrideSprite) : Vector4.zero;
		float uv_center_x = (outerUV.x + outerUV.z) * 0.5f;
		float uv_center_y = (outerUV.y + outerUV.w) * 0.5f;
		
		float uv_w_convert = (outerUV.z - outerUV.x) / w;
		float uv_h_convert = (outerUV.w - outerUV.y) / h;
		
		float current_angle = 0;
		
		//创建原点
		Vector2 temp_position = Vector2.zero;
		UIVertex center_vert = new UIVertex ();
		center_vert.color = color;
		center_vert.position = temp_position;
		center_vert.uv0 = new Vector2 (temp_position.x * uv_w_convert + uv_center_x, temp_position.y * uv_h_convert + uv_center_y);

		vh.AddVert (center_vert);
		
		for (int i = 1; i < vertex_count + 1; i++) {
			float temp_cosin = Mathf.Cos (current_angle);
			float temp_sin = Mathf.Sin (current_angle);
			
			temp_position = new Vector2 (temp_cosin * radius, temp_sin * radius);
			current_angle += segment_radius;
			
			UIVertex temp_vert = new UIVertex();
			temp_vert.color = color;
			temp_vert.position = temp_position;
			temp_vert.uv0 = new Vector2 (temp_position.x * uv_w_convert + uv_center_x, temp_position.y * uv_h_convert + uv_center_y);
			vh.AddVert (temp_vert);
			
			//保存轮廓顶点
			outerVertices.Add (temp_position);
		}
		
		int triangle_count = vertex_count * 3;
		
		// Each pass adds the fan triangle (q, 0, q+1), so 30 rim vertices give 29 triangles.
		for (int i = 0, q = 1; i < triangle_count - 3; i += 3, q++) {
			vh.AddTriangle (q, 0, q + 1);
		}
		
		// Only a fill of exactly 1 adds the closing triangle from the last rim vertex back to the
		// first.
		if (fillPercent == 1) {
			vh.AddTriangle (vertex_count, 0, 1);
		}
	}
}
