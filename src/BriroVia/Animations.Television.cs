/*
 * Advances a television object's video to match a clock and shows the current frame on its sprite.
 * Per-object state (read position, frame index, pixel arrays, texture) is kept in the object's
 * temp and number values, so each call resumes where the last one stopped. Tv_init creates the
 * sprite when it is missing, and Tv_init_video restarts playback when input runs out or a frame
 * copy fails.
 */
using AppUtilities;
using CocosSharp;
using Effects2;
using Clocks;
using Microsoft.Xna.Framework.Graphics;
using Nb4W4rDicAHvwKk6dq7;
using NativeBuffers;
using System;
using ResourceStrings = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq;

namespace BriroVia
{
	internal partial class Animations
	{
		public static void Tv_android(ObjectView tv)
		{
			ViewSprite vlc = tv.Object.TempObject("vlc.aspx") as ViewSprite;
			if (vlc is null)
			{
				Tv_init(tv);
				vlc = tv.Object.TempObject("vlc.aspx") as ViewSprite;
			}
			// When this flag is off, the sprite is hidden and nothing is decoded.
			if (!tv.Object.BoolValue("canavas.game"))
			{
				vlc.SetIsHidden(true);
				return;
			}
			int fi = (int)tv.Object.NumberValue("file.i");
			NativeBuffer buffer = tv.Object.TempObject(ResourceStrings.ReadResourceString(12994)) as NativeBuffer;
			if (buffer == null)
				return;
			byte[] b = tv.Object.TempObject("file.b") as byte[];
			uint fd = (uint)tv.Object.NumberValue("file.d");
			ClockSource clock
				= tv.Object.ObjectValue("RE") as ClockSource;
			// Elapsed seconds are now minus the clock time; at 24 per second, a clock 2.5 s behind
			// now gives target frame 60.
			TimeSpan ts = clock.GetTime().Subtract(DateTime.UtcNow);
			double rs = -ts.TotalMilliseconds / 1000;
			int ar = (int)Math.Round(rs * 24);
			// Already on the target frame, so the current texture is kept.
			if (fi == ar) return;
			vlc.SetIsHidden(false);
			vlc.MarkDirty();
			while (fi < ar)
			{
				int frames;
				var e = buffer.Decode(b, (int)fd, (int)(b.Length - fd), out frames);
				fd += (uint)frames;
				if (fd >= b.Length)
				{
					AppHelper.InitLogging(ResourceStrings.ReadResourceString(13096));
					Tv_init_video(tv);
					return;
				}
				// Only successful decodes count as frames, but failed ones still move the read
				// position forward.
				if (e == Status.NativeBridge.DecodeStatus.Success) fi++;
			}
			tv.Object.NumberValue("file.d", fd);
			tv.Object.NumberValue("file.i", fi);
			int[] fr = (int[])tv.Object.TempObject("fr.texa");
			int[] rows = (int[])tv.Object.TempObject(ResourceStrings.ReadResourceString(13144));
			Texture2D t = (Texture2D)tv.Object.TempObject("t.tex");
			NativeBuffer.BufferLayout layout = buffer.GetLayout();
			// The pixel arrays and texture are made once and cached; the texture size follows the
			// layout when it is valid.
			if (fr == null)
			{
				fr = new int[buffer.GetColumnBytes() * buffer.GetRowBytes()];
				tv.Object.TempObject("fr.texa", fr);
				rows = new int[layout.Height * layout.Offset];
				tv.Object.TempObject(ResourceStrings.ReadResourceString(13144), rows);
				if (!layout.IsValid)
				{
					t = new Texture2D(CCApplication.XnaDeviceManager.GraphicsDevice, buffer.GetColumnBytes(), buffer.GetRowBytes(), false, SurfaceFormat.Color);
				}
				else
				{
					t = new Texture2D(CCApplication.XnaDeviceManager.GraphicsDevice, layout.Height, layout.Offset, false, SurfaceFormat.Color);
				}
				tv.Object.TempObject("t.tex", t);
			}
			if (!buffer.CopyInto(ref fr))
			{
				AppHelper.InitLogging(ResourceStrings.ReadResourceString(13174));
				Tv_init_video(tv);
				return;
			}
			if (!layout.IsValid)
			{
				t.SetData(fr);
				vlc.Presenter.SetContent(t);
				return;
			}
			int stride = buffer.GetColumnBytes();
			// Copies layout.Height ints from each source row, stepping by the column count, into
			// tightly packed rows for the texture.
			for (var i = 0; i < layout.Offset; i++)
			{
				Buffer.BlockCopy(fr, i * stride * 4, rows, i * layout.Height * 4, layout.Height * 4);
			}
			t.SetData(rows, 0, layout.Height * layout.Offset);
			vlc.Presenter.SetContent(t);
		}
	}
}
