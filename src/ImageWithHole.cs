/*
 * Image that draws its rect as a three-by-three grid of quads and leaves the middle cell empty, so
 * a Width by Height hole centred at Center shows what lies behind it. The grid columns are the
 * rect's left edge (after sprite padding), the hole's left edge, the hole's right edge and the
 * rect's right edge, and the rows follow the same pattern. UVs come from the sprite's outer and
 * inner rectangles, and all UVs are zero when there is no sprite. SetHeightWidth and SetCenter
 * only store values; the mesh picks them up the next time it is rebuilt.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Sprites;
using SLua;

[DisallowMultipleComponent]
[CustomLuaClass]
public class ImageWithHole : Image {

	/// <summary>
	/// Static scratch buffers reused by every call and instance to avoid allocation; their contents
	/// only matter within one OnPopulateMesh.
	/// </summary>
	static readonly Vector2[] s_VertScratch = new Vector2[4];
	static readonly Vector2[] s_UVScratch = new Vector2[4];
	
	public Vector2 Center = Vector2.zero;
	public float Height = 200.0f;
	public float Width = 100.0f;

	public void SetHeightWidth(float h,float w){
		Height = h;
		Width = w;
	}
	public void SetCenter(float x,float y){
		Center = new Vector2 (x,y);
	}
	protected override void OnPopulateMesh (VertexHelper toFill) {
		Vector4 outer, inner, padding;
		if (sprite != null) {
			outer = DataUtility.GetOuterUV(sprite);
			inner = DataUtility.GetInnerUV(sprite);
			padding = DataUtility.GetPadding(sprite);
		}
		else {
			outer = Vector4.zero;
			inner = Vector4.zero;
			padding = Vector4.zero;
		}
		
		Rect rect = GetPixelAdjustedRect();
		// Padding comes in sprite pixels; dividing by pixelsPerUnit converts it to rect units.
		padding = padding / pixelsPerUnit;
		s_VertScratch [0] = new Vector2 (padding.x, padding.y);
		s_VertScratch [3] = new Vector2 (rect.width - padding.z, rect.height - padding.w);
		
		s_VertScratch [0].x += rect.x;
		s_VertScratch [0].y += rect.y;
		s_VertScratch [3].x += rect.x;
		s_VertScratch [3].y += rect.y;
		// Center is in the same local space as rect. Example: Center (0,0), Width 100 and Height
		// 200 give a hole from -50 to 50 in x and from -100 to 100 in y.
		s_VertScratch [1].x = Center.x - Width/2;
		s_VertScratch [1].y = Center.y - Height/2;
		s_VertScratch [2].x = Center.x+Width/2;
		s_VertScratch [2].y = Center.y+Height/2;
		
		// UV grid lines match the vertex grid: outer edge, inner border, inner border, outer edge.
		s_UVScratch [0] = new Vector2 (outer.x, outer.y);
		s_UVScratch [1] = new Vector2 (inner.x, inner.y);
		s_UVScratch [2] = new Vector2 (inner.z, inner.w);
		s_UVScratch [3] = new Vector2 (outer.z, outer.w);
		
		toFill.Clear ();
		// i picks the column and j the row; skipping (1,1) leaves eight quads, which is 32
		// vertices.
		for (int i = 0; i < 3; ++i) {
			int x2 = i + 1;
			for (int j = 0; j < 3; ++j) {
				if (i == 1 && j == 1) continue;
				
				int y2 = j + 1;
				AddQuad (toFill, new Vector2 (s_VertScratch [i].x, s_VertScratch [j].y), new Vector2 (s_VertScratch [x2].x, s_VertScratch [y2].y), color, new Vector2 (s_UVScratch [i].x, s_UVScratch [j].y), new Vector2 (s_UVScratch [x2].x, s_UVScratch [y2].y));
			}
		}
	}

	/// <summary>
	/// Scales each axis's borders by the adjusted size over the original size. Example: width 100
	/// adjusted to 50 turns left and right borders of 20 into 10 each.
	/// </summary>
	private Vector4 GetAdjustedBorders(Vector4 border, Rect adjustedRect)
	{
		Rect originalRect = rectTransform.rect;
		
		for (int axis = 0; axis <= 1; axis++) {
			float borderScaleRatio;
			
			if (originalRect.size[axis] != 0) {
				borderScaleRatio = adjustedRect.size[axis] / originalRect.size[axis];
				border[axis] *= borderScaleRatio;
				border[axis + 2] *= borderScaleRatio;
			}
			
			// If the rect is smaller than the combined borders, then there's not room for the borders at their normal size.
			// In order to avoid artefacts with overlapping borders, we scale the borders down to fit.
			float combinedBorders = border[axis] + border[axis + 2];
			if (adjustedRect.size[axis] < combinedBorders && combinedBorders != 0) {
				borderScaleRatio = adjustedRect.size[axis] / combinedBorders;
				border[axis] *= borderScaleRatio;
				border[axis + 2] *= borderScaleRatio;
			}
		}
		return border;
	}
	
	/// <summary>
	/// Draw a single quad into the Mesh
	/// </summary>
	static void AddQuad(VertexHelper vertexHelper, Vector2 posMin, Vector2 posMax, Color32 color, Vector2 uvMin, Vector2 uvMax)
	{
		// Offsetting by the current vertex count makes the triangle indices point at this quad's
		// four vertices as the quads are appended.
		int startIndex = vertexHelper.currentVertCount;
		
		vertexHelper.AddVert(new Vector3(posMin.x, posMin.y, 0), color, new Vector2(uvMin.x, uvMin.y));
		vertexHelper.AddVert(new Vector3(posMin.x, posMax.y, 0), color, new Vector2(uvMin.x, uvMax.y));
		vertexHelper.AddVert(new Vector3(posMax.x, posMax.y, 0), color, new Vector2(uvMax.x, uvMax.y));
		vertexHelper.AddVert(new Vector3(posMax.x, posMin.y, 0), color, new Vector2(uvMax.x, uvMin.y));
		
		vertexHelper.AddTriangle(startIndex, startIndex + 1, startIndex + 2);
		vertexHelper.AddTriangle(startIndex + 2, startIndex + 3, startIndex);
	}
}
