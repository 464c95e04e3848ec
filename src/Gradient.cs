/*
 * Vertical color gradient for UI graphics: each vertex gets a color between bottomColor and
 * topColor according to its height within the mesh.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

[AddComponentMenu("UI/Effects/Gradient")]
public class Gradient : BaseMeshEffect {
	public  Color32	topColor			= Color.white;
	public  Color32	bottomColor			= Color.black;
	
	public override void ModifyMesh(VertexHelper helper)
	{
		if (!IsActive() || helper.currentVertCount == 0)
			return;
		
		List<UIVertex> vertices = new List<UIVertex>();
		helper.GetUIVertexStream(vertices);
		
		float bottomY 	= vertices[0].position.y;
		float topY 		= vertices[0].position.y;
		
		for (int i = 1; i < vertices.Count; i++)
		{
			float y = vertices[i].position.y;
			if (y > topY)
			{
				topY = y;
			}
			else if (y < bottomY)
			{
				bottomY = y;
			}
		}
		
		// For example, with bottomY 0 and topY 40, a vertex at y 10 gets the color 25% of the way
		// from bottomColor to topColor.
		float uiElementHeight = topY - bottomY;
		
		UIVertex uiVertex =  new UIVertex() ;
		for (int i = 0; i < helper.currentVertCount; i++)
		{
			helper.PopulateUIVertex(ref uiVertex, i);
			uiVertex.color =  Color32.Lerp(bottomColor, topColor, (uiVertex.position.y-bottomY)/uiElementHeight);
			helper.SetUIVertex(uiVertex,i);
		}
	}
}
