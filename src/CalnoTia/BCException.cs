/*
 * Exception type whose optional message is passed on to Exception.
 */
using System;

namespace CalnoTia {
    public class BCException : Exception {
        public BCException() { }

        public BCException(string message) : base(message) { }
    }
}
