using UnityEngine;
using System.Collections.Generic;


namespace EngineObjects
{
public static class CutPartOfImage
{
    private static List<RenderTexture> RenderTextures = new List<RenderTexture>();

    // renders the image of the material into a new texture of the given size;
    // a temporary one is released with the others by ReleaseRenderTextures, else its owner releases it
    public static Texture CloneBackground(int Width, int Height, Material ImageMaterial, bool bTemporary)
    {
        RenderTexture renTex = new RenderTexture(Width, Height, 0);
        renTex.Create();
        Graphics.Blit(ImageMaterial.mainTexture, renTex, ImageMaterial);

        if (bTemporary)
        {
            RenderTextures.Add(renTex);
        }
        return renTex;
    }

    // the object shows the Area (in pixels) of the image, cut out by its own texture:
    // the image becomes its main texture, its texture the mask, its mesh maps the Area
    public static void MakePuzzleImage(Texture Image, Rect Area, GameObject gObj, float ImageAlpha, string ShaderName)
    {
        Renderer rend = gObj.GetComponent<Renderer>();
        Texture Mask = rend.sharedMaterial.mainTexture;

        Material mat = new Material(Shader.Find(ShaderName));
        mat.mainTexture = Image;
        mat.SetTexture("_Mask", Mask);
        mat.SetFloat("_ImageAlpha", ImageAlpha);
        mat.color = rend.sharedMaterial.color;
        rend.material = mat;

        Mesh mesh = gObj.GetComponent<MeshFilter>().mesh;
        Vector2[] uv = mesh.uv;
        Vector2[] MaskUV = new Vector2[uv.Length];
        for (int i = 0; i < uv.Length; i++)
        {
            MaskUV[i] = uv[i];
            uv[i] = new Vector2((Area.xMin + uv[i].x * Area.width) / Image.width,
                                (Area.yMin + uv[i].y * Area.height) / Image.height);
        }
        mesh.uv = uv;
        mesh.uv2 = MaskUV;
    }

    public static void ReleaseRenderTextures()
    {
        foreach (RenderTexture renTex in RenderTextures)
        {
            renTex.Release();
        }
        RenderTextures.Clear();
    }
}
}
