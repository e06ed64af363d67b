/*
 * Sets up the game scene and routes touch and back-button input into a tree of ViewSprite views.
 * CreateScene builds one GameLayer, gives it a root ViewSprite the size of the layer, flips that
 * view vertically and scales it by the window's shorter side. A touch start is hit-tested against
 * the root's first subview, registered with ViewSprite's touch tracker and then sent to its
 * target. Move and end events look up the registered tracker and go to the same kind of receiver:
 * DeviceEnvironment for ObjectView targets, the view itself otherwise. A per-frame poll of the
 * gamepad Back button calls the app's exit callback.
 */
using System.Collections.Generic;
using App.Sync;
using AppUtilities;
using CocosSharp;
using Conversion;
using Effects2;
using Events;
using GameApp;
using Input;
using Microsoft.Xna.Framework.Input;
using TouchInput;

namespace Game.Scenes
{
	internal class GameLayer : CCLayer
	{
		CCEventListenerTouchAllAtOnce listener;

		/// <summary>
		/// Root of the view tree; the touch handlers dereference it, so CreateScene must set it
		/// before any touch arrives.
		/// </summary>
		private ViewSprite mView;

		public ViewSprite RootNode
		{
			get { return mView; }
			private set { mView = value; }
		}

		public static CCScene CreateScene(CCWindow mainWindow)
		{
			var mainScene = new CCScene(mainWindow);
			var winSize = mainWindow.WindowSizeInPixels;

			var layer = new GameLayer();
			mainScene.AddChild(layer, 0);
			// Created after the layer joins the scene, sized from the layer's bounding box.
			layer.RootNode = new ViewSprite(BriroVia.CGRect.Make(0, 0, layer.BoundingBox.Size.Width, layer.BoundingBox.Size.Height));

			AppHelper.InitLogging("SCALE TEST:" + layer.BoundingBox.Size.Width);

			layer.mView.ScaleY = -1;
			layer.AddChild(layer.mView, 0);
			// Anchoring at the origin makes the scale and the vertical flip pivot on the
			// bottom-left corner.
			layer.mView.AnchorPoint = new CCPoint (0, 0);

			//Scale by the shorter side of the window
			float minResolution = winSize.Height;
			if(winSize.Width < winSize.Height)
			{
				minResolution = winSize.Width;
			}

			// One factor on both axes keeps the aspect ratio, e.g. a 1280x720 window gives 720 /
			// 768 = 0.9375; the negative Y keeps the flip.
			layer.mView.ScaleX = minResolution / 768;
			layer.mView.ScaleY = -minResolution / 768;

			return mainScene;
		}

		public GameLayer() {
			listener = new CCEventListenerTouchAllAtOnce();
			listener.OnTouchesBegan = OnTouchesBegan;
			listener.OnTouchesMoved = OnTouchesMoved;
			listener.OnTouchesEnded = onTouchesEnded;
			// Cancelled touches share the end handler, so they are dispatched and released like
			// ended ones.
			listener.OnTouchesCancelled = onTouchesEnded;
			AddEventListener(listener);

            //Back button
            Schedule(CheckButtonState);
        }

        /// <summary>
        /// Latches while Back is held, so the exit callback fires once per press and is re-armed
        /// only after release.
        /// </summary>
        bool pressedBack = false;
        private void CheckButtonState(float fNow)
        {
            var buttonState = GamePad.GetState(Microsoft.Xna.Framework.PlayerIndex.One).Buttons.Back;
            if (buttonState == ButtonState.Pressed)
            {
                if (!pressedBack)
                {
                    CCLog.Log("Pressed Back");
                    pressedBack = true;
                    // The cast throws if the application delegate is not a GameAppDelegate.
                    var closemenu = ((GameAppDelegate)Window.Application.ApplicationDelegate).GetOnExit();
                    closemenu();
                }
            }
            else
            {
                if (pressedBack)
                    pressedBack = false;
            }
        }

