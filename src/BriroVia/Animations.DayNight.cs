/*
 * Drives visual effects for room objects: a day/night light overlay, a rain-on-window layer and a
 * video TV. Daynight handles two cases. For one named object, Do_light_source places a light
 * sprite and the object takes the frame scale as its opacity. Any other object first gets its rain
 * layers built by CreateRainWindow, which stores them as temp objects, and later calls fade them
 * and start or stop their emitters by device state. Tv_init prepares a brush view and decodes the
 * video through Tv_init_video on first use, and Tv toggles playback. The methods share state
 * through the object's temp objects and named values, so a key written in one method must match
 * the key read in another.
 */
using System;
using CocosSharp;

namespace BriroVia
{
    partial class Animations
    {
        public static void Daynight(ObjectView objectView)
        {
            // The object whose name matches this resource string is the light overlay. Its sprite
            // is placed first, then it and an optional second named view take the frame scale as
            // opacity, and none of the rain logic runs for it.
            if (objectView.Object.Name.Equals(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(12542)))
            {
                float factor = App.Sync.DeviceEnvironment.FrameScale;
                Do_light_source(objectView);
                objectView.SetNormalizedOpacity(factor);

                // This lookup may find nothing, and a missing view is simply skipped.
                var sun = objectView.RoomView.FindObjectViewByName(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(12608));
                if (sun != null)
                {
                    sun.SetNormalizedOpacity(factor);
                }
                return;
            }

            ObjectView objectViewParent = objectView;

            // CreateRainWindow stores these three temp objects together: the wind emitter as
            // emitter, the slide emitter as fire and the rain view as mrain. Only mrain is tested
            // below.
            var emitter = (ParticleEmitter)objectViewParent.Object.TempObject(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(12634));
            var fire = (ParticleEmitter)objectView.Object.TempObject(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(12640));
            var mrain = (Effects2.ViewSprite)objectViewParent.Object.TempObject(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(12646));

            // Objects without this flag get no rain effect, and nothing is created for them.
            if (!objectViewParent.Object.Bool(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(12658)))
            {
                return;
            }

            // The first enabled call only builds the layers and returns, so fading starts on the
            // next call.
            if (mrain == null)
            {
                CreateRainWindow(objectViewParent);
                return;
            }

            ((CCNode)objectViewParent).Children[0].Opacity = (byte)0;

            // This node exists only if CreateRainWindow's flag check created it, so the
            // null-conditional covers windows that never got one.
            var aniSpriteView = (Effects2.ViewSprite)objectViewParent.Object.TempObject(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(12674));
            aniSpriteView?.SetNormalizedOpacity(App.Sync.DeviceEnvironment.FrameScale);

            // Each call moves the rain opacity by 0.01 toward 1 or toward 0, clamped, so a full
            // fade takes 100 calls; for example, 0.995 + 0.01 clamps to 1. Recording runs the
            // slide emitter and stops the wind emitter, debug does the reverse, and otherwise both
            // stop while the layer fades out.
            if (App.Sync.DeviceEnvironment.IsRecording)
            {
                mrain.SetNormalizedOpacity(Math.Min(mrain.GetNormalizedOpacity() + 0.01f, 1f));
                fire.Start();
                emitter.Stop();
            }
            else if (App.Sync.DeviceEnvironment.IsDebug)
            {
                mrain.SetNormalizedOpacity(Math.Min(mrain.GetNormalizedOpacity() + 0.01f, 1f));
                fire.Stop();
                emitter.Start();
            }
            else
            {
                mrain.SetNormalizedOpacity(Math.Max(mrain.GetNormalizedOpacity() - 0.01f, 0f));
                fire.Stop();
                emitter.Stop();
            }
        }

