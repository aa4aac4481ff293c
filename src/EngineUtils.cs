/*
 * Static helpers for reading and writing text files under the application's data folder, building
 * a textured quad mesh, and walking transform hierarchies to find a child or combine mesh bounds.
 * CalculateBounds keeps its running minimum and maximum in static fields, so overlapping calls
 * would mix their results.
 */
using System;
using System.IO;
using System.Threading;
using System.Collections.Generic;
using UnityEngine;

namespace EngineObjects
{
	public static class EngineUtils
	{
		public enum LoadingMethod
		{
			None,
			FromResources,
			FromAssets
		}

		public enum SavingMethod
		{
			None,
			ToResources,
			ToAssets
		};
		
		static private Vector3 Min=new Vector3(Mathf.Infinity,Mathf.Infinity,Mathf.Infinity);
		static private Vector3 Max=new Vector3(Mathf.NegativeInfinity,Mathf.NegativeInfinity,Mathf.NegativeInfinity);
		
		public static Bounds CalculatedBounds=new Bounds();
		
		public static void SaveText(string path, string text, SavingMethod _SavingMethod=SavingMethod.None)
		{
			string AppDataPath=Application.dataPath;
			switch (_SavingMethod)
			{
			case SavingMethod.ToAssets:
				// Application.dataPath is joined without a separator, so path must begin with a
				// slash here; with None the path is used as given.
				path=AppDataPath+path;
				break;
			case SavingMethod.ToResources:
				path=AppDataPath+"/Resources/"+path;
				break;
			}
			
			CheckDirectory(Path.GetDirectoryName(path));
			// FileMode.Create truncates an existing file.
			FileStream fs=new FileStream(path,FileMode.Create);
			
			StreamWriter strOut=new StreamWriter(fs);
			
			strOut.Write(text);
			strOut.Flush();
			strOut.Close();
			Thread.Sleep(100);
		}
		
		
		public static string LoadText(string path, LoadingMethod _LoadingMethod=LoadingMethod.None, string extension=".txt")
		{
			string AppDataPath=Application.dataPath;
			string text=string.Empty;
			switch (_LoadingMethod)
			{
			case LoadingMethod.FromAssets:
				// Assets paths get the extension appended, while Resources.Load takes a path
				// without one.
				path=AppDataPath+path+extension;
				
				StreamReader strIn = new StreamReader(@path);
				// Only spaces and carriage returns are trimmed from both ends; newlines stay. With
				// None the result is the empty string.
				text=strIn.ReadToEnd().Trim(" \r".ToCharArray());

				strIn.Close();
				break;
			case LoadingMethod.FromResources:
				TextAsset asset=Resources.Load(path) as TextAsset;
				if (asset!=null)
				{
					text=asset.text.Trim(" \r".ToCharArray());
				}
				else
				{
					text=string.Empty;
				}

				break;
			}
			
			return text;
		}
		
		public static void CheckDirectory(string DirectoryPath)
		{
            if (!Directory.Exists(DirectoryPath))
            {
                Directory.CreateDirectory(DirectoryPath);
                int attempts = 0;
                // Polls at most 10 times, 100 ms apart, then returns whether or not the directory
                // appeared.
                while (!Directory.Exists(DirectoryPath))
                {
                    Thread.Sleep(100);
                    attempts++;
                    if (attempts >= 10)
                    {
                        break;
                    }
                }
            }

		}
		
		
		public static Mesh CreateRectMesh(float _size_x, float _size_y, float MeshScale=1.0f)
		{
			float scale_x=0.5f*_size_x*MeshScale;
			float scale_y=0.5f*_size_y*MeshScale;
			
			Mesh _mesh=new Mesh();
			// Builds a quad centred on the origin at z 0.1. A size of 2 by 1 with scale 1 gives
			// corners at x ±1 and y ±0.5.
			Vector3[] V=
			{
				new Vector3(-scale_x, scale_y,  0.1f),
				new Vector3( scale_x, scale_y,  0.1f),
				new Vector3( scale_x,-scale_y,  0.1f),
				new Vector3(-scale_x,-scale_y,  0.1f)
			};
			Vector2[] uv=
			{
				new Vector2(0f, 1f),
				new Vector2(1f, 1f),
				new Vector2(1f, 0f),
				new Vector2(0f, 0f)
			};
			
			// Both triangles wind clockwise seen from negative z, which Unity treats as
			// front-facing for a camera looking along +z.
			int[] triangles=
			{
				0, 1, 2,
				0, 2, 3 
			};
			
			_mesh.vertices=V;
			_mesh.uv=uv;
			_mesh.triangles=triangles;
			
			_mesh.RecalculateNormals();
			_mesh.RecalculateBounds();
			return _mesh;
		}
		
		public static void UpdateChildrenCoords(GameObject Parent)
		{
			Vector3 pos=Parent.transform.position;
			// The object moves along z and back, so its final position is unchanged.
			pos.z++;
			Parent.transform.position=pos;
			pos.z--;
			Parent.transform.position=pos;
		
		}

		public static GameObject GetChild(Transform Parent, string ChildName)
		{
			GameObject child=null;
            // Searches depth-first, checking the node itself before its children. It returns the
            // first match in that order, or null if none.
            if (Parent.gameObject.name == ChildName)
            {
                child = Parent.gameObject;
				return child;
			}
			foreach (Transform ChildCandidate in Parent)
			{
                child = GetChild(ChildCandidate, ChildName);
				if (child!=null)
				{
					return child;
				}
			}
			return child;
		}
		
		public static void CalculateBounds(Transform Parent, bool bNewBounds=true)
		{
			if (bNewBounds)
			{
				Min=new Vector3(Mathf.Infinity,Mathf.Infinity,Mathf.Infinity);
				Max=new Vector3(Mathf.NegativeInfinity,Mathf.NegativeInfinity,Mathf.NegativeInfinity);
			}
			MeshFilter childmeshfilter=Parent.gameObject.GetComponent<MeshFilter>();
			// Each mesh's bounds are in its own local space and are combined without applying
			// transforms. If no mesh is found, CalculatedBounds keeps its earlier value.
			if (childmeshfilter!=null && childmeshfilter.mesh!=null)
			{
				Min=Vector3.Min(Min,childmeshfilter.mesh.bounds.min);
				Max=Vector3.Max(Max,childmeshfilter.mesh.bounds.max);
				CalculatedBounds.min=Min;
				CalculatedBounds.max=Max;
			}
			foreach (Transform ChildCandidate in Parent)
			{
				CalculateBounds(ChildCandidate, false);
			}
		
		}
		
		
		
		public static List<Vector3> CoordsRandomizer(List<Vector3> Coords)
		{
     		List<Vector3> points=new List<Vector3>();
			List<Vector3> remove=new List<Vector3>();
	 
	        for (int i=0; i<Coords.Count; i++) 
			{
				remove.Add(Coords[i]);
			}
 
   			for (int i=0; i<Coords.Count; i++) 
			{
      			// Random.Range with ints excludes the upper bound, so each pick draws uniformly
      			// from the remaining points, giving a random permutation; the input list is left
      			// unchanged.
      			int index = UnityEngine.Random.Range(0,remove.Count);
				points.Add(remove[index]);
				remove.RemoveAt(index);
			}

			return points;
		}
	}
}
