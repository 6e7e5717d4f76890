// Stand-in for the Windows Runtime (Windows.Foundation, Windows.Storage.Streams) on Linux: the
// members that the Windows contact store add-in calls, returning awaitable tasks.
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace Windows.Foundation
{
    public delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);

    /// <summary>Where the stand-in keeps its data: $JALLAVIK_WINDOWS_DATA, else ~/.jallavik-windows.</summary>
    public static class StandInFolder
    {
        public static string Root
        {
            get
            {
                return Environment.GetEnvironmentVariable("JALLAVIK_WINDOWS_DATA")
                    ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".jallavik-windows");
            }
        }

        public static string Of(string name)
        {
            return Path.Combine(Root, name);
        }

        /// <summary>Calls changed for every change of a file in the folder (made if missing) or below it.</summary>
        public static FileSystemWatcher Watch(string folder, Action changed)
        {
            Directory.CreateDirectory(folder);
            var watcher = new FileSystemWatcher(folder) { IncludeSubdirectories = true };
            FileSystemEventHandler handler = (s, e) => changed();
            watcher.Changed += handler;
            watcher.Created += handler;
            watcher.Deleted += handler;
            watcher.Renamed += (s, e) => changed();
            watcher.EnableRaisingEvents = true;
            return watcher;
        }
    }
}

namespace Windows.Storage.Streams
{
    public interface IInputStream : IDisposable
    {
    }

    public interface IRandomAccessStreamWithContentType : IDisposable
    {
        ulong Size { get; }
        IInputStream GetInputStreamAt(ulong position);
    }

    public interface IRandomAccessStreamReference
    {
        Task<IRandomAccessStreamWithContentType> OpenReadAsync();
    }

    public class RandomAccessStreamReference : IRandomAccessStreamReference
    {
        readonly byte[] _data;

        RandomAccessStreamReference(byte[] data)
        {
            _data = data;
        }

        public static RandomAccessStreamReference CreateFromBytes(byte[] data)
        {
            return new RandomAccessStreamReference(data);
        }

        public Task<IRandomAccessStreamWithContentType> OpenReadAsync()
        {
            return Task.FromResult<IRandomAccessStreamWithContentType>(new ByteStream(_data, 0));
        }
    }

    class ByteStream : IRandomAccessStreamWithContentType, IInputStream
    {
        internal readonly byte[] Data;
        internal int Position;

        public ByteStream(byte[] data, int position)
        {
            Data = data;
            Position = position;
        }

        public ulong Size { get { return (ulong)Data.Length; } }
        public IInputStream GetInputStreamAt(ulong position) { return new ByteStream(Data, (int)position); }
        public void Dispose() { }
    }

    public class DataReader : IDisposable
    {
        readonly ByteStream _stream;
        byte[] _loaded = new byte[0];
        int _read;

        public DataReader(IInputStream inputStream)
        {
            // Any input stream other than this stub's own ByteStream fails this cast with an
            // InvalidCastException, while the real DataReader accepts any IInputStream.
            _stream = (ByteStream)inputStream;
        }

        public Task<uint> LoadAsync(uint count)
        {
            int n = Math.Min((int)count, _stream.Data.Length - _stream.Position);
            _loaded = new byte[n];
            Array.Copy(_stream.Data, _stream.Position, _loaded, 0, n);
            _stream.Position += n;
            _read = 0;
            return Task.FromResult((uint)n);
        }

        public void ReadBytes(byte[] value)
        {
            Array.Copy(_loaded, _read, value, 0, value.Length);
            _read += value.Length;
        }

        public string ReadString(uint codeUnitCount)
        {
            // This decodes every loaded byte that is left and marks all of them read before
            // cutting to codeUnitCount characters, so any extra bytes are dropped. The real
            // ReadString consumes only the requested code units.
            var s = Encoding.UTF8.GetString(_loaded, _read, _loaded.Length - _read);
            _read = _loaded.Length;
            return s.Substring(0, Math.Min(s.Length, (int)codeUnitCount));
        }

        public void Dispose() { }
    }
}
