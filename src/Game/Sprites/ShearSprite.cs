/*
 * Draws a sprite as a panel turned in depth. SkewX and SkewY are treated as angles in degrees, and
 * after the base class builds the quad, one pair of edge vertices is moved in X or Y and in Z
 * instead of being sheared. The skew setters mark the quad dirty so the base class rebuilds it
 * through UpdateSpriteTextureQuadsCallback. Depth is divided by a factor derived from the cached
 * screen aspect ratio.
 */
using App.Sync;
using CocosSharp;
using System;

namespace Game.Sprites {
	class ShearSprite : CCSprite {
		private float skewX;
		private float skewY;
		private CCPoint offset;

		public new float Rotation {
			get { return RotationX; }
			set { base.Rotation = value; }
		}

		public new float SkewX {
			get { return skewX; }
			set {
				skewX = value;
				texQuadDirty = true;
				RefreshQuads();
			}
		}

		public new float SkewY {
			get { return skewY; }
			set {
				skewY = value;
				texQuadDirty = true;
				RefreshQuads();
			}
		}

		public CCPoint Offset {
			get { return offset; }
			set {
				offset = value;
				RefreshQuads();
			}
		}
			
		static ShearSprite() {
			// Changes the library-wide default for every CCSprite, not only this type, when
			// ShearSprite is first used.
			CCSprite.DefaultTexelToContentSizeRatios = CCSize.One;
		}
 
		public ShearSprite() {
		}

		public ShearSprite(CCTexture2D texture = null, CCRect? rect = null, bool rotated = false) : base(texture, rect, rotated) {
		}

		public ShearSprite(CCSpriteFrame spriteFrame) : base(spriteFrame) {
		}

		public ShearSprite(CCSize size, CCSpriteFrame spriteFrame) : base(size, spriteFrame) {
		}

		public ShearSprite(string frameName, CCRect? rect = null) : base(frameName, rect) {
		}

		protected void RefreshQuads() {
		}

		/// <summary>
		/// Shared by all instances and computed once from the screen size; a value of 0 means it
		/// has not been computed yet.
		/// </summary>
		private static float aspectRatio;

		protected override void UpdateSpriteTextureQuadsCallback(ref CCV3F_C4B_T2F_Quad[] quads) {
			double scale;
			CCVertex3F vertex;

			base.UpdateSpriteTextureQuadsCallback(ref quads);

			if (aspectRatio == 0) {
				CCSize size = DeviceEnvironment.GetScreenSize();
				aspectRatio = size.Width / size.Height;
			}

			// Example: a 16:9 screen gives 1.778 squared over 2 = 1.58, which squared again is
			// 2.50 and is capped to 1.9. A 4:3 screen gives 0.79.
			scale = aspectRatio * aspectRatio / 2f;
			scale *= scale;
			if (scale > 1.9)
				scale = 1.9;

			// When Offset.X is non-zero the quad pivots on its right edge and the left vertices
			// move; otherwise it pivots on its left edge. Example: width 100 and SkewX 60 put the
			// moving edge at x 50, with depth 86.6 divided by scale.
			if (SkewX != 0) {
				double x = Math.Cos((SkewX / 180d) * Math.PI) * ContentSize.Width;
				double z = Math.Sin((SkewX / 180d) * Math.PI) * ContentSize.Width;
				z /= scale;

				if (Offset.X != 0) {
					vertex = quads[0].BottomLeft.Vertices;
					vertex.X = (float)(ContentSize.Width - x);
					vertex.Z = (float)(-z);
					quads[0].BottomLeft.Vertices = vertex;

					vertex = quads[0].TopLeft.Vertices;
					vertex.X = (float)(ContentSize.Width - x);
					vertex.Z = (float)(-z);
					quads[0].TopLeft.Vertices = vertex;
				} else {
					vertex = quads[0].BottomRight.Vertices;
					vertex.X = (float)x;
					vertex.Z = (float)z;
					quads[0].BottomRight.Vertices = vertex;

					vertex = quads[0].TopRight.Vertices;
					vertex.X = (float)x;
					vertex.Z = (float)z;
					quads[0].TopRight.Vertices = vertex;
				}
			}

			if (SkewY == 0) {
				return;
			}

			double y = Math.Cos((SkewY / 180d) * Math.PI) * ContentSize.Height;
			double depth = Math.Sin((SkewY / 180d) * Math.PI) * ContentSize.Height;
			depth /= scale;

			// In the same way, Offset.Y decides whether the bottom or the top vertices move, and
			// the two cases use opposite depth signs.
			if (Offset.Y != 0) {
				vertex = quads[0].BottomRight.Vertices;
				vertex.Y = (float)(ContentSize.Height - y);
				vertex.Z = (float)depth;
				quads[0].BottomRight.Vertices = vertex;

				vertex = quads[0].BottomLeft.Vertices;
				vertex.Y = (float)(ContentSize.Height - y);
				vertex.Z = (float)depth;
				quads[0].BottomLeft.Vertices = vertex;
			} else {
				vertex = quads[0].TopRight.Vertices;
				vertex.Y = (float)y;
				vertex.Z = (float)(-depth);
				quads[0].TopRight.Vertices = vertex;

				vertex = quads[0].TopLeft.Vertices;
				vertex.Y = (float)y;
				vertex.Z = (float)(-depth);
				quads[0].TopLeft.Vertices = vertex;
			}
		}
	}
}
