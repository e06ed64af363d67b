/*
 * Loads page sizes from the Content/XGameText.txt asset at construction, checks whether a base
 * package and four suffixed variants of it are installed and at which build, and sets default
 * audio, debug and cache fields. The package check fills two flag maps under the same keys:
 * detected means the package's files directory could be resolved, and expected means its build
 * number matched. Any disagreement between the maps sets hasMismatch, which IsUpToDate reads, and
 * IsEnabled reads single entries. A weak-reference texture cache keyed by UUID backs
 * GetCachedObject and RemoveFromCache. CanOpenFile and ReadVersionInfo probe marker files in
 * shared storage through the content resolver, and ListenMicrophone opens a recorder from
 * CreateAudioRecord once and turns each read into float samples and a peak.
 */
using System;
using System.IO;
using Stream = System.IO.Stream;
using CocosSharp;
using System.Collections.Generic;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Crashes;
using System.Security.Cryptography;
using Android.Media;
using Android.Widget;
using Java.Util.Concurrent;
using ExtensionMethods;
using AppUtilities;
using Nb4W4rDicAHvwKk6dq7;

namespace App.Sync;

internal partial class DeviceEnvironment
{
	private string storedTag = "FSPath";

	private DeviceEnvironment()
	{
		cacheTimeout = 10f;
		pageSizes = new Dictionary<string, CCSize>();
		IsMuted = true;
		IsRecording = false;
		IsDebug = false;
		FrameScale = 0f;
		// Runs before the asset is read, so the flag maps are already filled even if parsing the
		// asset throws.
		RefreshPackageFlags();
		TextureCache = new Dictionary<string, WeakReference>();
		DataCache = new Dictionary<string, WeakReference>();
		ObjectCache = new Dictionary<string, WeakReference>();
		Timestamp = 1L;
		Console.WriteLine("XGameText lines");
		Stream stream = AppHelper.OpenAsset("Content/XGameText.txt");
		StreamReader streamReader = new StreamReader(stream);
		// Each line is expected as "name,width,height", for example "menu,480,320" giving
		// pageSizes["menu"] = CCSize(480, 320). A later line with the same name overwrites the
		// earlier one, and a line with fewer than three fields or a non-integer size throws out of
		// the constructor.
		while (streamReader.ReadLine() is string text)
		{
			string[] array = text.Split(',');
			pageSizes[array[0]] = new CCSize(int.Parse(array[1]), int.Parse(array[2]));
		}
	}

	public static void Discard(object item)
	{
	}

	public static void RemoveFromCache(object item)
	{
		// Removes only when the entry under this UUID still points at this same instance, so a
		// newer object cached under the same UUID, or an entry whose target was already collected,
		// is left in place.
		if (item is BriroVia.DHObject { Uuid: var uuid } dHObject && uuid != null && GetCachedObject(dHObject.Uuid) == dHObject)
		{
			string key = dHObject.Uuid;
			GetInstance().TextureCache.Remove(key);
		}
	}

	public static object GetCachedObject(string uuid)
	{
		// Returns null in three cases: a null UUID, a UUID that is not cached, or a weak reference
		// whose target has been collected.
		if (uuid == null)
		{
			return null;
		}
		WeakReference value;
		if (!GetInstance().TextureCache.TryGetValue(uuid, out value))
		{
			return null;
		}
		return value.Target;
	}

	public static bool CanOpenFile(string folder)
	{
		string text = "content://com.android.externalstorage.documents/document/primary%3AAndroid%2Fdata%2Fcom.daldetec.Brirovia%2Ffiles%2F" + folder + "/.nomedia";
		Android.Net.Uri uri = Android.Net.Uri.Parse(text);
		AppHelper.InitLogging("NexDialer: " + text);
		Android.OS.ParcelFileDescriptor parcelFileDescriptor = null;
		try
		{
			// Opening the descriptor only tests access, so it is closed at once. The finally block
			// closes it again and swallows any error from that second close.
			parcelFileDescriptor = CurrentActivity.ContentResolver.OpenFileDescriptor(uri, "r");
			parcelFileDescriptor.Close();
		}
		catch (Exception ex)
		{
			// A FileNotFoundException is logged but still falls through to return true. Only other
			// exceptions make the method return false.
			if (ex is Java.IO.FileNotFoundException)
			{
				AppHelper.InitLogging(RedK47D6Q0EhlUjlpLq.ReadResourceString(35574));
			}
			else
			{
				AppHelper.InitLogging("Corresponding File not found---" + folder);
				return false;
			}
		}
		finally
		{
			try
			{
				parcelFileDescriptor?.Close();
			}
			catch (Exception)
			{
			}
		}
		return true;
	}

