
/*
 * Builds and drives a 1024×768 title screen for a CocosSharp scene, and switches it to and from a
 * full-size panel (MainLayer) that sits above every other view. The constructor and BuildRoot
 * create the scaled root, background, play button and MainLayer, adding sign and logo sprites;
 * BuildLayout then adds the gate button with its hold meter, version label, spinner, info button
 * and a downloaded banner, and starts the hint animation. Two flags gate every transition:
 * IsActive is true while the title is showing, and IsBusy is true while an animated switch runs.
 * SwitchToPanel and SetOverlayVisible are the two directions of that switch, each with an
 * immediate path and an animated path ending in a completion callback. A press-and-hold on the
 * gate button drains a progress bar each frame, and the release decides which parent menu to open.
 */
namespace SplashScreens
{
	internal class SplashScene
	{
		/// <summary>
		/// Must be set before a gate hold completes, because CheckSessionTimeout and CloseGate call
		/// OpenParentMenu on it without a null check.
		/// </summary>
		public GamePlacement.GameScene Popup { get; set; }

		private Actions2.SequenceNode itemNodeA;

		private Actions2.SequenceNode itemNodeB;

		private Actions2.SequenceNode firstHintNode;

		private Actions2.SequenceNode secondHintNode;

		private Actions2.SequenceNode thirdHintNode;

		private Actions2.SequenceNode fourthHintNode;

		private Actions2.SequenceNode signNode;

		private Effects2.ViewSprite hintContainer;

		private TouchInput.GestureNode playButton;

		private TouchInput.GestureNode hintButton;

		private Actions2.SequenceNode backgroundNode;

		private Actions2.SequenceNode spinnerNode;

		private Effects2.ViewSprite contentContainer;

		private Actions2.SequenceNode overlayNode;

		private Actions2.SequenceNode bannerNode;

		private TextLabels.LabelView bannerLabel;

		private Effects2.ViewSprite sceneRoot;

		private Actions2.SequenceNode logoNode;

		private TouchInput.GestureNode parentGateButton;

		private TouchInput.GestureNode extraButton;

		/// <summary>
		/// Set true by the constructor and cleared by StartHintAnimation, so the hint animation
		/// runs at most once per instance.
		/// </summary>
		private bool isFirstShow;

		private TouchInput.GestureNode secondaryButton;

		private Effects2.ViewSprite dimmingView;

		private TextLabels.LabelView statusLabel;

		/// <summary>
		/// Holds a value from touch down on the gate button until CancelHold clears it;
		/// UpdateHoldProgress treats any value as "still holding".
		/// </summary>
		private System.Nullable<System.DateTime> holdStartTime;

		private BriroVia.ParticleEmitter ambientEmitter;

		private BriroVia.ParticleEmitter sparkleEmitter;

		private BriroVia.ParticleEmitter burstEmitter;

		private Effects2.ViewSprite holdProgressBar;

		private CocosSharp.CCSprite previewSprite;

		public Effects2.ViewSprite MainLayer { get; private set; }

		/// <summary>
		/// True while the title is showing. Set by the constructor and by SetOverlayVisible;
		/// cleared by SwitchToPanel. Each switch method returns early unless this flag matches its
		/// starting state.
		/// </summary>
		public bool IsActive { get; private set; }

		/// <summary>
		/// True only while an animated switch runs. Its completion callback (OnPanelShown or
		/// OnPanelHidden) clears it, and both switch methods ignore calls until then.
		/// </summary>
		public bool IsBusy { get; private set; }

		public SplashScene()
		{
			// BuildRoot has to run first: it creates sceneRoot and MainLayer, and the sign and
			// logo below are added to and ordered against them.
			this.BuildRoot();
			this.IsActive = true;
			this.isFirstShow = true;
			Frames.SpriteCache signSprite = Frames.SpriteCache.CreateFromName(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(8504));
			this.signNode = new Actions2.SequenceNode(signSprite);
			this.signNode.Presenter.ApplyAnchor(new CocosSharp.CCPoint(0.5f, 0f));
			// UseWideLayout returns true, so the native-size frame is used; the other branch
			// scales the same rect by 480/1024 = 0.46875, e.g. 386 → 180.9375 and 110 → 51.5625.
			if (this.UseWideLayout())
			{
				this.signNode.SetFrameRect(new BriroVia.CGRect(386f, 110f, signSprite.GetContentSize().Width, signSprite.GetContentSize().Height));
			}
			else
			{
				this.signNode.SetFrameRect(new BriroVia.CGRect(180.9375f, 51.5625f, signSprite.GetContentSize().Width * 480f / 1024f, signSprite.GetContentSize().Height * 480f / 1024f));
			}
			this.SceneRoot2.AddSubview(this.signNode);
			// -5.729578 is -0.1 radian expressed in degrees; the repeating TiltSign animation
			// later swings between this angle and its own.
			this.signNode.SetRotationAngle(-5.729578f);
			// With the 1024-wide root, x = 512 + 106.5 = 618.5. The anchor set above is
			// bottom-centre, so y 110 places the sign's bottom edge.
			this.signNode.SetLogicalPosition(new CocosSharp.CCPoint(this.SceneRoot2.GetContentBounds().Size.Width / 2f + 106.5f, 110f));
			Frames.SpriteCache logoSprite = Frames.SpriteCache.CreateFromName(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(8528));
			this.logoNode = new Actions2.SequenceNode(logoSprite);
			if (this.UseWideLayout())
			{
				this.logoNode.SetFrameRect(new BriroVia.CGRect(573f, 90f, logoSprite.GetContentSize().Width, logoSprite.GetContentSize().Height));
			}
			else
			{
				this.logoNode.SetFrameRect(new BriroVia.CGRect(268.59375f, 42f, logoSprite.GetContentSize().Width * 480f / 1024f, logoSprite.GetContentSize().Height * 480f / 1024f));
			}
			// Same rule as the sign, giving x = 512 + 92.5 = 604.5 on the 1024-wide root.
			this.logoNode.SetLogicalPosition(new CocosSharp.CCPoint(this.SceneRoot2.GetContentBounds().Size.Width / 2f + 92.5f, 114f));
			if (this.UseExtendedLayout())
			{
				this.logoNode.SetLogicalPosition(new CocosSharp.CCPoint(this.logoNode.GetLogicalPosition().X + 50f, this.logoNode.GetLogicalPosition().Y));
				this.signNode.SetLogicalPosition(new CocosSharp.CCPoint(this.signNode.GetLogicalPosition().X + 50f, this.signNode.GetLogicalPosition().Y));
			}
			this.SceneRoot2.AddSubview(this.logoNode);
			// Raises MainLayer above the sign and logo that were just added, so the panel covers
			// them when it is shown.
			this.SceneRoot2.MoveToTop(this.MainLayer);
		}

