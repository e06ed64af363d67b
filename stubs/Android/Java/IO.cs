// Stand-in for Xamarin.Android's Java.IO and Java.Nio: files, descriptors, readers and byte buffers over .NET streams.
using System;
using System.IO;
using System.Text;

namespace Java.IO
{
    public class IOException : Java.Lang.Exception
    {
        public IOException(string message) : base(message)
        {
        }
    }

    public class FileNotFoundException : IOException
    {
        public FileNotFoundException(string message) : base(message)
        {
        }
    }

    public class File : Java.Lang.Object
    {
        internal File(string path)
        {
            AbsolutePath = System.IO.Path.GetFullPath(path);
        }

        public string AbsolutePath { get; }
    }

    // A descriptor names a file on the device (path) or content a provider answered with (bytes).
    public sealed class FileDescriptor : Java.Lang.Object
    {
        private readonly string path;
        private readonly byte[] content;

        internal FileDescriptor(string path)
        {
            this.path = path;
        }

        internal FileDescriptor(byte[] content)
        {
            this.content = content;
        }

        internal long Length => content != null ? content.Length : new FileInfo(path).Length;

        internal Stream OpenRead()
        {
            if (content != null)
            {
                return new MemoryStream(content, false);
            }
            if (!System.IO.File.Exists(path))
            {
                throw new FileNotFoundException(path + ": open failed: ENOENT (No such file or directory)");
            }
            return new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        }

        internal byte[] ReadRange(long offset, long length)
        {
            using (Stream stream = OpenRead())
            {
                stream.Seek(offset, SeekOrigin.Begin);
                byte[] data = new byte[Math.Max(0, Math.Min(length, stream.Length - offset))];
                int done = 0;
                while (done < data.Length)
                {
                    int read = stream.Read(data, done, data.Length - done);
                    if (read <= 0)
                    {
                        break;
                    }
                    done += read;
                }
                return data;
            }
        }
    }

    public abstract class Reader : Java.Lang.Object
    {
        internal abstract TextReader Text { get; }

        public virtual void Close()
        {
            Text.Dispose();
        }
    }

    public class FileReader : Reader
    {
        private readonly StreamReader reader;

        public FileReader(FileDescriptor fd)
        {
            reader = new StreamReader(fd.OpenRead(), Encoding.UTF8);
        }

        internal override TextReader Text => reader;
    }

    public class BufferedReader : Reader
    {
        private readonly Reader inner;

        public BufferedReader(Reader @in)
        {
            inner = @in;
        }

        internal override TextReader Text => inner.Text;

        public string ReadLine()
        {
            return inner.Text.ReadLine();
        }
    }

    public class ByteArrayOutputStream : Java.Lang.Object
    {
        private readonly MemoryStream bytes = new MemoryStream();

        public void Write(byte[] b, int off, int len)
        {
            bytes.Write(b, off, len);
        }

        public string ToString(string charsetName)
        {
            return Encoding.GetEncoding(charsetName).GetString(bytes.GetBuffer(), 0, (int)bytes.Length);
        }
    }
}

namespace Java.Nio
{
    public abstract class Buffer : Java.Lang.Object
    {
        internal int position;

        public Buffer Rewind()
        {
            position = 0;
            return this;
        }
    }

    public class ByteBuffer : Buffer
    {
        internal readonly byte[] array;

        private ByteBuffer(int capacity)
        {
            array = new byte[capacity];
        }

        public static ByteBuffer Allocate(int capacity)
        {
            return new ByteBuffer(capacity);
        }

        public ByteBuffer Get(byte[] dst)
        {
            if (dst.Length > array.Length - position)
            {
                throw new Java.Lang.RuntimeException("java.nio.BufferUnderflowException");
            }
            Array.Copy(array, position, dst, 0, dst.Length);
            position += dst.Length;
            return this;
        }

        internal void Put(byte[] src)
        {
            if (src.Length > array.Length - position)
            {
                throw new Java.Lang.RuntimeException("java.nio.BufferOverflowException");
            }
            Array.Copy(src, 0, array, position, src.Length);
            position += src.Length;
        }
    }
}
