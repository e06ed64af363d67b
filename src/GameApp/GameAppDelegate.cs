/*
 * Runs a CocosSharp game's Android lifecycle. On first launch it sets content paths and the design
 * resolution, builds the root scene, stores a new GameScene in DeviceEnvironment.Options and
 * layers a splash scene over it, then reads an intent extra into stored integers. Going to the
 * background shows the overlay, suspends the session and pauses the application. Returning
 * unpauses and runs HandleForeground, which may start another activity and stop; otherwise it
 * resumes via a worker thread and a delayed callback, or refreshes or clears the scene directly,
 * and the launch extra is read again. The session field mirrors DeviceEnvironment.Options and is
 * refilled from it when null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Android.Content;
using CocosSharp;
using BriroVia;
using AppUtilities;
using Timing;
using GamePlacement;
using App.Sync;
using Game.Scenes;
using DelayedCallbacks;
using SplashScreens;
using Effects2;
using static Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq;

namespace GameApp
{
	class GameAppDelegate : CocosSharp.CCApplicationDelegate
	{
		/// <summary>
		/// Set just before another activity is started for a result and reset only by
		/// ClearRestartFlag; being static, it outlives any one delegate instance.
		/// </summary>
		private static bool restartRequested;
		private bool handlingExtra;
		/// <summary>
		/// Guards InitializeAll so a repeated launch callback skips setup;
		/// ApplicationDidFinishLaunching also reads it to decide whether first-launch steps run.
		/// </summary>
		private bool initialized;

		public GameScene session;

		private Action onExit = null;
		/// <summary>
		/// Targets already handed off by HandleForeground; a listed target is skipped on later
		/// foregrounds, so each is started at most once per delegate instance.
		/// </summary>
		private List<string> launchedPackages = new List<string>();

		public Action GetOnExit()
		{
			Action action = onExit;

			return action;
		}
		public void SetOnExit(Action a)
		{
			onExit = a;
		}
		private void InitializeAll(CCApplication a, CCWindow b)
		{
			if (initialized)
			{
				return;
			}

			AppHelper.InitLogging(ReadResourceString(6178));
			// Set before the remaining setup, so an exception further down still leaves later
			// calls skipping InitializeAll.
			initialized = true;

			a.PreferMultiSampling = false;
			a.ContentRootDirectory = ReadResourceString(6224);
			a.ContentSearchPaths.Add(ReadResourceString(6242));
			CCContentManager.SharedContentManager.SearchPaths.Add(ReadResourceString(6256));
			CCContentManager.SharedContentManager.SearchPaths.Add(ReadResourceString(6274));
			CCContentManager.SharedContentManager.SearchPaths.Add(ReadResourceString(6288));

			CCTexture2D.OptimizeForPremultipliedAlpha = false;

			CCSize worldsize = b.WindowSizeInPixels;
			// ExactFit with the window's pixel size makes the design space match the device, e.g.
			// a 1920x1080 window gives a 1920x1080 design space with no letterboxing.
			CCScene.SetDefaultDesignResolution(worldsize.Width, worldsize.Height, CCSceneResolutionPolicy.ExactFit);

			DeviceEnvironment.GetInstance().InitDefaultSettings();

			var scene = GameLayer.CreateScene(b);

			b.RunWithScene(scene);

			// A scene left in Options from an earlier run gets a clock reset and a collection
			// before it is replaced.
			if (DeviceEnvironment.Options != null)
			{
				GameClock.GetInstance().Reset();
				GC.Collect();
			}
			DeviceEnvironment.Options = new GameScene();

			session = DeviceEnvironment.Options;
			session.Initialize();
			ViewSprite background = session.GetBackgroundSprite();

			SplashScene _sceneFrontground = new SplashScene();
			_sceneFrontground.Popup = session;
			// Expects the scene's first grandchild to be a ViewSprite; the cast throws otherwise.
			ViewSprite root = (ViewSprite)scene.Children[0].Children[0];
			root.AddSubview(_sceneFrontground.SceneRoot2);
			session.Mode = _sceneFrontground;
			_sceneFrontground.BuildLayout();
			_sceneFrontground.MainLayer.AddSubview(background);
			_sceneFrontground.MainLayer.SetLogicalPosition(new CCPoint(765f, 236f));
			// 1024x768 bounds at scale 0.3659 cover about 374.7x281.0 units; the layer starts
			// transparent, tilted and untouchable.
			_sceneFrontground.MainLayer.SetContentBounds(new CGRect(0, 0, 1024, 768));
			float s = 0.3659f;
			_sceneFrontground.MainLayer.SetUniformBaseScale(s);
			_sceneFrontground.MainLayer.SetRotationAngle(3.6f);
			_sceneFrontground.MainLayer.SetNormalizedOpacity(0f);
			_sceneFrontground.MainLayer.SetTouchEnabled(false);
			// Uses half the root's size divided by its X scale on both axes, with Y negated; a
			// 2048x1536 root at scale 2 gives (512, -384).
			_sceneFrontground.SceneRoot2.SetLogicalPosition(new CCPoint(root.GetContentBounds().size.Width / root.GetBaseScaleX() / 2f, -root.GetContentBounds().size.Height / root.GetBaseScaleX() / 2f));

			AppHelper.SetBool(ReadResourceString(6302), true);
			AppHelper.SetBool(ReadResourceString(6344), true);
			// The same setting is skipped by the HandleForeground loop.
			if (DeviceEnvironment.IsEnabledWithDefault(ReadResourceString(5138), true))
			{
				AppHelper.SetBool(ReadResourceString(6372), true);
				AppHelper.SetBool(ReadResourceString(6406), false);
			}
			else
			{
				AppHelper.SetBool(ReadResourceString(6406), true);
			}
		}
		public override void ApplicationDidFinishLaunching(CCApplication application, CCWindow mainWindow)
		{
			AppHelper.InitLogging(ReadResourceString(6432));
			// Captured before InitializeAll sets initialized, so refresh and extra handling run
			// only on the first launch.
			bool firstLaunch = !initialized;
			ViewSprite.Application = application;
			InitializeAll(application, mainWindow);
			if (firstLaunch)
			{
				DeviceEnvironment.Options.Refresh(false);
				HandleLaunchExtra();
			}
			DeviceEnvironment.StartAsyncSync();
		}

		private void HandleLaunchExtra()
		{
			string text = GetLaunchExtra();
			AppHelper.InitLogging(ReadResourceString(6494) + text);
			handlingExtra = false;
			if (text != null)
			{
				AppHelper.InitLogging(ReadResourceString(6524));
				// An extra like "<marker>/3/7/2" whose first segment matches stores 3, 7 and 2;
				// Convert.ToInt32 throws on non-numeric segments.
				string[] array = text.Split('/', StringSplitOptions.None);
				AppHelper.InitLogging(ReadResourceString(6550) + array.ToString());
				if (array.Length != 0 && array[0].Equals(ReadResourceString(5622)))
				{
					AppHelper.SetInt(ReadResourceString(6568), Convert.ToInt32(array[1]));
					AppHelper.SetInt(ReadResourceString(6588), Convert.ToInt32(array[2]));
					if (array.Length > 3)
					{
						AppHelper.SetInt(ReadResourceString(6604), Convert.ToInt32(array[3]));
					}
					handlingExtra = true;
					session.IsEnabled = true;
				}
				// Removing the extra stops later calls from applying it again.
				DeviceEnvironment.CurrentActivity.Intent.RemoveExtra(ReadResourceString(6628));
			}
			SplashScene splash = session.Mode;
			if (splash != null)
			{
				splash.StartHintAnimation();
			}
			handlingExtra = false;
		}

		public void ResumeGame()
		{
			DeviceEnvironment.Options.ShowStatus();
		}

		private string GetLaunchExtra()
		{
			AppHelper.InitLogging(ReadResourceString(6822));
			Intent intent = DeviceEnvironment.CurrentActivity.Intent;
			// Reopening from recents returns null so an old extra is not replayed.
			if ((intent.Flags & ActivityFlags.LaunchedFromHistory) != 0)
			{
				AppHelper.InitLogging(ReadResourceString(6856));
				return null;
			}
			return intent.GetStringExtra(ReadResourceString(6628));
		}

		private void HandleForeground()
		{
			AppHelper.InitLogging(ReadResourceString(6898));
			if (session == null)
			{
				session = DeviceEnvironment.Options;
			}
			string b = string.Concat(AppHelper.GetFilesDirPath(), ReadResourceString(6954));
			Directory.CreateDirectory(b);
			DeviceEnvironment.Prepare();

			// Parallel lists: the setting at index i in list gates the target at the same index in
			// list2.
			List<string> list = new List<string>
			{
				ReadResourceString(6976),
				ReadResourceString(7010),
				ReadResourceString(5138),
				ReadResourceString(7046)
			};
			List<string> list2 = new List<string>
			{
				ReadResourceString(7086),
				ReadResourceString(7114),
				ReadResourceString(7156),
				ReadResourceString(7198)
			};
			string text = null;
			string text2 = "";
			// A target is picked when its setting is not the skipped one, it was not launched
			// before, its setting is enabled (default false) and CanOpenFile fails; the first
			// becomes text and is recorded, later ones are appended to text2 after a separator.
			for (int i = 0; i < list.Count; i++)
			{
				AppHelper.InitLogging(ReadResourceString(7244) + list[i]);
				if (list[i].Equals(ReadResourceString(5138)))
				{
					continue;
				}
				if (launchedPackages.Contains(list2[i]))
				{
					continue;
				}
				AppHelper.InitLogging(ReadResourceString(7264) + list[i]);
				if (!DeviceEnvironment.IsEnabledWithDefault(list[i], false))
				{
					continue;
				}
				AppHelper.InitLogging(ReadResourceString(7282) + list[i]);
				string s = list2[i] ?? "";
				if (DeviceEnvironment.CanOpenFile(s))
				{
					AppHelper.InitLogging(ReadResourceString(7334) + list[i]);
					continue;
				}
				AppHelper.InitLogging(ReadResourceString(7302) + list[i]);
				if (text == null)
				{
					text = list2[i] ?? "";
					launchedPackages.Add(list2[i]);
				}
				else
				{
					text2 += ReadResourceString(4786);
					text2 += list2[i];
				}
			}

			if (text != null)
			{
				// The extra wraps the other picked targets; the intent action is the first target
				// plus a fixed suffix.
				string extra = ReadResourceString(7394) + text2 + ReadResourceString(7408);
				AppHelper.InitLogging(ReadResourceString(7452) + text + ReadResourceString(7524) + extra);
				Intent intent = new Intent(text + ReadResourceString(7540));
				intent.PutExtra(ReadResourceString(6628), extra);
				// With no resolving activity the normal resume runs, but the target stays in
				// launchedPackages and is not tried again.
				if (intent.ResolveActivity(DeviceEnvironment.CurrentActivity.PackageManager) != null)
				{
					AppHelper.InitLogging(ReadResourceString(7592) + text);
					restartRequested = true;
					DeviceEnvironment.CurrentActivity.StartActivityForResult(intent, 42);
					return;
				}
			}

			DeviceEnvironment.GetInstance().RefreshPackageFlags();
			// This branch returns without HandleLaunchExtra because OnDelayedResume calls it once
			// the worker finishes.
			if (DeviceEnvironment.GetInstance().IsEnabled())
			{
				GameScene a = DeviceEnvironment.Options;
				if (a != null)
				{
					SplashScene b2 = a.Mode;
					if (b2 != null)
					{
						b2.ShowOverlay();
					}
				}
				GameScene a2 = DeviceEnvironment.Options;
				if (a2 != null)
				{
					SplashScene spinner = a2.Mode;
					if (spinner != null)
					{
						spinner.StartSpinner();
					}
				}
				new Thread(new ThreadStart(ResumeWorker)).Start();
				return;
			}

			// A latest log file other than the named one triggers overlay and refresh; none, or
			// that one, only clears the selection.
			Tuple<string, int> latest = DeviceEnvironment.FindLatestLogFile(0);
			string logFile = latest?.Item1;
			if (logFile != null && !logFile.Equals(ReadResourceString(7156)))
			{
				GameScene a = DeviceEnvironment.Options;
				if (a != null)
				{
					SplashScene b2 = a.Mode;
					if (b2 != null)
					{
						b2.ShowOverlay();
					}
				}
				GameScene bb = DeviceEnvironment.Options;
				if (bb != null)
				{
					bb.Refresh(false);
				}
			}
			else
			{
				if (session != null)
				{
					session.ClearSelectedNode();
				}
			}
			GC.Collect();
			if (session != null)
			{
				HandleLaunchExtra();
			}
		}

		private void OnDelayedResume()
		{
			GameScene a = DeviceEnvironment.Options;
			if (a != null)
			{
				SplashScene splash = a.Mode;
				if (splash != null)
				{
					splash.PlayIntro();
				}
			}
			GameScene current = DeviceEnvironment.Options;
			if (current != null)
			{
				current.ClearSelectedNode();
			}
			HandleLaunchExtra();
		}

		/// <summary>
		/// Runs off the UI thread; the freshness result is discarded and OnDelayedResume is
		/// scheduled 0.2 seconds later.
		/// </summary>
		private void ResumeWorker()
		{
			DeviceEnvironment.IsTimestampFresh(ReadResourceString(7156));
			new DelayedCallback<int>(new Action(OnDelayedResume), 0.2f);
		}

		public override void ApplicationDidEnterBackground(CCApplication application)
		{
			AppHelper.InitLogging(ReadResourceString(6652));
			if (session != null)
			{
				// Shows the overlay before suspending, so the scene is covered when the app
				// returns and HandleForeground decides what to show.
				session.Mode.ShowOverlay();
				session.ReleaseSelection();
				session.Suspend();
				DeviceEnvironment.StartBackgroundThread();
				AppHelper.DismissDialog();
				AppHelper.InitLogging(ReadResourceString(6714));
				application.Paused = true;
			}
		}

		public override void ApplicationWillEnterForeground(CCApplication application)
		{
			AppHelper.InitLogging(ReadResourceString(6758));
			application.Paused = false;
			HandleForeground();
		}
		public static void ClearRestartFlag()
		{
			restartRequested = false;
		}
	}
}