		/// <summary>
		/// Performs the same size calculation as BuildRoot, but creates only the root and
		/// MainLayer, with no background and no play button.
		/// </summary>
		private void BuildScaledRoot()
		{
			AppUtilities.AppHelper.InitLogging(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(8546));
			CocosSharp.CCSize size = new CocosSharp.CCSize(1024f, 768f);
			float width = size.Width;
			float height = size.Height;
			if (width < height)
			{
				width = height;
				height = size.Width;
			}
			float scaleX = 1f;
			float scaleY = 1f;
			AppUtilities.AppHelper.InitLogging(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(8588) + width.ToString() + Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(8596) + height.ToString());
			CocosSharp.CCSize targetSize = new CocosSharp.CCSize(1024f, 768f);
			AppUtilities.AppHelper.InitLogging(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(8606) + targetSize.Width.ToString() + Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(8596) + targetSize.Height.ToString());
			if (targetSize.Width != width)
			{
				scaleY = targetSize.Width / width;
			}
			if (targetSize.Height != height)
			{
				scaleX = targetSize.Height / height;
			}
			float originalHeight = height;
			float originalWidth = width;
			width /= height / 768f;
			height = width / originalWidth * originalHeight;
			width /= scaleX;
			height /= scaleY;
			AppUtilities.AppHelper.InitLogging(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(8624) + scaleX.ToString() + Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(8642) + scaleY.ToString());
			AppUtilities.AppHelper.InitLogging(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(8662) + width.ToString() + Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(8596) + height.ToString());
			this.sceneRoot = new Effects2.ViewSprite(new BriroVia.CGRect(0f, 0f, width, height));
			((CocosSharp.CCNode)this.sceneRoot).ScaleX = scaleX;
			((CocosSharp.CCNode)this.sceneRoot).ScaleY = scaleY;
			this.MainLayer = new Effects2.ViewSprite(new BriroVia.CGRect(0f, 0f, 1024f, 768f));
		}

		private void BuildRoot()
		{
			CocosSharp.CCSize size = new CocosSharp.CCSize(1024f, 768f);
			float width = size.Width;
			float height = size.Height;
			// Makes width the longer side. With the fixed 1024×768 input, no swap happens.
			if (width < height)
			{
				width = height;
				height = size.Width;
			}
			float scaleX = 1f;
			float scaleY = 1f;
			AppUtilities.AppHelper.InitLogging(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(8588) + width.ToString() + Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(8596) + height.ToString());
			CocosSharp.CCSize targetSize = new CocosSharp.CCSize(1024f, 768f);
			AppUtilities.AppHelper.InitLogging(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(8606) + targetSize.Width.ToString() + Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(8596) + targetSize.Height.ToString());
			// scaleY is derived from the widths and scaleX from the heights. Because the target
			// equals the input, both stay 1.
			if (targetSize.Width != width)
			{
				scaleY = targetSize.Width / width;
			}
			if (targetSize.Height != height)
			{
				scaleX = targetSize.Height / height;
			}
			float originalHeight = height;
			float originalWidth = width;
			// Worked through: width = 1024 / (768 / 768) = 1024, and height = 1024 / 1024 × 768 =
			// 768. Dividing by scales of 1 leaves a 1024×768 root.
			width /= height / 768f;
			height = width / originalWidth * originalHeight;
			width /= scaleX;
			height /= scaleY;
			AppUtilities.AppHelper.InitLogging(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(8624) + scaleX.ToString() + Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(8642) + scaleY.ToString());
			AppUtilities.AppHelper.InitLogging(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(8662) + width.ToString() + Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(8596) + height.ToString());
			this.sceneRoot = new Effects2.ViewSprite(new BriroVia.CGRect(0f, 0f, width, height));
			((CocosSharp.CCNode)this.sceneRoot).ScaleX = scaleX;
			((CocosSharp.CCNode)this.sceneRoot).ScaleY = scaleY;
			this.backgroundNode = new Actions2.SequenceNode(Frames.SpriteCache.CreateFromName(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(8682)));
			this.sceneRoot.AddSubview(this.backgroundNode);
			Actions2.SequenceNode background = this.backgroundNode;
			background.SetLogicalPosition(new CocosSharp.CCPoint(width / 2f, height / 2f));
			// Scales the background so its width fills the root. The clamp keeps it from shrinking
			// below native size: a 2048-wide image would get 0.5 and be reset to 1.
			background.SetUniformBaseScale(width / background.GetContentBounds().size.Width);
			if (background.GetBaseScaleX() < 1f)
			{
				background.SetUniformBaseScale(1f);
			}
			// MainLayer is added after the play button and given ZOrder 1000, so it draws above
			// the root's other children.
			this.MainLayer = new Effects2.ViewSprite(new BriroVia.CGRect(0f, 0f, 1024f, 768f));
			this.playButton = new TouchInput.GestureNode();
			Frames.SpriteCache playSprite = Frames.SpriteCache.CreateFromName(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(8720));
			this.playButton.ConfigureSprite(playSprite, TextLayout.TextAlignment.Normal);
			this.sceneRoot.AddSubview(this.playButton);
			// A tap on the play button goes through HidePanel to SwitchToPanel(false), which is
			// the animated path that brings MainLayer in.
			this.playButton.RegisterAction(new System.Action(this.HidePanel), Input.TouchFlags.TouchUpInside);
			this.playButton.SetFrameRect(new BriroVia.CGRect(0f, 0f, playSprite.GetContentSize().Width, playSprite.GetContentSize().Height));
			// On the 1024×768 root, this places the button at (824, 568), 200 units in from the
			// right and from the top bound.
			this.playButton.SetLogicalPosition(new CocosSharp.CCPoint(width - 200f, height - 200f));
			this.sceneRoot.AddSubview(this.MainLayer);
			this.MainLayer.Presenter.ZOrder = 1000;
		}