	public static Tuple<DateTime?, int> ReadVersionInfo(string folder)
	{
		string text = "content://com.android.externalstorage.documents/document/primary%3AAndroid%2Fdata%2Fcom.daldetec.Brirovia%2Ffiles%2F" + folder + "/.version_and_date";
		Android.Net.Uri uri = Android.Net.Uri.Parse(text);
		AppHelper.InitLogging("NexDialer: " + text);
		DateTime? item = null;
		// This is the fallback count when the second line is missing or the read fails. If
		// DateTime.Parse succeeds but int.Parse then throws, the parsed date is kept and the count
		// stays 29.
		int num = 29;
		try
		{
			Android.OS.ParcelFileDescriptor parcelFileDescriptor = CurrentActivity.ContentResolver.OpenFileDescriptor(uri, "r");
			Java.IO.FileDescriptor fileDescriptor = parcelFileDescriptor.FileDescriptor;
			Java.IO.FileReader fileReader = new Java.IO.FileReader(fileDescriptor);
			Java.IO.BufferedReader bufferedReader = new Java.IO.BufferedReader(fileReader);
			string text2 = bufferedReader.ReadLine();
			AppHelper.InitLogging("Full_Line: " + text2);
			item = DateTime.Parse(text2);
			string text3 = bufferedReader.ReadLine();
			if (text3 != null)
			{
				AppHelper.InitLogging("Second_Line: " + text3);
				num = int.Parse(text3);
			}
			bufferedReader.Close();
			fileReader.Close();
			parcelFileDescriptor.Close();
		}
		catch (Exception ex)
		{
			AppHelper.InitLogging(ex.Message);
		}
		// A count above the same build number that RefreshPackageFlags checks drops the date. For
		// example, a second line of "16000" returns (null, 16000).
		if (num > int.Parse("15980"))
		{
			return new Tuple<DateTime?, int>(null, num);
		}
		return new Tuple<DateTime?, int>(item, num);
	}

	private string GetPackageVersion(string suffix)
	{
		string result = "";
		// An empty suffix targets the base package name itself. Otherwise "x" becomes base + ".x".
		// Any failure, such as the package not being installed, yields "".
		if (suffix.Length > 0)
		{
			suffix = "." + suffix;
		}
		try
		{
			result = CurrentActivity.PackageManager.GetPackageInfo(RedK47D6Q0EhlUjlpLq.ReadResourceString(7086) + suffix, 0).VersionName;
		}
		catch
		{
		}
		return result;
	}

	private string GetPackageFilesDir(string suffix)
	{
		string result = "";
		if (suffix.Length > 0)
		{
			suffix = "." + suffix;
		}
		try
		{
			// IgnoreSecurity lets the context be created for another package so that its FilesDir
			// path can be read. An empty result is how callers detect that the package is absent.
			result = CurrentActivity.CreatePackageContext(RedK47D6Q0EhlUjlpLq.ReadResourceString(7086) + suffix, Android.Content.PackageContextFlags.IgnoreSecurity).FilesDir.AbsolutePath;
		}
		catch
		{
		}
		return result;
	}

	public void RefreshPackageFlags()
	{
		detectedFlags = new Dictionary<string, bool>();
		expectedFlags = new Dictionary<string, bool>();
		string expectedBuild = "15980";
		AppHelper.InitLogging(RedK47D6Q0EhlUjlpLq.ReadResourceString(35796) + expectedBuild);
		string firstPackage = RedK47D6Q0EhlUjlpLq.ReadResourceString(35826);
		string secondPackage = RedK47D6Q0EhlUjlpLq.ReadResourceString(35842);
		string thirdPackage = RedK47D6Q0EhlUjlpLq.ReadResourceString(35858);
		string fourthPackage = RedK47D6Q0EhlUjlpLq.ReadResourceString(35878);
		string mainBuild = GetPackageVersion("");
		string[] parts = mainBuild.Split('.');
		// The build is the fourth dot-separated part of versionName: "1.2.3.15980" gives "15980",
		// and a name with fewer parts gives "". The first variant uses a catch on the index
		// instead of a length check, with the same "" result.
		mainBuild = parts.Length > 3 ? parts[3] : "";
		string firstBuild = "";
		try
		{
			firstBuild = GetPackageVersion(firstPackage);
			parts = firstBuild.Split('.');
			firstBuild = parts[3];
		}
		catch
		{
			firstBuild = "";
		}
		string secondBuild = GetPackageVersion(secondPackage);
		parts = secondBuild.Split('.');
		secondBuild = parts.Length > 3 ? parts[3] : "";
		string thirdBuild = GetPackageVersion(thirdPackage);
		parts = thirdBuild.Split('.');
		thirdBuild = parts.Length > 3 ? parts[3] : "";
		string mainDir = GetPackageFilesDir("");
		string firstDir = GetPackageFilesDir(firstPackage);
		string secondDir = GetPackageFilesDir(secondPackage);
		string thirdDir = GetPackageFilesDir(thirdPackage);
		string fourthDir = GetPackageFilesDir(fourthPackage);
		string mainKey = RedK47D6Q0EhlUjlpLq.ReadResourceString(6976);
		string firstKey = RedK47D6Q0EhlUjlpLq.ReadResourceString(5138);
		string secondKey = RedK47D6Q0EhlUjlpLq.ReadResourceString(7010);
		string thirdKey = RedK47D6Q0EhlUjlpLq.ReadResourceString(7046);
		string fourthKey = RedK47D6Q0EhlUjlpLq.ReadResourceString(9582);
		detectedFlags[mainKey] = !mainDir.IsEqualToString("");
		expectedFlags[mainKey] = mainBuild.IsEqualToString(expectedBuild);
		detectedFlags[firstKey] = !firstDir.IsEqualToString("");
		expectedFlags[firstKey] = firstBuild.IsEqualToString(expectedBuild);
		detectedFlags[secondKey] = !secondDir.IsEqualToString("");
		expectedFlags[secondKey] = secondBuild.IsEqualToString(expectedBuild);
		detectedFlags[thirdKey] = !thirdDir.IsEqualToString("");
		expectedFlags[thirdKey] = thirdBuild.IsEqualToString(expectedBuild);
		detectedFlags[fourthKey] = !fourthDir.IsEqualToString("");
		// The fourth variant has no build check, so it is expected to be present. If it is
		// missing, hasMismatch is set.
		expectedFlags[fourthKey] = true;
		hasMismatch = false;
		foreach (string item in detectedFlags.Keys)
		{
			// A flag pair that is false in both maps counts as a match, so an absent package with
			// no matching build does not set hasMismatch.
			if (detectedFlags[item] != expectedFlags[item])
			{
				hasMismatch = true;
			}
		}
	}

