/*
 * Keeps a drawing surface backed by render textures at twice its logical size, and can save it to
 * or restore it from a property bag. Draw calls queue shapes on Painter with coordinates doubled
 * and mark the canvas dirty. CaptureTexture then bakes those shapes into the canvas texture and
 * clears Painter. Restored image bytes wait in imageData until the next capture uploads them. When
 * KeepPixels is set, a copy of the pixels is read back after each bake so Plist can save it.
 */
namespace App.Rendering
{
	using System;
	using System.Runtime.CompilerServices;
	using System.Text;
	using ExtensionMethods;
	using Conversion;

	internal class RenderCanvas : Conversion.ObjectItem
	{
		protected char Marker;
		protected object Tag;
		protected CocosSharp.CCColor4F DrawColor;

		protected Collections2.ObjectList Items;
		protected bool KeepPixels;
		public CocosSharp.CCDrawNode Painter;
		/// <summary>
		/// Holds a copy of the canvas during a bake, because the canvas texture is itself the
		/// render target then.
		/// </summary>
		private CocosSharp.CCRenderTexture compositeTexture;
		private CocosSharp.CCRenderTexture canvasTexture;
		private CocosSharp.CCSprite sprite;
		private Images.ImageData imageData;
		private byte[] pixels;
		private string uuid;
		private bool saveEnabled;
		/// <summary>
		/// Set by every draw call and by ClearCanvas; while false, CaptureTexture returns the
		/// existing texture without drawing anything.
		/// </summary>
		private bool pixelsDirty;
		/// <summary>
		/// Logical size; both render textures are created at twice these values.
		/// </summary>
		private int width;
		private int height;

		public string Uuid
		{
			get
			{
				return uuid;
			}
			private set
			{
				uuid = value;
			}
		}

		[SpecialName]
		public bool GetSaveEnabled()
		{
			return saveEnabled;
		}


		[SpecialName]
		public void SetSaveEnabled(bool a)
		{
			saveEnabled = a;
		}


		[SpecialName]
		public bool IsPixelsDirty()
		{
			return pixelsDirty;
		}


		[SpecialName]
		private void SetPixelsDirty(bool a)
		{
			pixelsDirty = a;
		}


		public int Width
		{
			get
			{
				return width;
			}
			private set
			{
				width = value;
			}
		}


		public int Height
		{
			get
			{
				return height;
			}
			private set
			{
				height = value;
			}
		}



		public RenderCanvas()
		{
		}


		/// <summary>
		/// Pixel retention defaults to on.
		/// </summary>
		public RenderCanvas(int a, int b) : this(a, b, true)
		{
		}


		public RenderCanvas(int a, int b, bool c)
		{
			Width = a;
			Height = b;
			KeepPixels = c;
			Initialize();
		}


		/// <summary>
		/// Rebuilds the sprite, Painter, white draw colour and item list on every call. An id is
		/// only generated when Uuid is still null, so restored canvases keep their saved id.
		/// </summary>
		public void Initialize()
		{
			sprite = new CocosSharp.CCSprite();
			Painter = new CocosSharp.CCDrawNode();
			DrawColor = new CocosSharp.CCColor4F(1f, 1f, 1f, 1f);
			Items = new Collections2.ObjectList(System.Array.Empty<Conversion.ObjectItem>());
			App.Sync.DeviceEnvironment a = App.Sync.DeviceEnvironment.GetInstance();
			if (Uuid == null)
			{
				// Builds label plus the shared timestamp and advances that timestamp, repeating
				// while an object is cached under the id. With a timestamp of 5 the candidate ends
				// in "5" and the next try uses 6.
				do
				{
					string d = a.Label;
					App.Sync.DeviceEnvironment e = App.Sync.DeviceEnvironment.GetInstance();
					long b = e.Timestamp;
					e.Timestamp = b + 1;
					Uuid = d + b.ToString();
				}
				while (App.Sync.DeviceEnvironment.GetCachedObject(Uuid) != null);
			}
			AppUtilities.AppHelper.InitLogging(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(40794) + Uuid);
			App.Sync.DeviceEnvironment.Discard(this);
		}