		public Effects2.ViewSprite SceneRoot2
		{
			get
			{
				return this.sceneRoot;
			}
		}

		/// <summary>
		/// Requires BuildLayout first, since it uses spinnerNode and parentGateButton. The spinner
		/// turns -90° every 0.5 s, one full turn each 2 s, and keeps turning until OnIntroCompleted
		/// stops all its actions.
		/// </summary>
		public void StartSpinner()
		{
			this.parentGateButton.SetIsHidden(true);
			this.playButton.SetIsHidden(true);
			this.spinnerNode.SetNormalizedOpacity(1f);
			this.playButton.SetNormalizedOpacity(0f);
			this.parentGateButton.SetNormalizedOpacity(0f);
			CocosSharp.CCRotateBy ccrotateBy = new CocosSharp.CCRotateBy(0.5f, -90f);
			CocosSharp.CCRepeatForever action = new CocosSharp.CCRepeatForever(ccrotateBy);
			((CocosSharp.CCNode)this.spinnerNode).RunAction(action);
		}

		public void PlayIntro()
		{
			// Unhides the buttons that StartSpinner hid. The OnIntroStep block cross-fades the
			// spinner out and the buttons in, and the completion callback stops the spinner's
			// rotation.
			this.parentGateButton.SetIsHidden(false);
			this.playButton.SetIsHidden(false);
			Effects2.ViewSprite.RunAnimationCore(1.0, 0.25, Easing.EaseType.CurveEaseInOut, new System.Action(this.OnIntroStep), new System.Action<bool>(this.OnIntroCompleted));
		}

		private void OnIntroFinished()
		{
		}

		public void ShowPanel()
		{
			this.SwitchToPanel(true);
		}

		public void HidePanel()
		{
			this.SwitchToPanel(false);
		}

		/// <summary>
		/// Returns true, so every UseWideLayout check in this class takes the wide branch.
		/// UseExtendedLayout returns false, so the branches it guards are not reached.
		/// </summary>
		private bool UseWideLayout()
		{
			return true;
		}

		private bool UseExtendedLayout()
		{
			return false;
		}

		/// <summary>
		/// Runs only while the title is active and no switch is in progress. Both buttons lose
		/// touch and the emitters, if present, freeze before either path, so the title takes no
		/// input during the change.
		/// </summary>
		private void SwitchToPanel(bool immediately)
		{
			if (this.IsBusy)
			{
				return;
			}
			if (!this.IsActive)
			{
				return;
			}
			AppUtilities.AppHelper.InitLogging(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(8756));
			App.Host.MainActivity.ApplyImmersiveFlags(App.Sync.DeviceEnvironment.CurrentActivity);
			this.playButton.EnableTouch(false);
			this.parentGateButton.EnableTouch(false);
			BriroVia.ParticleEmitter ambient = this.ambientEmitter;
			if (ambient != null)
			{
				ambient.Freeze();
			}
			BriroVia.ParticleEmitter sparkle = this.sparkleEmitter;
			if (sparkle != null)
			{
				sparkle.Freeze();
			}
			// IsBusy is set before the animation starts, so repeated taps are dropped until
			// OnPanelShown clears it. IsActive drops at once, which also makes a second
			// SwitchToPanel call return.
			if (!immediately)
			{
				float delay = 0f;
				this.IsBusy = true;
				this.IsActive = false;
				Effects2.ViewSprite.RunAnimationCore(1.0, delay, Easing.EaseType.CurveEaseInOut, new System.Action(this.AnimatePanelIn), new System.Action<bool>(this.OnPanelShown));
				return;
			}
			if (this.UseWideLayout())
			{
				// Centres MainLayer in its parent. For the 1024×768 root, that is (512, 384).
				this.MainLayer.SetLogicalPosition(new CocosSharp.CCPoint(this.MainLayer.FindParentView().GetContentBounds().size.Width / 2f, this.MainLayer.FindParentView().GetContentBounds().size.Height / 2f));
			}
			else if (this.UseExtendedLayout())
			{
				this.MainLayer.SetLogicalPosition(new CocosSharp.CCPoint(280f, 160f));
				this.dimmingView.SetNormalizedOpacity(1f);
				this.dimmingView.SetTouchEnabled(true);
			}
			else
			{
				this.MainLayer.SetLogicalPosition(new CocosSharp.CCPoint(240f, 160f));
			}
			this.MainLayer.SetNormalizedOpacity(1f);
			// The immediate path repeats AnimatePanelIn and OnPanelShown inline. It restores
			// MainLayer's transform, undoing the 0.5 scale and 3° tilt left by the hidden state,
			// then hides every other subview.
			this.MainLayer.ResetTransform();
			foreach (Effects2.ViewSprite view in this.SceneRoot2.GetSubviews())
			{
				if (view != this.MainLayer)
				{
					view.SetIsHidden(true);
				}
			}
			((CocosSharp.CCNode)this.backgroundNode).Visible = false;
			this.MainLayer.SetTouchEnabled(true);
			this.IsActive = false;
		}

		public void ShowOverlay()
		{
			this.SetOverlayVisible(true);
		}

		public void HideOverlay()
		{
			this.SetOverlayVisible(false);
		}

