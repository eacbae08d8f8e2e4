// Stand-in for the engine's rendering types (renderers, materials, textures, camera, lights, particles): state holders, nothing is drawn.
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class Shader : Object
	{
		/// <summary>
		/// Any name yields a new shader here; Unity's Shader.Find returns null when no shader of
		/// that name exists.
		/// </summary>
		public static Shader Find(string name)
		{
			Shader aShader = new Shader();
			aShader.name = name;
			return aShader;
		}
	}

	public class Material : Object
	{
		Shader itsShader;
		Color itsColor = Color.white;
		Texture itsMainTexture;
		int itsRenderQueue = 2000;
		/// The renderer this material is the per-renderer copy of (null for a shared material).
		internal Renderer itsOwner;

		public Material(Shader theShader)
		{
			itsShader = theShader;
			name = theShader != null ? theShader.name : string.Empty;
		}

		public Material(Material theSource)
		{
			itsShader = theSource.itsShader;
			itsColor = theSource.itsColor;
			itsMainTexture = theSource.itsMainTexture;
			itsRenderQueue = theSource.itsRenderQueue;
			name = theSource.name;
		}

		public Shader shader { get { return itsShader; } set { itsShader = value; } }
		public Color color { get { return itsColor; } set { itsColor = value; } }
		public Texture mainTexture { get { return itsMainTexture; } set { itsMainTexture = value; } }
		public int renderQueue { get { return itsRenderQueue; } set { itsRenderQueue = value; } }

		/// <summary>
		/// Texture offset and scale are ignored in this stub; Unity stores them on the material.
		/// </summary>
		public void SetTextureOffset(string propertyName, Vector2 offset)
		{
		}

		public void SetTextureScale(string propertyName, Vector2 scale)
		{
		}
	}

	public class Renderer : Component
	{
		Material itsSharedMaterial;
		bool itsEnabled = true;
		bool itsCastShadows = true;
		bool itsReceiveShadows = true;

		public bool enabled { get { return itsEnabled; } set { itsEnabled = value; } }
		public bool castShadows { get { return itsCastShadows; } set { itsCastShadows = value; } }
		public bool receiveShadows { get { return itsReceiveShadows; } set { itsReceiveShadows = value; } }

		public Material sharedMaterial { get { return itsSharedMaterial; } set { itsSharedMaterial = value; } }

		/// Like the engine: the first read makes a copy of the shared material that only this renderer uses.
		public Material material
		{
			get
			{
				if (itsSharedMaterial != null && itsSharedMaterial.itsOwner != this)
				{
					Material aCopy = new Material(itsSharedMaterial);
					aCopy.name = itsSharedMaterial.name + " (Instance)";
					aCopy.itsOwner = this;
					itsSharedMaterial = aCopy;
				}
				return itsSharedMaterial;
			}
			set
			{
				itsSharedMaterial = value;
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class LineRenderer : Renderer
	{
		public bool useWorldSpace { get; set; } = true;

		/// <summary>
		/// The line's vertex count, points and widths are dropped here, while Unity keeps them on
		/// the renderer.
		/// </summary>
		public void SetVertexCount(int count)
		{
		}

		public void SetPosition(int index, Vector3 position)
		{
		}

		public void SetWidth(float start, float end)
		{
		}
	}

	public class Mesh : Object
	{
	}

	public class MeshFilter : Component
	{
		Mesh itsMesh;

		public Mesh mesh { get { return itsMesh; } set { itsMesh = value; } }
	}

	public class Texture : Object
	{
		protected int itsWidth;
		protected int itsHeight;

		public int width { get { return itsWidth; } }
		public int height { get { return itsHeight; } }
	}

	public class Texture2D : Texture
	{
		TextureFormat itsFormat;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
		{
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			itsWidth = width;
			itsHeight = height;
			itsFormat = format;
		}

		/// <summary>
		/// Reading pixels stores nothing and Apply uploads nothing in this stub, so EncodeToPNG
		/// never reflects what was read, unlike Unity.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY)
		{
		}

		public void Apply()
		{
		}

		/// A blank (all zero) PNG of the texture's size: RGB for RGB24, else RGBA.
		public byte[] EncodeToPNG()
		{
			bool anRGB = itsFormat == TextureFormat.RGB24;
			int aRowLength = 1 + itsWidth * (anRGB ? 3 : 4);
			MemoryStream aPixels = new MemoryStream();
			using (ZLibStream aZLib = new ZLibStream(aPixels, CompressionLevel.Optimal, true))
			{
				byte[] aRow = new byte[aRowLength];
				for (int i = 0; i < itsHeight; i++)
					aZLib.Write(aRow, 0, aRow.Length);
			}
			MemoryStream aPng = new MemoryStream();
			aPng.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			byte[] aHeader = new byte[13];
			PutInt(aHeader, 0, itsWidth);
			PutInt(aHeader, 4, itsHeight);
			aHeader[8] = 8;
			aHeader[9] = (byte)(anRGB ? 2 : 6);
			WriteChunk(aPng, "IHDR", aHeader);
			WriteChunk(aPng, "IDAT", aPixels.ToArray());
			WriteChunk(aPng, "IEND", new byte[0]);
			return aPng.ToArray();
		}

		static void PutInt(byte[] theBuffer, int theOffset, int theValue)
		{
			theBuffer[theOffset] = (byte)(theValue >> 24);
			theBuffer[theOffset + 1] = (byte)(theValue >> 16);
			theBuffer[theOffset + 2] = (byte)(theValue >> 8);
			theBuffer[theOffset + 3] = (byte)theValue;
		}

		static void WriteChunk(Stream theStream, string theType, byte[] theData)
		{
			byte[] aHead = new byte[8];
			PutInt(aHead, 0, theData.Length);
			for (int i = 0; i < 4; i++)
				aHead[4 + i] = (byte)theType[i];
			uint aCrc = 0xFFFFFFFFu;
			aCrc = Crc(aCrc, aHead, 4, 4);
			aCrc = Crc(aCrc, theData, 0, theData.Length) ^ 0xFFFFFFFFu;
			byte[] aTail = new byte[4];
			PutInt(aTail, 0, (int)aCrc);
			theStream.Write(aHead, 0, 8);
			theStream.Write(theData, 0, theData.Length);
			theStream.Write(aTail, 0, 4);
		}

		static uint Crc(uint theCrc, byte[] theData, int theStart, int theCount)
		{
			for (int i = theStart; i < theStart + theCount; i++)
			{
				theCrc ^= theData[i];
				for (int k = 0; k < 8; k++)
					theCrc = (theCrc & 1) != 0 ? 0xEDB88320u ^ (theCrc >> 1) : theCrc >> 1;
			}
			return theCrc;
		}
	}

	public class RenderTexture : Texture
	{
	}

	public class Light : Behaviour
	{
	}

	public class ParticleSystem : Component
	{
		bool itsEnableEmission = true;

		public bool enableEmission { get { return itsEnableEmission; } set { itsEnableEmission = value; } }

		/// <summary>
		/// Clear leaves the system untouched here, while Unity removes its live particles.
		/// </summary>
		public void Clear(bool withChildren)
		{
		}
	}

	public class Camera : Behaviour
	{
		float itsOrthographicSize = 5f;
		int itsEventMask = -1;

		/// The first enabled camera on an active object, in creation order.
		public static Camera main
		{
			get
			{
				// Tags are not checked: Unity's Camera.main takes the first enabled camera tagged
				// MainCamera, while here any enabled camera on an active object counts.
				foreach (GameObject aGameObject in Frame.GetAllObjects())
				{
					Camera aCamera = aGameObject.GetComponent<Camera>();
					if (aCamera != null && aCamera.enabled && aGameObject.activeInHierarchy)
						return aCamera;
				}
				return null;
			}
		}

		public float orthographicSize { get { return itsOrthographicSize; } set { itsOrthographicSize = value; } }
		public int eventMask { get { return itsEventMask; } set { itsEventMask = value; } }

		/// Orthographic: screen pixels map around the camera position, orthographicSize being half the screen height; z is the depth along the view.
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float aHalfHeight = itsOrthographicSize;
			float aHalfWidth = aHalfHeight * Screen.width / Screen.height;
			Vector3 aLocal = new Vector3((position.x / Screen.width * 2f - 1f) * aHalfWidth, (position.y / Screen.height * 2f - 1f) * aHalfHeight, position.z);
			return transform.position + transform.rotation * aLocal;
		}
	}

	public static class RenderSettings
	{
		public static bool fog { get; set; }
		public static Color fogColor { get; set; } = Color.gray;
		public static float fogDensity { get; set; } = 0.01f;
		public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
		public static float fogStartDistance { get; set; }
		public static float fogEndDistance { get; set; } = 300f;
		public static Material skybox { get; set; }
	}

	public static class Graphics
	{
		/// <summary>
		/// Blit copies nothing in this stub; Unity draws the source into the destination through
		/// the material.
		/// </summary>
		public static void Blit(Texture source, RenderTexture dest, Material mat)
		{
		}
	}

	public static class Gizmos
	{
		public static void DrawIcon(Vector3 center, string name)
		{
		}
	}

	public static class Handheld
	{
		public static void Vibrate()
		{
		}
	}

	public class GUILayoutOption
	{
	}

	public class GUISkin : Object
	{
	}

	public static class GUILayout
	{
		public static void BeginArea(Rect screenRect)
		{
		}

		public static void EndArea()
		{
		}

		public static void BeginHorizontal(params GUILayoutOption[] options)
		{
		}

		public static void EndHorizontal()
		{
		}

		public static GUILayoutOption ExpandWidth(bool expand)
		{
			return new GUILayoutOption();
		}

		public static GUILayoutOption Height(float height)
		{
			return new GUILayoutOption();
		}
	}

	public class TextAsset : Object
	{
		string itsText;

		public TextAsset(string theText)
		{
			itsText = theText;
		}

		public string text { get { return itsText; } }
	}
}
