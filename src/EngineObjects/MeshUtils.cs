using UnityEngine;

namespace EngineObjects
{
	public static class MeshUtils
	{
		public static Mesh CreateRectMesh(float _size_x, float _size_y)
		{
			return EngineUtils.CreateRectMesh(_size_x, _size_y);
		}

		// an object with a quad of the rect's size: around its origin when centered, else from the rect's corner
		public static GameObject Sprite(Rect r, bool bCentered)
		{
			GameObject gObj=new GameObject("Sprite");

			Mesh mesh=EngineUtils.CreateRectMesh(r.width, r.height);
			if (!bCentered)
			{
				Vector3[] V=mesh.vertices;
				for (int i=0; i<V.Length; i++)
				{
					V[i]+=new Vector3(r.x+r.width/2f, r.y+r.height/2f, 0f);
				}
				mesh.vertices=V;
				mesh.RecalculateBounds();
			}

			gObj.AddComponent<MeshFilter>().sharedMesh=mesh;
			gObj.AddComponent<MeshRenderer>();
			return gObj;
		}
	}
}