		/// <summary>
		/// Runs only while the panel is shown (IsActive false) and no switch is in progress.
		/// ShowOverlay passes true for the immediate path, and HideOverlay passes false for the
		/// animated one.
		/// </summary>
		public void SetOverlayVisible(bool immediately)
		{
			if (this.IsBusy)
			{
				return;
			}
			if (this.IsActive)
			{
				return;
			}
			AppUtilities.AppHelper.InitLogging(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(8800));
			App.Sync.DeviceEnvironment.Options.ApplyToGroup(App.Sync.DeviceEnvironment.Options.CurrentRoom);
			// OnPanelClosed runs while IsActive is still false, so ShowHousePicture sets the
			// overlay to opacity 0. Both paths below then raise it to 1.
			this.OnPanelClosed();
			// When GetOne() returns 0, the immediate path is used whatever the caller passed.
			if (App.Sync.DeviceEnvironment.GetOne() == 0)
			{
				immediately = true;
			}
			this.IsActive = true;
			BriroVia.ParticleEmitter ambient = this.ambientEmitter;
			if (ambient != null)
			{
				ambient.Resume();
			}
			BriroVia.ParticleEmitter sparkle = this.sparkleEmitter;
			if (sparkle != null)
			{
				sparkle.Resume();
			}
			// Unhides every title view except MainLayer and bannerNode. The banner keeps whatever
			// hidden state ShowBanner gave it.
			foreach (Effects2.ViewSprite view in this.SceneRoot2.GetSubviews())
			{
				if (view == this.MainLayer || view == this.bannerNode)
				{
					continue;
				}
				view.SetIsHidden(false);
			}
			((CocosSharp.CCNode)this.backgroundNode).Visible = true;
			this.MainLayer.SetTouchEnabled(false);
			// On the animated path, the buttons stay disabled until OnPanelHidden re-enables them
			// and clears IsBusy.
			if (!immediately)
			{
				this.IsBusy = true;
				Effects2.ViewSprite.RunAnimationCore(0.5, 0.0, Easing.EaseType.CurveEaseOut | Easing.EaseType.AllowUserInteraction, new System.Action(this.AnimatePanelOut), new System.Action<bool>(this.OnPanelHidden));
				return;
			}
			// Mirrors AnimatePanelOut, then re-enables the buttons as OnPanelHidden would.
			// MainLayer is parked at (765, 236), invisible, at half scale and tilted 3°.
			if (this.UseWideLayout())
			{
				this.MainLayer.SetLogicalPosition(new CocosSharp.CCPoint(765f, 236f));
			}
			else
			{
				// 110.625 is 236 × 0.46875, the narrow layout's scale factor.
				this.MainLayer.SetLogicalPosition(new CocosSharp.CCPoint(358.125f, 110.625f));
				this.MainLayer.SetContentBounds(new BriroVia.CGRect(0f, 0f, 480f, 320f));
				this.dimmingView.SetNormalizedOpacity(0f);
				this.dimmingView.SetTouchEnabled(false);
			}
			this.MainLayer.SetNormalizedOpacity(0f);
			if (this.overlayNode != null)
			{
				this.overlayNode.SetNormalizedOpacity(1f);
			}
			this.MainLayer.SetRotationAngle(3f);
			this.MainLayer.SetUniformBaseScale(0.5f);
			this.playButton.EnableTouch(true);
			this.parentGateButton.EnableTouch(true);
		}

		public void OnPanelClosed()
		{
			// Passes the current room's Target, or null when Options or CurrentRoom is missing.
			// ShowHousePicture then returns without changes.
			this.ShowHousePicture(App.Sync.DeviceEnvironment.Options == null || App.Sync.DeviceEnvironment.Options.CurrentRoom == null ? null : App.Sync.DeviceEnvironment.Options.CurrentRoom.Target);
		}

		/// <summary>
		/// Returns at once when GetOne() is 0 or this is not the first show. Otherwise it clears
		/// the hint container, refreshes the house picture and starts the pulse and timer
		/// animations.
		/// </summary>
		public void StartHintAnimation()
		{
			if (App.Sync.DeviceEnvironment.GetOne() == 0)
			{
				return;
			}
			if (!this.isFirstShow)
			{
				return;
			}
			if (this.hintContainer != null)
			{
				foreach (Effects2.ViewSprite view in this.hintContainer.GetSubviews())
				{
					view.RemoveFromSuperview();
				}
			}
			this.OnPanelClosed();
			this.playButton.ResetTransform();
			// The play button swings repeatedly between its reset scale and PulsePlayButton's
			// 1.03, because of the Repeat and Autoreverse flags.
			Effects2.ViewSprite.RunAnimationCore(0.9, 2.0, Easing.EaseType.AllowUserInteraction | Easing.EaseType.Repeat | Easing.EaseType.Autoreverse, new System.Action(this.PulsePlayButton), null);
			if (this.secondHintNode != null)
			{
				// Both hint nodes move 40 units along y, but only when secondHintNode exists.
				this.secondHintNode.SetLogicalPosition(new CocosSharp.CCPoint(this.secondHintNode.GetLogicalPosition().X, this.secondHintNode.GetLogicalPosition().Y + 40f));
				this.firstHintNode.SetLogicalPosition(new CocosSharp.CCPoint(this.firstHintNode.GetLogicalPosition().X, this.firstHintNode.GetLogicalPosition().Y + 40f));
			}
			// The empty block acts as a timer: when this animation ends, OnHintAnimationFinished
			// starts the repeating sign tilt.
			Effects2.ViewSprite.RunAnimationCore(1.6, 0.0, Easing.EaseType.AllowUserInteraction, delegate
			{
			}, new System.Action<bool>(this.OnHintAnimationFinished));
			this.isFirstShow = false;
		}

		private void ClearHints()
		{
		}

		private void ShowBanner(Storage.PropertyBag data)
		{
			this.bannerNode.FindParentView().MoveToTop(this.bannerNode);
			// The label text comes from a PropertyBag nested inside data, looked up by two
			// resource-string keys in turn.
			this.bannerLabel.SetText(((Storage.PropertyBag)data[Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(8850)])[Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(8862)].ToString());
			// Sets the banner's x to minus half its width, which SlideBannerIn then makes plus
			// half. For a width of 300, that is a slide from -150 to 150 over 1 s.
			this.bannerNode.SetLogicalPosition(new CocosSharp.CCPoint(-this.bannerNode.GetFrameRect().size.Width / 2f, this.bannerNode.GetLogicalPosition().Y));
			this.bannerNode.SetIsHidden(false);
			this.bannerNode.SetTouchEnabled(true);
			Effects2.ViewSprite.RunAnimation(1.0, new System.Action(this.SlideBannerIn));
		}

		private void HideBannerLater()
		{
			// Slides the banner back to ShowBanner's starting x. It stays unhidden and touchable.
			Effects2.ViewSprite.RunAnimation(1.0, new System.Action(this.SlideBannerOut));
		}