		public CocosSharp.CCTexture2D CaptureTexture()
		{
			CocosSharp.CCSprite a, b;
			// Both textures are created lazily together, so a non-null canvasTexture also means
			// compositeTexture exists.
			if (canvasTexture == null)
			{
				canvasTexture = new CocosSharp.CCRenderTexture(new CocosSharp.CCSize(Width * 2, Height * 2), new CocosSharp.CCSize(Width * 2, Height * 2));
				compositeTexture = new CocosSharp.CCRenderTexture(new CocosSharp.CCSize(Width * 2, Height * 2), new CocosSharp.CCSize(Width * 2, Height * 2));
			}
			if (!IsPixelsDirty())
			{
				CocosSharp.CCRenderTexture f = canvasTexture;
				return f != null ? f.Texture : null;
			}
			// Restored bytes are written straight into the texture once, then dropped so later
			// bakes don't overwrite new drawing with them.
			if (imageData != null && imageData.Bytes != null)
			{
				canvasTexture.Texture.XNATexture.SetData<byte>(imageData.Bytes);
				imageData = null;
			}
			// The sprite is centred by half its size and shifted by the device origin offset.
			a = new CocosSharp.CCSprite(canvasTexture.Texture);
			((CocosSharp.CCNode)a).Position = new CocosSharp.CCPoint(((CocosSharp.CCNode)a).ContentSize.Width / 2f - App.Sync.DeviceEnvironment.GetOriginOffset(), ((CocosSharp.CCNode)a).ContentSize.Height / 2f + App.Sync.DeviceEnvironment.GetOriginOffset());
			// First pass copies the current canvas into the composite texture.
			compositeTexture.Begin();
			((CocosSharp.CCNode)a).Visit();
			compositeTexture.End();
			compositeTexture.ForceRender();
			// Antialiasing is off while the composite is drawn back and is restored after the
			// bake.
			canvasTexture.Texture.IsAntialiased = false;
			b = new CocosSharp.CCSprite(compositeTexture.Texture);
			((CocosSharp.CCNode)b).Position = new CocosSharp.CCPoint(((CocosSharp.CCNode)a).ContentSize.Width / 2f - App.Sync.DeviceEnvironment.GetOriginOffset(), ((CocosSharp.CCNode)a).ContentSize.Height / 2f + App.Sync.DeviceEnvironment.GetOriginOffset());
			// Second pass redraws the old contents from the composite, then paints the queued
			// shapes over them.
			canvasTexture.Begin();
			((CocosSharp.CCNode)b).Visit();
			((CocosSharp.CCNode)Painter).Visit();
			canvasTexture.End();
			canvasTexture.ForceRender();
			// Queued shapes are cleared so they are baked only once.
			Painter.Clear();
			canvasTexture.Texture.IsAntialiased = true;
			SetPixelsDirty(false);
			try
			{
				if (KeepPixels)
				{
					// The buffer is sized once at 4 bytes per pixel, so a texture 200 wide and 150
					// high needs 120000 bytes.
					if (pixels == null)
						pixels = new byte[canvasTexture.Texture.PixelsHigh * canvasTexture.Texture.PixelsWide * 4];
					canvasTexture.Texture.XNATexture.GetData<byte>(pixels);
				}
			}
			catch (Exception d)
			{
				// A read-back failure is reported to crash tracking only on API level 21 and
				// above, and the texture is still returned.
				if ((int)Android.OS.Build.VERSION.SdkInt >= 21)
					Microsoft.AppCenter.Crashes.Crashes.TrackError(d);
			}
			return canvasTexture.Texture;
		}


		public void ClearCanvas()
		{
			if (canvasTexture == null)
			{
				canvasTexture = new CocosSharp.CCRenderTexture(new CocosSharp.CCSize(Width * 2, Height * 2), new CocosSharp.CCSize(Width * 2, Height * 2));
				compositeTexture = new CocosSharp.CCRenderTexture(new CocosSharp.CCSize(Width * 2, Height * 2), new CocosSharp.CCSize(Width * 2, Height * 2));
			}
			// Clears to fully transparent black, with depth 1 and stencil 0.
			canvasTexture.BeginWithClear(0, 0, 0, 0, 1f, 0);
			canvasTexture.End();
			canvasTexture.ForceRender();
			// Marks the canvas dirty so the next capture rebakes from the cleared texture.
			SetPixelsDirty(true);
		}


		public void DrawThickSegment(float a, float b, float c, float d)
		{
			// Changes the shared draw colour, so later DrawLine calls also use alpha 0.7.
			DrawColor.A = 0.7f;
			Painter.BlendFunc = CocosSharp.CCBlendFunc.NonPremultiplied;
			Painter.DrawSegment(new CocosSharp.CCPoint(a * 2f, b * 2f), new CocosSharp.CCPoint(c * 2f, d * 2f), 3f, DrawColor, CocosSharp.CCLineCap.Round);
			SetPixelsDirty(true);
		}


		public void DrawLine(float a, float b, float c, float d)
		{
			DrawLineWidth(a, b, c, d, 3f);
		}


		public void DrawLineWidth(float a, float b, float c, float d, float e)
		{
			// Uses butt caps and keeps whatever blend function an earlier call left on Painter.
			Painter.DrawLine(new CocosSharp.CCPoint(a * 2f, b * 2f), new CocosSharp.CCPoint(c * 2f, d * 2f), e, (CocosSharp.CCColor4B)DrawColor, CocosSharp.CCLineCap.Butt);
			SetPixelsDirty(true);
		}


