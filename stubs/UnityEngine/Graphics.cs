// Stands in for Unity's renderer, only as far as the game needs: textures hold RGBA pixels, rows from the bottom up,
// sprites show a part of a texture, and the camera maps a 1080 x 1920 screen onto the world. Nothing is drawn.
using System;
using System.IO;
using StbImageWriteSharp;

namespace UnityEngine {

	public class Texture : Object {
		public int width;
		public int height;
		internal byte[] pixels;

		protected Texture (int width, int height) {
			this.width = width;
			this.height = height;
			pixels = new byte [width * height * 4];
		}
	}

	public class Texture2D : Texture {
		public Texture2D (int width, int height) : base (width, height) {
		}

		// copies source from the active render texture to destX, destY
		public void ReadPixels (Rect source, int destX, int destY) {
			RenderTexture from = RenderTexture.active;
			for (int y = 0; y < (int)source.height; y++) {
				Array.Copy (from.pixels, (((int)source.y + y) * from.width + (int)source.x) * 4, pixels, ((destY + y) * width + destX) * 4, (int)source.width * 4);
			}
		}

		// Unity uploads the pixels to the GPU here; there is none
		public void Apply () {
		}

		public byte[] EncodeToPNG () {
			byte[] topDown = new byte [pixels.Length];
			for (int y = 0; y < height; y++) {
				Array.Copy (pixels, y * width * 4, topDown, (height - 1 - y) * width * 4, width * 4);
			}
			MemoryStream png = new MemoryStream ();
			new ImageWriter ().WritePng (topDown, width, height, ColorComponents.RedGreenBlueAlpha, png);
			return png.ToArray ();
		}
	}

	public class RenderTexture : Texture {
		public static RenderTexture active;

		RenderTexture (int width, int height) : base (width, height) {
		}

		public static RenderTexture GetTemporary (int width, int height) {
			return new RenderTexture (width, height);
		}

		// Unity returns it to its pool; here the collector takes it
		public static void ReleaseTemporary (RenderTexture temp) {
		}

		// a hint to the GPU in Unity
		public void DiscardContents () {
		}
	}

	public static class Graphics {
		// scales the source's pixels into dest, taking the nearest
		public static void Blit (Texture source, RenderTexture dest) {
			for (int y = 0; y < dest.height; y++) {
				for (int x = 0; x < dest.width; x++) {
					Array.Copy (source.pixels, (y * source.height / dest.height * source.width + x * source.width / dest.width) * 4, dest.pixels, (y * dest.width + x) * 4, 4);
				}
			}
		}
	}

	public class Sprite : Object {
		public Texture2D texture;
		public Rect rect;
		public float pixelsPerUnit;

		// the pivot is the centre here
		public static Sprite Create (Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) {
			return new Sprite { texture = texture, rect = rect, pixelsPerUnit = pixelsPerUnit };
		}
	}

	public class SpriteRenderer : Component {
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class Camera : Component {
		public static Camera main;
		public float orthographicSize = 5;

		public Camera () {
			main = this;
		}

		public Vector3 ScreenToWorldPoint (Vector3 position) {
			return transform.position + (position - new Vector3 (540, 960, 0)) * (orthographicSize / 960);
		}

		public Vector3 WorldToScreenPoint (Vector3 position) {
			return (position - transform.position) * (960 / orthographicSize) + new Vector3 (540, 960, 0);
		}
	}
}