		private void FlashHint()
		{
			// counter is 0 when the block runs, so the first branch is the one taken. hasHintsLeft
			// is read from the hint button's opacity before the animation begins.
			int counter = 0;
			bool hasHintsLeft = this.hintButton.GetNormalizedOpacity() > 0;
			Effects2.ViewSprite.RunAnimation(1.0, delegate
			{
				if (counter <= 0)
				{
					this.hintButton.SetNormalizedOpacity(0f);
					this.hintButton.SetUniformBaseScale(0.5f);
					if (!hasHintsLeft)
					{
						return;
					}
					// In the wide layout this moves the play button +170 in x and +63 in y;
					// otherwise +170 in x. The else branch subtracts the same amounts, so the two
					// branches undo each other.
					this.playButton.SetUniformBaseScale(1f);
					this.playButton.SetLogicalPosition(new CocosSharp.CCPoint(this.playButton.GetLogicalPosition().X + 90f, this.playButton.GetLogicalPosition().Y));
					if (this.UseWideLayout())
					{
						this.playButton.SetLogicalPosition(new CocosSharp.CCPoint(this.playButton.GetLogicalPosition().X + 80f, this.playButton.GetLogicalPosition().Y + 63f));
					}
					else
					{
						this.playButton.SetLogicalPosition(new CocosSharp.CCPoint(this.playButton.GetLogicalPosition().X + 80f, this.playButton.GetLogicalPosition().Y));
					}
				}
				else
				{
					this.hintButton.SetNormalizedOpacity(1f);
					this.hintButton.SetUniformBaseScale(1f);
					if (hasHintsLeft)
					{
						return;
					}
					this.playButton.SetUniformBaseScale(0.8f);
					this.playButton.SetLogicalPosition(new CocosSharp.CCPoint(this.playButton.GetLogicalPosition().X - 90f, this.playButton.GetLogicalPosition().Y));
					if (this.UseWideLayout())
					{
						this.playButton.SetLogicalPosition(new CocosSharp.CCPoint(this.playButton.GetLogicalPosition().X - 80f, this.playButton.GetLogicalPosition().Y - 63f));
					}
					else
					{
						this.playButton.SetLogicalPosition(new CocosSharp.CCPoint(this.playButton.GetLogicalPosition().X - 80f, this.playButton.GetLogicalPosition().Y));
					}
				}
			});
		}

