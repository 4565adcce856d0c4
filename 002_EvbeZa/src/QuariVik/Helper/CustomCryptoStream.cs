/*
 * Lets a CryptoStream be disposed while the wrapped stream stays open: with
 * disposeUnderlyingStream false, Dispose writes the final block itself and calls the base with
 * false.
 */
using System.IO;
using System.Security.Cryptography;

namespace QuariVik.Helper
{
    public class CustomCryptoStream : CryptoStream
    {
        private Stream _stream;
        private bool _disposeUnderlyingStream;

        public CustomCryptoStream(Stream stream, ICryptoTransform transform, CryptoStreamMode mode, bool disposeUnderlyingStream = false)
            : base(stream, transform, mode)
        {
            _stream = stream;
            _disposeUnderlyingStream = disposeUnderlyingStream;
        }

        protected override void Dispose(bool disposing)
        {
            if (!_disposeUnderlyingStream)
            {
                // The final block is written here because the base is then called with disposing
                // false, which leaves the wrapped stream open.
                if (!HasFlushedFinalBlock)
                    FlushFinalBlock();
                base.Dispose(false);
            }
            else
                base.Dispose(true);
        }
    }
}
