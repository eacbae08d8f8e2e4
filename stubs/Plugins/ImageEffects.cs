// Stand-in for the Unity standard-asset image effects (nothing is rendered here): the base class gives a material made from its shader.
using UnityEngine;

public class ImageEffectBase : MonoBehaviour
{
	public Shader shader;
	Material itsMaterial;

	protected Material material
	{
		get
		{
			if (itsMaterial == null)
			{
				itsMaterial = new Material(shader);
			}
			return itsMaterial;
		}
	}
}

public static class ImageEffects
{
	public static void RenderDistortion(Material material, RenderTexture source, RenderTexture destination, float angle, Vector2 center, Vector2 radius)
	{
	}
}