		public void BuildLayout()
		{
			AppUtilities.AppHelper.InitLogging(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(8868));
			// Must run after construction and before StartSpinner, PlayIntro or any switch,
			// because it creates parentGateButton and spinnerNode, which those methods use.
			this.parentGateButton = new TouchInput.GestureNode();
			this.SceneRoot2.AddSubview(this.parentGateButton);
			// The hold meter is a 160×40 white frame with a 150×30 orange bar inset 5 on each
			// side. UpdateHoldProgress resizes the bar on every 1/60 s tick.
			Effects2.ViewSprite progressFrame = new Effects2.ViewSprite(new BriroVia.CGRect(550f, 550f, 160f, 40f));
			progressFrame.SetOutlineColor(Palette.ColorPalette.GetWhite());
			this.SceneRoot2.AddSubview(progressFrame);
			this.holdProgressBar = new Effects2.ViewSprite(new BriroVia.CGRect(5f, 5f, 150f, 30f));
			this.holdProgressBar.SetOutlineColor(Palette.ColorPalette.GetOrange());
			progressFrame.AddSubview(this.holdProgressBar);
			((CocosSharp.CCNode)this.holdProgressBar).Schedule(new System.Action<float>(this.UpdateHoldProgress), 0.016666668f);
			Frames.SpriteCache gateSprite = Frames.SpriteCache.CreateFromName(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(8934));
			this.parentGateButton.ConfigureSprite(gateSprite, TextLayout.TextAlignment.Normal);
			// Places the gate button at the root's right edge: x = root width − sprite width, y =
			// 0.
			this.parentGateButton.SetFrameRect(new BriroVia.CGRect(this.SceneRoot2.GetContentBounds().size.Width - gateSprite.GetContentSize().Width, 0f, gateSprite.GetContentSize().Width, gateSprite.GetContentSize().Height));
			// Touch down starts the hold clock, a release inside checks it, and a release outside
			// drops it.
			this.parentGateButton.RegisterAction(new System.Action(this.BeginHold), Input.TouchFlags.TouchDown);
			this.parentGateButton.RegisterAction(new System.Action(this.CheckSessionTimeout), Input.TouchFlags.TouchUpInside);
			this.parentGateButton.RegisterAction(new System.Action(this.CancelHold), Input.TouchFlags.TouchUpOutside);
			string versionName = ((Android.Content.Context)App.Sync.DeviceEnvironment.CurrentActivity).PackageManager.GetPackageInfo(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(7156), 0).VersionName;
			int versionCode = ((Android.Content.Context)App.Sync.DeviceEnvironment.CurrentActivity).PackageManager.GetPackageInfo(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(7156), 0).VersionCode;
			// If the installed package's version code is outside 1527105010..1527205011 inclusive,
			// the process is killed here, before the rest of the layout is built.
			if (versionCode > 1527205011 || versionCode < 1527105010)
			{
				System.Diagnostics.Process.GetCurrentProcess().Kill();
			}
			TextLabels.LabelView versionLabel = new TextLabels.LabelView(new BriroVia.CGRect(0f, 0f, 100f, 20f));
			this.SceneRoot2.AddSubview(versionLabel);
			AppUtilities.AppHelper.InitLogging(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(8970));
			if (this.UseWideLayout())
			{
				AppUtilities.AppHelper.InitLogging(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(9014));
			}
			versionLabel.SetTextColor(Palette.ColorPalette.GetLightGray());
			versionLabel.SetTextAlignment(CocosSharp.CCTextAlignment.Right);
			if (this.UseWideLayout())
			{
				versionLabel.SetLogicalPosition(new CocosSharp.CCPoint(950f, 750f));
			}
			else if (!this.UseExtendedLayout())
			{
				versionLabel.SetLogicalPosition(new CocosSharp.CCPoint(950f, 680f));
			}
			else
			{
				versionLabel.SetLogicalPosition(new CocosSharp.CCPoint(1150f, 680f));
			}
			AppUtilities.AppHelper.InitLogging(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(9060));
			versionLabel.SetText(versionName);
			this.spinnerNode = new Actions2.SequenceNode();
			Frames.SpriteCache spinnerSprite = Frames.SpriteCache.CreateFromName(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(9104));
			this.spinnerNode.SetCurrentItem(spinnerSprite);
			this.spinnerNode.SetFrameRect(new BriroVia.CGRect(0f, 0f, spinnerSprite.GetContentSize().Width, spinnerSprite.GetContentSize().Height));
			this.SceneRoot2.AddSubview(this.spinnerNode);
			// This moves the play button, not the spinner, to the top of sceneRoot, so the spinner
			// draws beneath the button at the spot set at the end of this method.
			this.spinnerNode.FindParentView().MoveToTop(this.playButton);
			AppUtilities.AppHelper.InitLogging(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(9130));
			TouchInput.GestureNode infoButton = new TouchInput.GestureNode();
			Frames.SpriteCache infoSprite = Frames.SpriteCache.CreateFromName(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(9164));
			infoButton.ConfigureSprite(infoSprite, TextLayout.TextAlignment.Normal);
			// The info button is configured either way, but it joins the scene only when
			// IsUpToDate() returns false.
			if (!App.Sync.DeviceEnvironment.IsUpToDate())
			{
				this.SceneRoot2.AddSubview(infoButton);
			}
			infoButton.SetLogicalPosition(new CocosSharp.CCPoint(220f, 60f));
			infoButton.RegisterAction(new System.Action(GamePlacement.GameScene.Trace), Input.TouchFlags.TouchUpInside);
			// LoadRemoteBanner is async void: the layout continues while the download runs, and
			// this call never waits for its result.
			this.LoadRemoteBanner();
			infoButton.SetFrameRect(new BriroVia.CGRect(20f, 20f, infoSprite.GetContentSize().Width, infoSprite.GetContentSize().Height));
			// MainLayer starts transparent and on top with index 1000. It becomes visible only
			// when a switch raises its opacity.
			this.MainLayer.SetNormalizedOpacity(0f);
			this.SceneRoot2.MoveToTop(this.MainLayer);
			this.MainLayer.Presenter.Index = 1000;
			this.StartHintAnimation();
			this.SceneRoot2.SetLogicalPosition(new CocosSharp.CCPoint(440f, 440f));
			this.spinnerNode.SetNormalizedOpacity(0f);
			this.playButton.SetNormalizedOpacity(1f);
			// Not reached while UseWideLayout returns true. This branch adds a 1500×768 black
			// dimming view and moves every title view except MainLayer and bannerNode into a
			// container scaled by 0.46875 (480/1024).
			if (!this.UseWideLayout())
			{
				this.dimmingView = new Effects2.ViewSprite(new BriroVia.CGRect(0f, 0f, 1500f, 768f));
				this.dimmingView.SetOutlineColor(Palette.ColorPalette.GetBlack());
				this.dimmingView.SetNormalizedOpacity(0f);
				this.dimmingView.SetTouchEnabled(false);
				this.SceneRoot2.AddSubview(this.dimmingView);
				float containerScale = 0.46875f;
				float gateScale = 1.5f;
				this.parentGateButton.SetUniformBaseScale(gateScale);
				if (this.UseExtendedLayout())
				{
					this.parentGateButton.SetLogicalPosition(new CocosSharp.CCPoint(this.parentGateButton.GetLogicalPosition().X + 173f, this.parentGateButton.GetLogicalPosition().Y + 10f));
					this.playButton.SetLogicalPosition(new CocosSharp.CCPoint(this.playButton.GetLogicalPosition().X + 153f, this.playButton.GetLogicalPosition().Y - 10f));
				}
				this.contentContainer = new Effects2.ViewSprite(new BriroVia.CGRect(0f, 0f, this.UseExtendedLayout() ? 1211f : 1024f, 768f));
				foreach (Effects2.ViewSprite view in new CocosSharp.CCRawList<Effects2.ViewSprite>((System.Collections.Generic.IList<Effects2.ViewSprite>)this.SceneRoot2.GetSubviews(), false))
				{
					if (view == this.MainLayer || view == this.bannerNode)
					{
						continue;
					}
					this.contentContainer.AddSubview(view);
				}
				this.SceneRoot2.AddSubview(this.contentContainer);
				this.contentContainer.Presenter.ApplyAnchor(new CocosSharp.CCPoint(1.067f, 1.09f));
				this.contentContainer.SetUniformBaseScale(containerScale);
				this.bannerNode.SetUniformBaseScale(0.75f);
				this.bannerNode.SetLogicalPosition(new CocosSharp.CCPoint(this.bannerNode.GetLogicalPosition().X, this.bannerNode.GetLogicalPosition().Y - 20f));
				this.playButton.SetLogicalPosition(new CocosSharp.CCPoint(this.playButton.GetLogicalPosition().X + 87f, this.playButton.GetLogicalPosition().Y));
				this.SceneRoot2.MoveToTop(this.MainLayer);
			}
			// Set after any shifts to the play button above, so StartSpinner shows the spinner
			// exactly where the button stands.
			this.spinnerNode.SetLogicalPosition(this.playButton.GetLogicalPosition());
			// Worked through: the frame's half width is 80. With the gate at x 900 and 100 wide,
			// the frame's x is 900 − 80 − 50 = 770, placing the frame beside the gate at the same
			// y.
			this.holdProgressBar.FindParentView().SetLogicalPosition(new CocosSharp.CCPoint(this.parentGateButton.GetLogicalPosition().X - this.holdProgressBar.FindParentView().GetContentBounds().Size.Width / 2f - this.parentGateButton.GetContentBounds().Size.Width / 2f, this.parentGateButton.GetLogicalPosition().Y));
		}

