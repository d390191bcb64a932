/*
 * Draws sprites from code by reusing a pool of hidden child SpriteRenderer objects. Each frame,
 * the first Update or draw call that sees a new frame count deactivates every pooled renderer.
 * Each draw then takes the next renderer in order, creating one when the pool runs out, and
 * activates it with the given sprite, transform, color and material. A sprite therefore stays
 * visible until the next frame's reset, and OnDestroy removes every pooled object.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GardeVik.Rendering
{
	/// <summary>
	/// This class allows you to easily draw a SpriteRenderer from one frame to the next.
	/// </summary>
	public class SpriteHelper : Singleton<SpriteHelper>
	{
		public Material                 DefaultSpriteMaterial;

		public bool                     ShowDebug;

		public string                   LayerName               = string.Empty;

		List<SpriteRenderer>            spriteRenderers         = new List<SpriteRenderer>();
		/// <summary>
		/// Starting at -1 makes the first call after creation trigger a reset.
		/// </summary>
		int                             currentFrame            = -1;
		/// <summary>
		/// Index of the last renderer handed out this frame; -1 means none has been handed out yet.
		/// </summary>
		int                             currentIndex            = -1;
		ShaderProperty                  colorProperty           = new ShaderProperty("_Color");

		void Update()
		{
			if (currentFrame != Time.frameCount)
			{
				ResetRenderers();
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			foreach (var sr in spriteRenderers)
			{
				DestroyImmediate(sr.gameObject);
			}

			spriteRenderers.Clear();
		}

		void ResetRenderers()
		{
			currentFrame = Time.frameCount;
			currentIndex = -1;

			foreach (var sr in spriteRenderers)
			{
				if (sr.gameObject.activeSelf == true)
				{
					sr.gameObject.SetActive(false);
				}
			}
		}

		SpriteRenderer GetRenderer()
		{
			if (currentFrame != Time.frameCount)
			{
				ResetRenderers();
			}

			currentIndex += 1;

			if (currentIndex >= spriteRenderers.Count)
			{
				var go = new GameObject("Sprite");

				if (string.IsNullOrEmpty(LayerName) == false)
				{
					go.layer = LayerMask.NameToLayer(LayerName);
				}

				go.transform.SetParent(transform, true);
				// ShowDebug leaves the objects visible in the hierarchy; in either case they are
				// not saved with the scene.
				go.hideFlags = ShowDebug == true ? HideFlags.DontSave : HideFlags.HideAndDontSave;

				var sr = go.AddComponent<SpriteRenderer>();

				spriteRenderers.Add(sr);
			}

			var spriteRenderer = spriteRenderers[currentIndex];

			return spriteRenderer;
		}

		public static void DrawSprite(Sprite sprite, Vector3 position)
		{
			Singleton<SpriteHelper>.Instance._DrawSprite(sprite, position, Quaternion.identity, Vector3.one, Color.white, null);
		}

		public static void DrawSprite(Sprite sprite, Vector3 position, Color color)
		{
			Singleton<SpriteHelper>.Instance._DrawSprite(sprite, position, Quaternion.identity, Vector3.one, color, null);
		}

		public static void DrawSprite(Sprite sprite, Vector3 position, Quaternion rotation, Vector3 localScale, Color color, Material material = null)
		{
			Singleton<SpriteHelper>.Instance._DrawSprite(sprite, position, rotation, localScale, color, material);
		}

		public static void DrawSpritePixelPerfect(Sprite sprite, Vector3 position, Quaternion rotation, Camera camera, int scale, Color color, Material material = null)
		{
			// Scales by the pixel size CameraEx reports for the camera on each axis, multiplied by
			// the integer scale.
			var localScale = new Vector3(CameraEx.PixelPhysicalSizeX(camera), CameraEx.PixelPhysicalSizeY(camera), 1.0f) * scale;

			Singleton<SpriteHelper>.Instance._DrawSprite(sprite, position, rotation, localScale, color, material);
		}

		void _DrawSprite(Sprite sprite, Vector3 position, Quaternion rotation, Vector3 localScale, Color color, Material material)
		{
			// Get renderer
			var spriteRenderer = GetRenderer();

			// Setup renderer
			spriteRenderer.sprite = sprite;

			// Setup material
			if (DefaultSpriteMaterial != null || material != null)
			{
				// When neither material is given, the renderer keeps the material it already has
				// from earlier use.
				spriteRenderer.sharedMaterial = material != null ? material : DefaultSpriteMaterial;
			}
			// Call order within a frame sets the sorting order, so later calls render above
			// earlier ones in the same sorting layer; the third call gets order 2.
			spriteRenderer.sortingOrder = currentIndex;
			spriteRenderer.color = color;

			var propertyBlock = new MaterialPropertyBlock();
			propertyBlock.SetColor(colorProperty.ID, color);
			spriteRenderer.SetPropertyBlock(propertyBlock);

			// Setup transform
			spriteRenderer.transform.position   = position;
			spriteRenderer.transform.rotation   = rotation;
			spriteRenderer.transform.localScale = localScale;

			spriteRenderer.gameObject.SetActive(true);
		}
	}
}