		public void DrawShadowSegment(float a, float b, float c, float d)
		{
			Painter.BlendFunc = CocosSharp.CCBlendFunc.NonPremultiplied;
			// A 9-wide translucent black stroke, three times the width of the normal line.
			Painter.DrawSegment(new CocosSharp.CCPoint(a * 2f, b * 2f), new CocosSharp.CCPoint(c * 2f, d * 2f), 9f, new CocosSharp.CCColor4F(0f, 0f, 0f, 0.6f), CocosSharp.CCLineCap.Round);
			SetPixelsDirty(true);
		}


		public void DrawBlackRect(int a, int b, int c, int d)
		{
			Painter.BlendFunc = CocosSharp.CCBlendFunc.NonPremultiplied;
			// The origin and the size are both doubled, so (10,10,5,5) covers 20,20 to 30,30 in
			// texture pixels.
			Painter.DrawRect(new CocosSharp.CCRect(a * 2, b * 2, c * 2, d * 2), (CocosSharp.CCColor4B)new CocosSharp.CCColor4F(0f, 0f, 0f, 1f));
			SetPixelsDirty(true);
		}


		public void SetDrawColor(CocosSharp.CCColor4F a)
		{
			DrawColor = a;
		}


		public void SetDrawColor(CocosSharp.CCColor4B a)
		{
			// Scales byte channels to the 0 to 1 range, so 255 becomes 1.0 and 128 about 0.502.
			DrawColor = new CocosSharp.CCColor4F(a.R / 255f, a.G / 255f, a.B / 255f, a.A / 255f);
		}


		public Storage.PropertyBag Plist()
		{
			Storage.PropertyBag a = new Storage.PropertyBag();
			a[Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(39978)] = Conversion.ObjectItem.FromValue(Uuid);
			a[Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(5220)] = Conversion.ObjectItem.ToNumberValue(Width);
			a[Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(5302)] = Conversion.ObjectItem.ToNumberValue(Height);
			a[Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(13928)] = Conversion.ObjectItem.ToBoolValue(GetSaveEnabled());
			a[Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(13940)] = Conversion.ObjectItem.ToBoolValue(KeepPixels);
			// Pixel data is stored only for retaining canvases. Image data that has not been
			// uploaded yet wins over the read-back buffer.
			if (KeepPixels)
			{
				if (imageData != null)
					a[Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(40834)] = imageData;
				else if (pixels != null)
					a[Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(40834)] = Conversion.ObjectItem.FromValue(pixels);
			}
			return a;
		}


		/// <summary>
		/// Initialize runs after Uuid is set, so no new id is generated. The `as` cast leaves
		/// imageData null when the entry is not image data.
		/// </summary>
		public void InitWithPlist(Storage.PropertyBag p)
		{
			Uuid = p[Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(39978)].ToString();
			Width = ExtensionMethods.MyExtensions.IntValue(p[Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(5220)]);
			Height = ExtensionMethods.MyExtensions.IntValue(p[Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(5302)]);
			SetSaveEnabled(ExtensionMethods.MyExtensions.BoolValue(p[Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(13928)]));
			KeepPixels = ExtensionMethods.MyExtensions.BoolValue(p[Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(13940)]);
			imageData = ((object)p[Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(40834)]) as Images.ImageData;
			Initialize();
			// Dirty forces the next capture to upload the restored bytes.
			SetPixelsDirty(true);
		}


		public RenderCanvas(Storage.PropertyBag a)
		{
			AppUtilities.AppHelper.InitLogging(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(40840));
			Uuid = a[Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(39978)].ToString();
			// Size is read as a float and truncated, so 99.9 becomes 99.
			Width = (int)ExtensionMethods.MyExtensions.FloatValue(a[Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(5220)]);
			Height = (int)ExtensionMethods.MyExtensions.FloatValue(a[Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(5302)]);
			SetSaveEnabled(ExtensionMethods.MyExtensions.BoolValue(a[Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(13928)]));
			KeepPixels = ExtensionMethods.MyExtensions.BoolValue(a[Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(13940)]);
			Initialize();
			// Assigned after Initialize, which does not touch imageData. Unlike InitWithPlist,
			// this cast fails when the entry holds another type.
			imageData = (Images.ImageData)a[Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(40834)];
			SetPixelsDirty(true);
		}


		public object AsObject()
		{
			return this;
		}


		/// <summary>
		/// Returns a new empty list each call, not the Items field.
		/// </summary>
		public Collections2.ObjectList CreateItems()
		{
			return new Collections2.ObjectList(System.Array.Empty<Conversion.ObjectItem>());
		}


		~RenderCanvas()
		{
			AppUtilities.AppHelper.InitLogging(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(40874));
		}


		/// <summary>
		/// These serialization overrides write nothing for this object.
		/// </summary>
		internal override void ToXml(StringBuilder a, int b)
		{
		}


		internal override void ToBinary(BinaryPlist.BinaryOutput a)
		{
		}


		internal override void ToASCII(StringBuilder a, int b)
		{
		}


		internal override void ToASCIIGnuStep(StringBuilder a, int b)
		{
		}


		public override bool Equals(Conversion.ObjectItem a)
		{
			// Equality is reference identity only.
			return (object)this == (object)a;
		}

	}
}