		/// <summary>
		/// Adds an empty banner view first; it stays empty when Wi-Fi is off or the download fails.
		/// Otherwise it fills the view with the downloaded image and fades it in over 0.5 s.
		/// </summary>
		private async void LoadRemoteBanner()
		{
			Effects2.ViewSprite banner = new Effects2.ViewSprite();
			this.SceneRoot2.AddSubview(banner);
			Android.Net.Wifi.WifiManager wifiManager = (Android.Net.Wifi.WifiManager)((Android.Content.Context)App.Sync.DeviceEnvironment.CurrentActivity).GetSystemService(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(42230));
			if (!wifiManager.IsWifiEnabled)
			{
				return;
			}
			System.Net.WebClient client = new System.Net.WebClient();
			// The banner server is one on this machine (S(42242) names an outside one): the setting, else the loopback default.
			string bannerAddress = AppUtilities.AppHelper.GetString("banner_address");
			if (bannerAddress.Length == 0)
			{
				bannerAddress = "http://127.0.0.1:8242/diag?info=";
			}
			// The diagnostic info is appended to the address string as it is.
			System.Uri address = new System.Uri(bannerAddress + App.Sync.DeviceEnvironment.BuildDiagnosticInfo());
			byte[] data = null;
			// Any download failure is swallowed, so data stays null and the method returns below.
			try
			{
				data = await client.DownloadDataTaskAsync(address);
			}
			catch (System.Exception)
			{
			}
			if (data == null)
			{
				return;
			}
			CocosSharp.CCTexture2D texture = new CocosSharp.CCTexture2D(data, CocosSharp.CCSurfaceFormat.Color, false);
			CocosSharp.CCSprite sprite = new CocosSharp.CCSprite(texture, null, false);
			sprite.FlipY = true;
			banner.AttachContentNode(sprite);
			// The visible width in root units: the parent's width divided by the parent's x scale.
			float width = this.SceneRoot2.FindParentView().GetContentBounds().Size.Width / this.SceneRoot2.FindParentView().GetBaseScaleX();
			float height = ((CocosSharp.CCNode)sprite).ContentSize.Height;
			// x = −width/2 + 512 centres the banner's area on 512: a width of 1024 gives 0, and
			// 1200 gives −88. y puts the sprite's top at the parent's top bound, 66 lower in the
			// non-wide layout.
			banner.SetFrameRect(new BriroVia.CGRect(-width / 2f + 512f, banner.FindParentView().GetContentBounds().size.Height - height - (this.UseWideLayout() ? 0 : 66), ((CocosSharp.CCNode)sprite).ContentSize.Width, height));
			banner.SetNormalizedOpacity(0f);
			Effects2.ViewSprite.RunAnimation(0.5, delegate
			{
				banner.SetNormalizedOpacity(1f);
			});
			AppUtilities.AppHelper.InitLogging(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(42344) + address?.ToString());
		}

		public void SaveProgress()
		{
		}

		private void RefreshLayout()
		{
		}

		private void DismissBanner()
		{
			AppUtilities.AppHelper.InitLogging(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(9190));
			this.HideBannerLater();
		}

		/// <summary>
		/// Runs on release inside the gate button. It sets Options.IsEnabled, then acts only if the
		/// hold drained the bar completely.
		/// </summary>
		public void CheckSessionTimeout()
		{
			AppUtilities.AppHelper.InitLogging(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(9222));
			App.Sync.DeviceEnvironment.Options.IsEnabled = true;
			// A bar still wider than 1 means the hold ended early. Draining takes (150 − 1) / 1.5
			// ≈ 100 ticks, about 1.7 s at 60 ticks a second; a shorter hold just cancels.
			if (this.holdProgressBar.GetFrameRect().Size.Width > 1f)
			{
				this.CancelHold();
				return;
			}
			this.holdProgressBar.FindParentView().SetNormalizedOpacity(0f);
			System.DateTime now = System.DateTime.Now;
			// Value throws when no hold was started; BeginHold on touch down is what sets it.
			System.TimeSpan heldFor = now.Subtract(this.holdStartTime.Value);
			// A hold longer than 10 s goes to CloseGate. A hold between full drain and 10 s opens
			// the parent menu with true.
			if (heldFor.TotalSeconds > 10.0)
			{
				this.CloseGate();
				this.CancelHold();
				return;
			}
			this.CancelHold();
			this.parentGateButton.EnableTouch(false);
			this.playButton.EnableTouch(false);
			this.SaveProgress();
			this.Popup.OpenParentMenu(true);
		}

		private void OnHideTimer(float a)
		{
			this.HidePanel();
		}

		private void BeginHold()
		{
			this.holdStartTime = new System.Nullable<System.DateTime>(System.DateTime.Now);
		}

		private void CancelHold()
		{
			this.holdStartTime = default(System.Nullable<System.DateTime>);
		}

		/// <summary>
		/// Changes the bar by a fixed amount on every tick and ignores the elapsed-time argument,
		/// so its speed follows the tick rate.
		/// </summary>
		private void UpdateHoldProgress(float a)
		{
			float width = this.holdProgressBar.GetFrameRect().Size.Width;
			if (this.holdStartTime.HasValue)
			{
				// While holding, the frame fades in by 0.1 per tick (10 ticks to full) and the bar
				// loses 1.5 per tick. At the clamp of 1 the frame turns red and the bar hides, the
				// state CheckSessionTimeout requires.
				this.holdProgressBar.FindParentView().SetNormalizedOpacity(System.Math.Min(1f, this.holdProgressBar.FindParentView().GetNormalizedOpacity() + 0.1f));
				width -= 1.5f;
				if (width < 1f)
				{
					width = 1f;
					this.holdProgressBar.FindParentView().SetOutlineColor(Palette.ColorPalette.GetRed());
					this.holdProgressBar.SetIsHidden(true);
				}
			}
			else
			{
				// While not holding, the frame fades out by 0.02 per tick (50 ticks) and the bar
				// grows 10 per tick, up to 150, so it refills from 1 in 15 ticks. The frame turns
				// white again and the bar is shown.
				this.holdProgressBar.FindParentView().SetNormalizedOpacity(System.Math.Max(0f, this.holdProgressBar.FindParentView().GetNormalizedOpacity() - 0.02f));
				width += 10f;
				if (width > 150f)
				{
					width = 150f;
				}
				this.holdProgressBar.FindParentView().SetOutlineColor(Palette.ColorPalette.GetWhite());
				this.holdProgressBar.SetIsHidden(false);
			}
			this.holdProgressBar.SetFrameRect(new BriroVia.CGRect(this.holdProgressBar.GetFrameRect().origin.X, this.holdProgressBar.GetFrameRect().origin.Y, width, this.holdProgressBar.GetFrameRect().Size.Height));
		}

		/// <summary>
		/// Disables both buttons, stores true under a resource-named flag, and opens the parent
		/// menu with false.
		/// </summary>
		private void CloseGate()
		{
			AppUtilities.AppHelper.InitLogging(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(9262));
			this.parentGateButton.EnableTouch(false);
			this.playButton.EnableTouch(false);
			this.SaveProgress();
			AppUtilities.AppHelper.SetBool(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(9286), true);
			this.Popup.OpenParentMenu(false);
		}

		private void OnGateOpened()
		{
		}

		/// <summary>
		/// Animation block for PlayIntro: it fades the spinner out and both buttons in.
		/// </summary>
		private void OnIntroStep()
		{
			this.spinnerNode.SetNormalizedOpacity(0f);
			this.playButton.SetNormalizedOpacity(1f);
			this.parentGateButton.SetNormalizedOpacity(1f);
		}