        /// <summary>
        /// Builds the rain layers on the window view: an empty container, then a rain view holding
        /// a half-opaque black shade 200 units wider than the object, a frame sprite node as
        /// presenter owner, and two particle emitters.
        /// </summary>
        public static void CreateRainWindow(ObjectView window)
        {
            ((CCNode)window).Children[0].Opacity = (byte)0;

            var Parent = new Effects2.ViewSprite(new CGRect(0, 0, window.Object.Width, window.Object.Height));
            window.AddSubview(Parent);

            var rainWindowView = new Effects2.ViewSprite(new CGRect(0, 0, window.Object.Width, window.Object.Height));
            window.AddSubview(rainWindowView);

            var shade = new Effects2.ViewSprite(new CGRect(0, 0, window.Object.Width + 200, window.Object.Height));
            shade.SetOutlineColor(Palette.ColorPalette.GetBlack());
            shade.SetNormalizedOpacity(0.5f);
            rainWindowView.AddSubview(shade);

            var frame = new Counters.SpriteNode();
            // The sprite name comes from the object's own string value, so each window can use its
            // own frame image. The sprite's content size sets the frame node's size.
            var sprite = Frames.SpriteCache.CreateFromName(window.Object.String(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(5206)));
            frame.Frame = new CGRect(0, 0, sprite.GetContentSize().Width, sprite.GetContentSize().Height);
            frame.SetContent(sprite.GetOrLoadSprite());
            rainWindowView.Presenter.Owner = frame;

            // The sequence node is made only when this flag is false. It is centred on the sprite
            // by using half its content size and is stored under the key Daynight reads as
            // aniSpriteView.
            if (!window.Object.Bool(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(12686)))
            {
                var field = new Actions2.SequenceNode(sprite);
                Parent.AddSubview(field);
                Parent.MoveToBottom(field);
                field.SetLogicalPosition(new CCPoint(sprite.GetContentSize().Width / 2, sprite.GetContentSize().Height / 2));
                window.Object.TempObject(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(12674), field);

                // When the device is muted, the node starts fully transparent.
                if (App.Sync.DeviceEnvironment.IsMuted)
                {
                    field.SetNormalizedOpacity(0f);
                }
            }

            // Both emitters span the widened area and start at point (512, 20) with arguments 40
            // and 5f. The slide emitter gets a resource-string argument, and the wind emitter gets
            // null.
            var emitter = new ParticleEmitter(new CGRect(0, 0, window.Object.Width + 200, window.Object.Height));
            rainWindowView.AddSubview(emitter);
            emitter.StartAtParticle(new CCPoint(512, 20), typeof(App.Particles.Slide.SlideView), 40, 5f, Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(12706));

            // These keys must match the ones Daynight reads back, or it will treat the window as
            // unbuilt or read the wrong emitter.
            window.Object.TempObject(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(12646), rainWindowView);
            window.Object.TempObject(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(12640), emitter);

            var windEmitter = new ParticleEmitter(new CGRect(0, 0, window.Object.Width + 200, window.Object.Height));
            rainWindowView.AddSubview(windEmitter);
            windEmitter.StartAtParticle(new CCPoint(512, 20), typeof(App.Particles.WindWide.WindWideView), 40, 5f, (string)null);

            window.Object.TempObject(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(12634), windEmitter);

            // Outside recording the rain view starts invisible, and Daynight fades it from there.
            if (!App.Sync.DeviceEnvironment.IsRecording)
            {
                rainWindowView.SetNormalizedOpacity(0f);
            }
        }

