/*
 * Wraps one native handle, created at construction and released in the finalizer, and copies its
 * data into managed arrays. ReadBytes and CopyInto each get a data pointer from the bridge and
 * copy a length built from GetColumnBytes and GetRowBytes rather than from the returned width,
 * height or stride. GetLayout and Decode pass the handle straight to the bridge. The handle field
 * is the only state the members share.
 */
using System;
namespace NativeBuffers {
internal class NativeBuffer
  {
    System.Runtime.InteropServices.HandleRef handle;
    public NativeBuffer () {
      // HandleRef ties the bridge-returned pointer to this wrapper; the next line passes it with 0
      // to another bridge call before any read.
      handle = new System.Runtime.InteropServices.HandleRef (this, Status.NativeBridge.swDmixVu9 ());
      Status.NativeBridge.hFwSuINF8 (handle.Handle, 0);
    }

    /// <summary>
    /// Two bridge calls run on the handle in this order, then the HandleRef is reset to a zero
    /// pointer.
    /// </summary>
    ~ NativeBuffer () {
      Status.NativeBridge.vKBaE1Zpb (handle.Handle);
      Status.NativeBridge.Jo3Ea05CZ (handle.Handle);
      handle = new System.Runtime.InteropServices.HandleRef (this, System.IntPtr.Zero);
    }

    public byte [] ReadBytes () {
      uint width;
      uint height;
      uint stride;
      System.IntPtr data = Status.NativeBridge.OxpNiVpQL (handle.Handle, out width, out height, out stride);
      // For example, counts of 4 and 3 give 64 × 48 × 3 / 2 = 4608 bytes.
      int length = GetColumnBytes () * GetRowBytes () * 3 / 2;
      byte [] result = new byte [length];
      // A null pointer yields a zero-filled array of full length, which callers cannot tell apart
      // from zero data.
      if (data == System.IntPtr.Zero) {
        return result;
      }
      System.Runtime.InteropServices.Marshal.Copy (data, result, 0, length);
      return result;
    }

    public int [] ReadInts () {
      int length = GetColumnBytes () * GetRowBytes ();
      int [] result = new int [length];
      // The bool from CopyInto is ignored, so a failed copy returns all zeros.
      CopyInto (ref result);
      return result;
    }

    public bool CopyInto (ref int [] target) {
      uint width;
      uint height;
      uint stride;
      System.IntPtr data = Status.NativeBridge.WDCAZ6NbK (handle.Handle, out width, out height, out stride);
      int length = GetColumnBytes () * GetRowBytes ();
      if (data == System.IntPtr.Zero) {
        return false;
      }
      try {
        // If target holds fewer than length ints this throws, and the catch turns that into false.
        System.Runtime.InteropServices.Marshal.Copy (data, target, 0, length);
      } catch (System.Exception exception) {
        System.Collections.Generic.Dictionary <string, string> properties = new System.Collections.Generic.Dictionary <string, string> ();
        properties.Add (Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString (0), length.ToString ());
        properties.Add (Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString (16), data.ToString ());
        properties.Add (Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString (26), ((object) target).ToString ());
        // The error goes to App Center only on API level 21 or above, but false is returned either
        // way.
        if ((int) Android.OS.Build.VERSION.SdkInt >= 21) {
          Microsoft.AppCenter.Crashes.Crashes.TrackError (exception, properties, System.Array.Empty <Microsoft.AppCenter.Crashes.ErrorAttachmentLog> ());
        }
        return false;
      }
      return true;
    }

    public int GetColumnBytes () {
      // The bridge count times 16, so the result is a multiple of 16.
      return (int) Status.NativeBridge.uctrhJgb2 (handle.Handle) * 16;
    }

    public int GetRowBytes () {
      return (int) Status.NativeBridge.qwH1WgSjU (handle.Handle) * 16;
    }

    public BufferLayout GetLayout () {
      uint valid;
      uint width;
      uint height;
      uint stride;
      uint offset;
      Status.NativeBridge.VYkQWWQ1N (handle.Handle, out valid, out width, out height, out stride, out offset);
      // Any valid value above zero sets IsValid, and each uint is cast to int.
      return new BufferLayout (valid > 0, (int) stride, (int) width, (int) height, (int) offset);
    }

    public Status.NativeBridge.DecodeStatus Decode (byte [] data, int offset, int length, out int bytesUsed) {
      return Status.NativeBridge.Decode (handle.Handle, data, offset, length, out bytesUsed);
    }

    internal struct BufferLayout {
      public bool IsValid; public int Stride; public int Width; public int Height; public int Offset; public BufferLayout (bool isValid, int stride, int width, int height, int offset) {
        IsValid = isValid;
        Stride = stride;
        Width = width; Height = height;
        Offset = offset;
      }
    }
  }
}
