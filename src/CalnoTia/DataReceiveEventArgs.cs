/*
 * Carries a received byte buffer to event handlers, together with an optional template name,
 * inquiry id and remote address.
 */
using System;

namespace CalnoTia {
    public class DataReceiveEventArgs: EventArgs{
        private byte[] _buffer;
        public byte[] Buffer {
            get {
                return _buffer;
            }
        }
        public string TemplateName;

        /// <summary>
        /// Stays -1 when no id is given, so the buffer-only and template-name constructors both
        /// leave it at -1. Each constructor stores the buffer reference as passed, without copying
        /// it.
        /// </summary>
        private int _inquiryId = -1;
        public int InquiryId {
            get {
                return _inquiryId;
            }
        }

        public string remoteAddress;

        public DataReceiveEventArgs(byte[] buffer) {
            _buffer = buffer;
            _inquiryId = -1;
        }

        public DataReceiveEventArgs(byte[] buffer, string templateName) {
            _buffer = buffer;
            TemplateName = templateName;
        }

        public DataReceiveEventArgs(byte[] buffer, int inquiryId) {
            _buffer = buffer;
            _inquiryId = inquiryId;
        }

    }
}
