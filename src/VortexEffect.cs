/*
 * Hands each camera image to ImageEffects.RenderDistortion, together with the inherited material
 * and this component's angle, center and radius.
 */
using UnityEngine;

[AddComponentMenu("Image Effects/Vortex")]
[ExecuteInEditMode]
public class VortexEffect : ImageEffectBase {
	public Vector2 radius = new Vector2(0.4F,0.4f);	
	public float angle = 50.0F;
	public Vector2 center = new Vector2(0.5F,0.5F);


    // Called by camera to apply image effect
	void OnRenderImage (RenderTexture source, RenderTexture destination) {
		ImageEffects.RenderDistortion (material, source, destination, angle, center, radius);
	}
}
