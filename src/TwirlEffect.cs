/*
 * Passes each camera image, with the inherited material and these angle, center and radius values,
 * to ImageEffects.RenderDistortion.
 */
using UnityEngine;

[AddComponentMenu("Image Effects/Twirl")]
[ExecuteInEditMode]
public class TwirlEffect : ImageEffectBase {
	public Vector2 radius = new Vector2(0.3F,0.3f);	
	public float angle = 50.0F;
	public Vector2 center = new Vector2(0.5F,0.5F);


    // Called by camera to apply image effect
	void OnRenderImage (RenderTexture source, RenderTexture destination) {
		ImageEffects.RenderDistortion (material, source, destination, angle, center, radius);
	}
}
