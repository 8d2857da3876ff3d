/*
 * Exception raised by the geometry conversion helpers for invalid or unsupported input; its
 * constructors forward to Exception, with an empty message by default.
 */
using System;

namespace BrariLor.Validations
{
    public class RuntimeException : Exception
    {
        public RuntimeException() : base(string.Empty) { }

        public RuntimeException(string message)
          : base(message) { }

        public RuntimeException(string message, Exception inner)
          : base(message, inner) { }
    }
}
