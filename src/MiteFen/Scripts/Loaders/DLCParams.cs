/*
 * DLCParams carries a loader's settings from RunLoader to the loader's Start. DLCUtils reads
 * texture files from disk: PNG files go through the image decoder, and PVR files skip a fixed
 * header and load the rest as raw texture data. Every loader returns the built-in black texture
 * when anything throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DLCParams : MonoBehaviour
{
  public Dictionary<string, string> loaderParams = new Dictionary<string, string>();
  public float waitAfterWWWerror = 5;
  public int maxRetryLoadCount = 5;
  public float waitBetweenRequest;
  public float waitBeforeComplete;
  public float waitAfterComplete;
}

public class DLCUtils
{
  private const int headerSizeMipMap = 52;
  private const int headerSize = 67;

  public static Texture2D LoacalLoadPNGTexture(string fileUri, bool makeNoLongerReadable = true)
  {
    try
    {
      Texture2D texObj = null;
      var bytes = System.IO.File.ReadAllBytes(fileUri);
      if (bytes != null)
      {
        texObj = new Texture2D(1, 1);
        // LoadImage resizes the 1x1 texture to the image; on failure the temporary texture is
        // destroyed.
        if (!texObj.LoadImage(bytes))
        {
          UnityEngine.Object.Destroy(texObj);
          texObj = Texture2D.blackTexture;
        }
        else
        {
          // A true makeNoLongerReadable frees the CPU copy, so the pixels can no longer be read
          // back.
          texObj.Apply(false, makeNoLongerReadable);
        }
      }
      return texObj;
    }
    catch
    {
      return Texture2D.blackTexture;
    }
  }

  public static Texture2D LoacalLoadPVRTexture(string fileUri, int textureSize = 256, TextureFormat textureFormat = TextureFormat.PVRTC_RGBA4, bool mipmap = false, bool makeNoLongerReadable = true)
  {
    try
    {
      var bytes = System.IO.File.ReadAllBytes(fileUri);
      if (bytes == null)
      {
        return Texture2D.blackTexture;
      }
      // Header length depends on whether mipmaps are present; size and format come from the
      // caller.
      int headerSize = (!mipmap) ? DLCUtils.headerSize : DLCUtils.headerSizeMipMap;
      bytes = Enumerable.ToArray<byte>(Enumerable.Skip<byte>(bytes, headerSize));
      var texObj = new Texture2D(textureSize, textureSize, textureFormat, mipmap);
      texObj.LoadRawTextureData(bytes);
      texObj.Apply(mipmap, makeNoLongerReadable);
      return texObj;
    }
    catch
    {
      return Texture2D.blackTexture;
    }
  }

  public static Texture2D LoacalLoadPVR4Texture(string fileUri, bool makeNoLongerReadable = true)
  {
    try
    {
      var bytes = System.IO.File.ReadAllBytes(fileUri);
      if (bytes == null)
      {
        return Texture2D.blackTexture;
      }
      // Derives the side length from the data size at four bits per pixel: 32768 data bytes give
      // sqrt(65536) = 256. Results that are not a power of two fall back to 256.
      var textureSize = (int) Mathf.Sqrt(2 * (bytes.GetLength(0) - headerSize));
      if (!Mathf.IsPowerOfTwo(textureSize))
      {
        textureSize = 256;
      }
      bytes = Enumerable.ToArray<byte>(Enumerable.Skip<byte>(bytes, headerSize));
      var texObj = new Texture2D(textureSize, textureSize, TextureFormat.PVRTC_RGBA4, false);
      texObj.LoadRawTextureData(bytes);
      texObj.Apply(false, makeNoLongerReadable);
      return texObj;
    }
    catch
    {
      return Texture2D.blackTexture;
    }
  }
}