        public void OnTouchesBegan (List<CCTouch> touches, CCEvent theEvent)
        {
            AppHelper.InitLogging ("... Touch Began");
            
            if (touches.Count > 1)
                AppHelper.InitLogging ("... More than expected");
            
            foreach (var touch in touches) {
                
                // While a progress view exists and accepts touches, new touches are ignored here.
                if (DeviceEnvironment.GetProgressView() != null)
                {
                    if (DeviceEnvironment.GetProgressView().getView().GetTouchEnabled())
                        continue;
                }

                // A touch that already has a Began tracker is skipped so it is not registered
                // twice.
                if (ViewSprite.GetTouchTracker(touch, TouchPhase.TouchPhase.Began) != null)
                {
                    continue;
                }
                
                CCPoint loc = touch.LocationOnScreen;
                loc = mView.WorldToParentspace(loc);

                // Example: first subview at logical X 612 gives offset 100, so a parent-space
                // point (700, -300) becomes (600, 300); negating Y undoes the flip.
                float offset = mView.GetSubviews()[0].GetLogicalPosition().X - 512;

                loc = new CCPoint(loc.X - offset, -loc.Y);

                var flyItem = mView.GetSubviews()[0].HitTest(loc);
                if(flyItem != null)
                {
                    // For this gesture node, its touch is switched off briefly so the root hit
                    // test finds what lies beneath; a result that is not an ObjectView falls back
                    // to the node, and touch is switched back on.
                    if (flyItem.GetChildIndex() == 23 && flyItem is GestureNode)
                    {
                        var superView_Paused = flyItem;
                        superView_Paused.SetTouchEnabled(false);

                        flyItem = mView.HitTest(loc);
                        superView_Paused.SetTouchEnabled(true);

                        if(!(flyItem is BriroVia.ObjectView))
                        {
                            flyItem = superView_Paused;
                        }
                    }
                    AppHelper.InitLogging("flyItem" + flyItem);
                    
                    // Dispatch happens only if the tracker accepts the touch; each event carries
                    // just this one tracker.
                    if(ViewSprite.RegisterTouch(touch, flyItem))
                    {
                        if(flyItem is BriroVia.ObjectView)
                            DeviceEnvironment.GetInstance().TouchesBegan(new TouchEvent(new ObjectItem[] { ViewSprite.GetTouchTracker(touch, TouchPhase.TouchPhase.Began) }));
                        else
                            flyItem.TouchesBegan(new TouchEvent(new ObjectItem[] { ViewSprite.GetTouchTracker(touch, TouchPhase.TouchPhase.Began) }));
                    }
                }
            }
        }

        private void OnTouchesMoved(List<CCTouch> touches, CCEvent theEvent) {
            foreach (var touch in touches) {
                TouchHandler typeTouch = ViewSprite.GetTouchTracker(touch, TouchPhase.TouchPhase.Moved);
                if (typeTouch != null)
                {
                    if(typeTouch.TargetView is BriroVia.ObjectView)
                        DeviceEnvironment.GetInstance().TouchesMoved(new TouchEvent(new ObjectItem[] { typeTouch }));
                    else
                        typeTouch.TargetView.TouchesMoved(new TouchEvent(new ObjectItem[] { typeTouch }));
                }
            }
        }

        private void onTouchesEnded(List<CCTouch> touches, CCEvent theEvent) {
            foreach (var touch in touches) {
                
                TouchHandler typeTouch = ViewSprite.GetTouchTracker(touch, TouchPhase.TouchPhase.Ended);
                if (typeTouch != null)
                {
                    if(typeTouch.TargetView is BriroVia.ObjectView)
                        DeviceEnvironment.GetInstance().TouchesEnded(new TouchEvent(new ObjectItem[] { typeTouch }));
                    else
                        typeTouch.TargetView.TouchesEnded(new TouchEvent(new ObjectItem[] { typeTouch }));
                }
                // Runs for every ended or cancelled touch, even one without a tracker, so tracker
                // state is cleared.
                ViewSprite.ReleaseTouch (touch);
            }
        }
	}
}