        /// <summary>
        /// Gives the object view a light sprite driven by two named source views, with the first
        /// taking priority when both exist. A third named view, if present, gets its own copy of
        /// the sprite.
        /// </summary>
        public static void Do_light_source(ObjectView objectView)
        {
            var sun = objectView?.RoomView.FindObjectViewByName(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(12740));
            var moon = objectView?.RoomView.FindObjectViewByName(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(12750));
            var lamp = objectView?.RoomView.FindObjectViewByName(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(12590));

            // Nothing at all happens unless GetOne() returns more than 1.
            if (App.Sync.DeviceEnvironment.GetOne() > 1)
            {
                // The light node is created only while the view has no Owner and a source has its
                // flag set. The first source's sprite name is used if that source exists,
                // otherwise the second's. The node is twice the sprite's content size.
                if ((sun != null || moon != null) && objectView?.Presenter.Owner == null)
                {
                    if (sun?.Object.BoolValue(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(12184)) == true || moon?.Object.BoolValue(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(12184)) == true)
                    {
                        var ls = sun != null ? Frames.SpriteCache.CreateFromName(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(12766)) : Frames.SpriteCache.CreateFromName(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(12808));

                        var lightNode = new Counters.SpriteNode();
                        lightNode.Frame = CGRect.Make(0, 0, ls.GetContentSize().Width * 2, ls.GetContentSize().Height * 2);
                        lightNode.SetContent(ls.GetOrLoadSprite());
                        objectView.Presenter.Owner = lightNode;

                        if (lamp != null)
                        {
                            var selfLightNode = new Counters.SpriteNode();
                            selfLightNode.Frame = CGRect.Make(0, 0, ls.GetContentSize().Width * 2, ls.GetContentSize().Height * 2);
                            selfLightNode.SetContent(ls.GetOrLoadSprite());

                            lamp.Presenter.Owner = selfLightNode;
                        }
                    }
                }

                // On each call the first source wins when both exist. With its flag set, the node
                // copies that view's scale and sits at a quarter of its position, so (400, 200)
                // gives (100, 50). With the flag cleared the Owner is dropped, so a later call
                // with the flag set creates a new node.
                if (sun != null)
                {
                    if (sun.Object.BoolValue(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(12184)))
                    {
                        var lightNode = objectView.Presenter.Owner;
                        lightNode.ScaleX = sun.ScaleX;
                        lightNode.ScaleY = sun.ScaleY;
                        lightNode.SetLocalPosition(new CCPoint(sun.GetLogicalPosition().X / 4, sun.GetLogicalPosition().Y / 4));
                    }
                    else
                    {
                        objectView.Presenter.Owner = null;
                    }
                }
                else if (moon != null)
                {
                    if (moon.Object.BoolValue(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(12184)))
                    {
                        var lightNode = objectView.Presenter.Owner;

                        // The scale is 4 divided by the object's number value; a value of 8 gives
                        // 0.5. The second source's point 35 units lower is converted into room
                        // space, quartered, then scaled. If the conversion leaves (400, 165)
                        // unchanged, the node lands at (50, 20.625).
                        float factor = (float)4 / (float)objectView.Object.NumberValue(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(8220));
                        lightNode.Scale = factor;

                        var orbitPosition = moon.RoomView.ConvertPointFrom(new CCPoint(moon.GetLogicalPosition().X, moon.GetLogicalPosition().Y - 35), moon.FindParentView());
                        lightNode.SetLocalPosition(new CCPoint(orbitPosition.X / 4 * factor, orbitPosition.Y / 4 * factor));

                        if (lamp != null)
                        {
                            // The lamp node gets a fixed scale of 4. Its position is the same
                            // lowered point converted into the lamp's own space, with no
                            // quartering.
                            var lampLightNode = lamp.Presenter.Owner;

                            factor = 4f;
                            lampLightNode.Scale = factor;

                            var orbitLampPosition = lamp.ConvertPointFrom(new CCPoint(moon.GetLogicalPosition().X, moon.GetLogicalPosition().Y - 35), moon.FindParentView());
                            lampLightNode.SetLocalPosition(new CCPoint(orbitLampPosition.X, orbitLampPosition.Y));
                        }
                    }
                    else
                    {
                        objectView.Presenter.Owner = null;
                    }
                }
                else
                {
                    // When neither source exists, the overlay node is removed.
                    objectView.Presenter.Owner = null;
                }
            }
        }

        /// <summary>
        /// Copies the bitmap's pixels into a managed array and uploads them as a Bgr565 texture
        /// without mip maps. The size is RowBytes times Height, so any row padding is included.
        /// </summary>
        public static CCTexture2D GetTexture2DFromBitmap(Microsoft.Xna.Framework.Graphics.GraphicsDevice graphicsDevice, Android.Graphics.Bitmap bitmap)
        {
            Microsoft.Xna.Framework.Graphics.Texture2D t = null;

            var size = bitmap.RowBytes * bitmap.Height;
            var buffer = Java.Nio.ByteBuffer.Allocate(size);

            bitmap.CopyPixelsToBuffer(buffer);
            // The copy leaves the buffer's position at its end; Rewind lets Get read from the
            // start.
            buffer.Rewind();

            // we need the backing array for SetData and .NET doesn't have a simple and cheap way to access that
            var data = new byte[size];
            buffer.Get(data);

            t = new Microsoft.Xna.Framework.Graphics.Texture2D(graphicsDevice, bitmap.Width, bitmap.Height, false, Microsoft.Xna.Framework.Graphics.SurfaceFormat.Bgr565);

            t.SetData(data);

            return new CCTexture2D(t);
        }

