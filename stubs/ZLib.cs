// Stand-in for BRITEZA.XTrend.ZLib: ZOutputStream inflates zlib data through System.IO.Compression.
using System;
using System.IO;
using System.IO.Compression;

namespace BRITEZA.XTrend.ZLib
{
    /// <summary>Inflates the zlib data written to it (2-byte header, deflate data, adler32) into the stream it wraps.</summary>
    public class ZOutputStream : Stream
    {
        readonly Stream output;
        readonly MemoryStream input = new MemoryStream();
        long inflated;

        public ZOutputStream(Stream output) { this.output = output; }

        /// <summary>Inflates all that has come so far and hands on the bytes not handed on before.</summary>
        public override void Write(byte[] buffer, int offset, int count)
        {
            input.Write(buffer, offset, count);
            if (input.Length <= 2)
                return;
            using (DeflateStream inflater = new DeflateStream(new MemoryStream(input.GetBuffer(), 2, (int)input.Length - 2), CompressionMode.Decompress))
            {
                byte[] buff = new byte[4096];
                long at = 0;
                int n;
                while ((n = inflater.Read(buff, 0, buff.Length)) > 0)
                {
                    int skip = (int)Math.Max(0, Math.Min(n, inflated - at));
                    output.Write(buff, skip, n - skip);
                    at += n;
                }
                inflated = Math.Max(inflated, at);
            }
        }

        public override void Flush() { output.Flush(); }
        public override bool CanRead { get { return false; } }
        public override bool CanSeek { get { return false; } }
        public override bool CanWrite { get { return true; } }
        public override long Length { get { throw new NotSupportedException(); } }
        public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        public override int Read(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
        public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
        public override void SetLength(long value) { throw new NotSupportedException(); }
    }
}
