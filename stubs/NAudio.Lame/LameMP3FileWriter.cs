// Stand-in for the NAudio.Lame package (not served here): LameMP3FileWriter, a write-only stream
// that encodes the PCM written to it (IEEE float 32-bit or PCM 16-bit, mono or stereo) to an MP3
// file through the system's libmp3lame (Debian's libmp3lame0).
using System;
using System.IO;
using System.Runtime.InteropServices;
using NAudio.Wave;

namespace NAudio.Lame
{
    public class LameMP3FileWriter : Stream
    {
        private const string Lib = "libmp3lame.so.0";
        [DllImport(Lib)] private static extern IntPtr lame_init();
        [DllImport(Lib)] private static extern int lame_set_in_samplerate(IntPtr gfp, int rate);
        [DllImport(Lib)] private static extern int lame_set_num_channels(IntPtr gfp, int channels);
        [DllImport(Lib)] private static extern int lame_set_brate(IntPtr gfp, int brate);
        [DllImport(Lib)] private static extern int lame_init_params(IntPtr gfp);
        [DllImport(Lib)] private static extern int lame_encode_buffer_ieee_float(IntPtr gfp, float[] left, float[] right, int samples, byte[] mp3, int mp3Size);
        [DllImport(Lib)] private static extern int lame_encode_flush(IntPtr gfp, byte[] mp3, int mp3Size);
        [DllImport(Lib)] private static extern int lame_close(IntPtr gfp);

        private readonly WaveFormat format;
        private readonly FileStream file;
        private IntPtr lame;

        public LameMP3FileWriter(string outFileName, WaveFormat format, int bitRate)
        {
            if (!(format.Encoding == WaveFormatEncoding.IeeeFloat && format.BitsPerSample == 32 ||
                  format.Encoding == WaveFormatEncoding.Pcm && format.BitsPerSample == 16) || format.Channels > 2)
                throw new ArgumentException("Only 32-bit IEEE float or 16-bit PCM, mono or stereo, is supported.", nameof(format));
            this.format = format;
            lame = lame_init();
            lame_set_in_samplerate(lame, format.SampleRate);
            lame_set_num_channels(lame, format.Channels);
            lame_set_brate(lame, bitRate);
            if (lame_init_params(lame) < 0)
            {
                lame_close(lame);
                throw new ArgumentException("libmp3lame refused the format or bit rate.");
            }
            file = new FileStream(outFileName, FileMode.Create, FileAccess.Write);
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            // In this stub the bytes after the last whole frame of a call are dropped; NAudio.Lame
            // keeps its input in a buffer, so a frame split across two Write calls still reaches
            // the encoder there.
            int frames = count / format.BlockAlign, size = format.BitsPerSample / 8;
            var left = new float[frames];
            var right = format.Channels == 2 ? new float[frames] : left;
            for (int i = 0; i < frames; i++)
            {
                int p = offset + i * format.BlockAlign;
                left[i] = Sample(buffer, p);
                if (format.Channels == 2)
                    right[i] = Sample(buffer, p + size);
            }
            var mp3 = new byte[frames * 5 / 4 + 7200];
            Check(lame_encode_buffer_ieee_float(lame, left, right, frames, mp3, mp3.Length), mp3);
        }

        private float Sample(byte[] buffer, int p)
        {
            return format.Encoding == WaveFormatEncoding.IeeeFloat
                ? BitConverter.ToSingle(buffer, p)
                : BitConverter.ToInt16(buffer, p) / 32768f;
        }

        private void Check(int written, byte[] mp3)
        {
            if (written < 0)
                throw new IOException("libmp3lame error " + written);
            file.Write(mp3, 0, written);
        }

        protected override void Dispose(bool disposing)
        {
            if (lame != IntPtr.Zero)
            {
                var mp3 = new byte[7200];
                try
                {
                    Check(lame_encode_flush(lame, mp3, mp3.Length), mp3);
                }
                finally
                {
                    lame_close(lame);
                    lame = IntPtr.Zero;
                    file.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        public override bool CanRead => false;
        public override bool CanSeek => false;
        public override bool CanWrite => true;
        public override long Length => file.Length;
        public override long Position { get => file.Position; set => throw new NotSupportedException(); }
        public override void Flush() => file.Flush();
        public override int Read(byte[] buffer, int offset, int count) => throw new NotSupportedException();
        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();
    }
}