        /// <summary>
        /// Reads a video asset whose path is two resource strings around the object's string value,
        /// then decodes it. On success it stores the decoder, the raw bytes, the consumed position,
        /// frame index 0 and a fresh clock on the object.
        /// </summary>
        public static void Tv_init_video(ObjectView tv)
        {
            var assets = Android.App.Application.Context.Assets;

            var afd = assets.OpenFd(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(12842) + tv.Object.StringValue(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(12862)) + Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(12876));

            byte[] buffer;
            using (var reader = new System.IO.BinaryReader(assets.Open(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(12842) + tv.Object.StringValue(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(12862)) + Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(12876))))
            {
                buffer = reader.ReadBytes((int)afd.Length);
            }

            NativeBuffers.NativeBuffer video = new NativeBuffers.NativeBuffer();
            // The asset length is recorded before decoding, so it is set even if decoding fails.
            tv.Object.NumberValue(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(12890), afd.Length);

            int bytePos = 0;
            Status.NativeBridge.DecodeStatus status;
            do
            {
                // Each pass advances bytePos by the count the decoder reports. Only Completed or
                // Failed ends the loop.
                status = video.Decode(buffer, bytePos, buffer.Length, out int bytesUnParsed);
                bytePos += bytesUnParsed;
            }
            while (status != Status.NativeBridge.DecodeStatus.Completed && status != Status.NativeBridge.DecodeStatus.Failed);

            // On failure only a log call runs and nothing is stored, so Tv_init still finds no
            // decoder.
            if (status == Status.NativeBridge.DecodeStatus.Failed)
            {
                AppUtilities.AppHelper.InitLogging(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(12912));
                return;
            }

            AppUtilities.AppHelper.InitLogging(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(12956));

            tv.Object.TempObject(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(12994), video);
            tv.Object.TempObject("file.b", buffer);
            tv.Object.NumberValue("file.d", bytePos);
            tv.Object.NumberValue("file.i", 0);
            tv.Object.ObjectValue("RE", new Clocks.ClockSource(DateTime.UtcNow));

            afd.Close();
        }

        /// <summary>
        /// Resets the clock and frame index and makes sure a decoder exists. It then adds a brush
        /// view at the bottom with ZOrder -1000, stored as "vlc.aspx".
        /// </summary>
        public static void Tv_init(ObjectView tv)
        {
            tv.SetUsesRenderTexture(true);
            tv.Object.ObjectValue("RE", new Clocks.ClockSource(DateTime.UtcNow));
            tv.Object.NumberValue("file.i", 0);

            var video = tv.Object.TempObject(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(12994)) as NativeBuffers.NativeBuffer;
            if (video == null)
            {
                Tv_init_video(tv);
                video = tv.Object.TempObject(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(12994)) as NativeBuffers.NativeBuffer;
            }

            var brush = new Effects2.ViewSprite(tv.GetContentBounds());
            tv.Object.TempObject("vlc.aspx", brush);
            tv.AddSubview(brush);
            tv.MoveToBottom(brush);

            ((CocosSharp.CCNode)tv).AnchorPoint = ((CocosSharp.CCNode)tv).AnchorPoint;
            brush.ZOrder = -1000;

            // If decoding failed, the brush keeps the TV's own content bounds.
            if (video == null)
            {
                return;
            }

            // A valid layout sizes the brush from its Height and Offset; otherwise the decoder's
            // column and row byte counts are used.
            var layout = video.GetLayout();
            if (layout.IsValid)
            {
                brush.SetContentBounds(new CGRect(0, 0, layout.Height, layout.Offset));
            }
            else
            {
                brush.SetContentBounds(new CGRect(0, 0, video.GetColumnBytes(), video.GetRowBytes()));
            }
        }

        /// <summary>
        /// Toggles the "canavas.game" flag. Turning it on also restarts the clock and frame index,
        /// while turning it off leaves both as they were.
        /// </summary>
        public static void Tv(ObjectView tv)
        {
            if (tv.Object.BoolValue("canavas.game"))
            {
                tv.Object.BoolValue("canavas.game", false);
            }
            else
            {
                tv.Object.BoolValue("canavas.game", true);
                tv.Object.ObjectValue("RE", new Clocks.ClockSource(DateTime.UtcNow));
                //Reset
                tv.Object.NumberValue("file.i", 0);
            }
        }
    }
}