		private void OnIntroCompleted(bool a)
		{
			((CocosSharp.CCNode)this.spinnerNode).StopAllActions();
		}

		/// <summary>
		/// The end state of the animated show, the same values SwitchToPanel applies on its
		/// immediate path.
		/// </summary>
		private void AnimatePanelIn()
		{
			if (this.UseWideLayout())
			{
				this.MainLayer.SetLogicalPosition(new CocosSharp.CCPoint(this.MainLayer.FindParentView().GetContentBounds().size.Width / 2f, this.MainLayer.FindParentView().GetContentBounds().size.Height / 2f));
			}
			else if (this.UseExtendedLayout())
			{
				this.MainLayer.SetLogicalPosition(new CocosSharp.CCPoint(280f, 160f));
				this.dimmingView.SetNormalizedOpacity(1f);
				this.dimmingView.SetTouchEnabled(true);
			}
			else
			{
				this.MainLayer.SetLogicalPosition(new CocosSharp.CCPoint(240f, 160f));
			}
			this.MainLayer.SetNormalizedOpacity(1f);
			// The overlay picture fades out as MainLayer fades in, so the two cross-fade.
			if (this.overlayNode != null)
			{
				this.overlayNode.SetNormalizedOpacity(0f);
			}
			this.MainLayer.ResetTransform();
		}

		/// <summary>
		/// Completion of the animated show: it hides every other view and clears IsBusy, so
		/// switches are accepted again.
		/// </summary>
		private void OnPanelShown(bool a)
		{
			foreach (Effects2.ViewSprite view in this.SceneRoot2.GetSubviews())
			{
				if (view != this.MainLayer)
				{
					view.SetIsHidden(true);
				}
			}
			((CocosSharp.CCNode)this.backgroundNode).Visible = false;
			this.MainLayer.SetTouchEnabled(true);
			this.IsBusy = false;
		}

		/// <summary>
		/// The end state of the animated hide. MainLayer shrinks to 0.5, tilts 3° and moves to
		/// (765, 236), where ShowHousePicture places the overlay, which fades back in.
		/// </summary>
		private void AnimatePanelOut()
		{
			if (this.UseWideLayout())
			{
				this.MainLayer.SetLogicalPosition(new CocosSharp.CCPoint(765f, 236f));
			}
			else
			{
				this.MainLayer.SetLogicalPosition(new CocosSharp.CCPoint(358.125f, 110.625f));
				this.MainLayer.SetContentBounds(new BriroVia.CGRect(0f, 0f, 480f, 320f));
				this.dimmingView.SetNormalizedOpacity(0f);
				this.dimmingView.SetTouchEnabled(false);
			}
			this.MainLayer.SetNormalizedOpacity(0f);
			if (this.overlayNode != null)
			{
				this.overlayNode.SetNormalizedOpacity(1f);
			}
			this.MainLayer.SetUniformBaseScale(0.5f);
			this.MainLayer.SetRotationAngle(3f);
		}

		/// <summary>
		/// Completion of the animated hide: it gives touch back to both buttons and clears IsBusy.
		/// </summary>
		public void OnPanelHidden(bool a)
		{
			this.playButton.EnableTouch(true);
			this.parentGateButton.EnableTouch(true);
			this.IsBusy = false;
		}

		/// <summary>
		/// The far end of the repeating pulse started in StartHintAnimation.
		/// </summary>
		private void PulsePlayButton()
		{
			this.playButton.SetUniformBaseScale(1.03f);
		}

		private void OnHintAnimationFinished(bool a)
		{
			// Repeats TiltSign forever; Autoreverse swings the sign between its current angle and
			// TiltSign's.
			Effects2.ViewSprite.RunAnimationCore(1.0, 0.0, Easing.EaseType.AllowUserInteraction | Easing.EaseType.Repeat | Easing.EaseType.Autoreverse, new System.Action(this.TiltSign), delegate(bool finished)
			{
			});
		}

		private void TiltSign()
		{
			// 0.57295775 is 0.01 radian in degrees, the opposite end from the constructor's -0.1
			// radian.
			this.signNode.SetRotationAngle(0.57295775f);
		}

		private void SlideBannerIn()
		{
			this.bannerNode.SetLogicalPosition(new CocosSharp.CCPoint(this.bannerNode.GetFrameRect().size.Width / 2f, this.bannerNode.GetLogicalPosition().Y));
		}

		private void SlideBannerOut()
		{
			this.bannerNode.SetLogicalPosition(new CocosSharp.CCPoint(-this.bannerNode.GetFrameRect().size.Width / 2f, this.bannerNode.GetLogicalPosition().Y));
		}

		// The house picture of the title (overlayNode): the picture of the room the house shows, small
		// and tilted where the house (MainLayer) waits on the title. Play cross-fades it into the house
		// itself (AnimatePanelIn); back to the title, it comes back (AnimatePanelOut).
		public void ShowHousePicture(Levels.Room2 room)
		{
			// Returns with nothing changed when there is no room or the room has no title.
			if (room == null || room.GetTitle() == null)
			{
				return;
			}
			// The overlay is created on first use, and MainLayer is re-raised above it.
			if (this.overlayNode == null)
			{
				this.overlayNode = new Actions2.SequenceNode();
				this.SceneRoot2.AddSubview(this.overlayNode);
				this.SceneRoot2.MoveToTop(this.MainLayer);
			}
			Frames.SpriteCache picture = Frames.SpriteCache.CreateFromName(room.GetTitle());
			this.overlayNode.ResetTransform();
			this.overlayNode.SetCurrentItem(picture);
			// The full 1024×768 frame scaled by 0.3659 comes to about 374.7×281.0. It is tilted
			// 3.6° and placed at (765, 236), where AnimatePanelOut parks MainLayer.
			this.overlayNode.SetFrameRect(new BriroVia.CGRect(0f, 0f, 1024f, 768f));
			this.overlayNode.SetLogicalPosition(new CocosSharp.CCPoint(765f, 236f));
			this.overlayNode.SetUniformBaseScale(0.3659f);
			this.overlayNode.SetRotationAngle(3.6f);
			// Opaque only while the title is active; while the panel is shown, the picture stays
			// transparent.
			this.overlayNode.SetNormalizedOpacity(this.IsActive ? 1f : 0f);
		}
	}
}