	public static bool IsUpToDate()
	{
		return !GetInstance().hasMismatch;
	}

	public static bool IsEnabled(string key)
	{
		return IsEnabledWithDefault(key, false);
	}

	public static bool IsEnabledWithDefault(string key, bool useExpected)
	{
		if (useExpected)
		{
			// The expected map is indexed directly, so a key other than the five set in
			// RefreshPackageFlags throws KeyNotFoundException here. The detected branch returns
			// false instead.
			return GetInstance().expectedFlags[key];
		}
		return GetInstance().detectedFlags.ContainsKey(key) && GetInstance().detectedFlags[key];
	}

	private static AudioRecord CreateAudioRecord()
	{
		ChannelIn[] array = new ChannelIn[2]{
			ChannelIn.Mono,
			ChannelIn.Stereo
		};
		Encoding[] array2 = new Encoding[2]{
			Encoding.Pcm16bit,
			Encoding.Pcm8bit
		};
		int[] obj = SampleRates;
		// Tries every sample rate, then 16-bit before 8-bit, then mono before stereo. It returns
		// the first recorder that both initializes and is actually recording, so the caller
		// receives it already started. Returns null if no combination works.
		foreach (int num in obj)
		{
			Encoding[] array4 = array2;
			foreach (Encoding encoding in array4)
			{
				ChannelIn[] array5 = array;
				foreach (ChannelIn channelIn in array5)
				{
					try
					{
						AppHelper.InitLogging("Passed params: " + num + " ; " + encoding + " ; " + channelIn);
						int bufferSizeInBytes = AudioRecord.GetMinBufferSize(num, channelIn, encoding);
						// A buffer size of 0 means this combination gives no usable size, so
						// constructing a recorder with it is skipped.
						if (bufferSizeInBytes == 0)
						{
							continue;
						}
						AudioRecord audioRecord = new AudioRecord(AudioSource.Default, num, channelIn, encoding, bufferSizeInBytes);
						if (audioRecord.State != State.Initialized)
						{
							continue;
						}
						audioRecord.StartRecording();
						if (audioRecord.RecordingState == RecordState.Recording)
						{
							return audioRecord;
						}
						audioRecord.Release();
					}
					catch (Exception ex)
					{
						AppHelper.InitLogging(num + "Exception: " + ex);
					}
				}
			}
		}
		return null;
	}

	// The microphone the oscilloscope and the mic listen to: started by the first call (once), then each call reads a tenth of a
	// second from it: the samples (-1..1) into SampleBuffer (ViewportWidth frames of ViewportHeight channels), their peak into Volume.
	public void ListenMicrophone()
	{
		// isActive is set before the attempt, so if CreateAudioRecord returns null it is never
		// retried, and every later call leaves at the null check below.
		if (recorder == null && !isActive)
		{
			isActive = true;
			recorder = CreateAudioRecord();
		}
		if (recorder == null)
		{
			return;
		}
		// One tenth of a second of interleaved samples: at 44100 Hz stereo that is 4410 × 2 = 8820
		// shorts.
		short[] samples = new short[recorder.SampleRate / 10 * recorder.ChannelCount];
		int count = recorder.Read(samples, 0, samples.Length);
		if (count <= 0)
		{
			return;
		}
		float[] buffer = new float[count];
		float peak = 0f;
		for (int i = 0; i < count; i++)
		{
			// Dividing by 32768 maps the 16-bit range -32768..32767 onto -1..just under 1.
			buffer[i] = samples[i] / 32768f;
			peak = Math.Max(peak, Math.Abs(buffer[i]));
		}
		PlaybackRate = recorder.SampleRate;
		Channel = recorder.ChannelCount;
		ViewportHeight = Channel;
		// count holds interleaved samples, so frames are count / Channel. For example, 8820 / 2
		// gives 4410 frames, which is also added to FrameCount as a running total.
		ViewportWidth = count / Channel;
		FrameCount += ViewportWidth;
		Volume = peak;
		SampleBuffer = buffer;
	}
}
