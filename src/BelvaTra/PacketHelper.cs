/*
 * Builds and parses framed messages made of a two-byte header, a two-byte message type, a
 * four-byte payload length and then the payload, with both numbers little-endian. The static make
 * methods produce a whole frame from an id and a payload. A PacketHelper instance parses one
 * received buffer: init loads the bytes into a queue, and parse consumes the header and fills
 * MsgId and PayloadSize. The InquiryId and Payload properties then dequeue the rest, so they are
 * read after parse returns 1, and InquiryId, if used, comes before Payload. verifyChecksum is a
 * separate check on a whole byte array.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace BelvaTra {
    class PacketHelper {
        private static readonly byte[] header = { 0x28, 0x36 };

        private int messageType = 0x0;
        private long payloadSize = 0;
        public int parseState = 0;

        private static byte[] makeMessageType(int messageType) {
            byte[] type = new byte[2];
            type[0] = (byte)(messageType % 0x100);
            type[1] = (byte)(messageType / 0x100);

            return type;
        }
        public static byte[] makePayloadSize(int payloadSize) {
            byte[] size = new byte[4];
            // Each quotient is cast to byte, which keeps its low eight bits. For example, 300
            // (0x12C) gives {0x2C, 0x01, 0x00, 0x00}.
            size[0] = (byte)(payloadSize % 0x100);
            size[1] = (byte)(payloadSize / 0x100);
            size[2] = (byte)(payloadSize / 0x10000);
            size[3] = (byte)(payloadSize / 0x1000000);

            return size;
        }
        /// <summary>
        /// For msgId 5 and a 3-byte payload the frame is 28 36 05 00 03 00 00 00 followed by the 3
        /// payload bytes, 11 bytes in all.
        /// </summary>
        public static byte[] make(int msgId, byte[] payload) {
            MemoryStream packet = new MemoryStream();

            // add header and payload
            packet.Write(header, 0, 2);

            byte[] tmp = makeMessageType(msgId);
            packet.Write(tmp, 0, 2);

            tmp = makePayloadSize(payload.Length);
            packet.Write(tmp, 0, 4);

            packet.Write(payload, 0, payload.Length);

            byte[] data = packet.ToArray();
            packet.Close();

            return data;
        }

        public static byte[] make(int msgId, string payload) {
            // The string is encoded with Encoding.Default through Util.toByteArray, so the
            // receiver has to decode it with the same encoding.
            byte[] bpayload = CalnoTia.Util.toByteArray(payload);

            return make(msgId, bpayload);
        }

        /// <summary>
        /// The last byte must make the sum of all bytes a multiple of 256. For {0x10, 0x20, 0xD0}
        /// the first two bytes sum to 48, and 256 - 48 = 208 = 0xD0, so it passes. When the sum is
        /// 0 the cast turns 256 into 0, so a single-byte array passes only if that byte is 0. Null
        /// or empty input returns false.
        /// </summary>
        public static bool verifyChecksum(byte[] data) {
            if (data == null || data.Length == 0) return false;

            int cs = 0;
            for (int i = 0; i < data.Length - 1; i++) {
                cs += data[i];
                cs %= 256;
            }

            return (data[data.Length - 1] == (byte)(256 - cs));
        }


        public int MsgId {
            get { return messageType; }
        }

        public long PayloadSize {
            get { return payloadSize; }
        }


        /// <summary>
        /// Each read dequeues four more bytes and lowers PayloadSize by 4, so it belongs between
        /// parse and Payload. A second read consumes four more bytes.
        /// </summary>
        public long InquiryId {
            get {
                return getInquiryId();
            }
        }


        public byte[] Payload {
            get { return getPayload(); }
        }


        private Queue<byte> receiveData = new Queue<byte>();
        public PacketHelper() { }


        private bool checkHeader() {
            if (receiveData.Dequeue() != header[0]
                || receiveData.Dequeue() != header[1]) {
                return false;
            }

            return true;
        }

        private int getMessageType() {
            int iType = receiveData.Dequeue();
            iType += receiveData.Dequeue() * 256;
            return iType;
        }

        private long getPayloadSize() {
            long iSize = 0;
            iSize += receiveData.Dequeue();
            iSize += receiveData.Dequeue() * 0x100;
            iSize += receiveData.Dequeue() * 0x10000;
            // The long literal keeps the top byte's product in 64-bit arithmetic, so a top byte of
            // 0xFF does not overflow int.
            iSize += receiveData.Dequeue() * 0x1000000L;

            return iSize;
        }

        private long getInquiryId() {
            long inquiryId = 0;
            inquiryId += receiveData.Dequeue();
            inquiryId += receiveData.Dequeue() * 0x100;
            inquiryId += receiveData.Dequeue() * 0x10000;
            inquiryId += receiveData.Dequeue() * 0x1000000L;
            payloadSize -= 4;

            return inquiryId;
        }

        private void clearStream() {
            receiveData.Clear();
        }

        public int streamSize() {
            return receiveData.Count;
        }

        public void init(byte[] buffer) {
            receiveData.Clear();

            foreach (byte b in buffer) {
                receiveData.Enqueue(b);
            }
        }

        public bool empty() {
            return receiveData.Count == 0;
        }

        // get packet
        public byte[] getPayload() {
            byte[] payload = null;
            // With too few bytes queued, this returns an empty array and dequeues nothing. A
            // payload size of 0 also gives an empty array.
            if (streamSize() >= payloadSize) {
                payload = new byte[payloadSize];
                for (int i = 0; i < payloadSize; i++) {
                    payload[i] = receiveData.Dequeue();
                }
            } else {
                payload = new byte[0];
            }

            return payload;
        }

        /// <summary>
        /// Returns 0 for an empty queue, for a bad header (the queue is then cleared), or for a
        /// buffer too short for the eight header bytes. Returns 2 when the header is read but fewer
        /// than PayloadSize bytes remain, and 1 when the whole payload is queued. On 2 the header
        /// bytes are already dequeued, and MsgId and PayloadSize hold the new values.
        /// </summary>
        public int parse() {
            if (empty())
                return 0;

            try {
                // check header
                if (!checkHeader()) {
                    Console.WriteLine("Invalid Header in parse packet");
                    clearStream();
                    return 0;
                }

                // get message type and payload size
                messageType = getMessageType();
                payloadSize = getPayloadSize();

                // check payload exist
                if (payloadSize > receiveData.Count) {
                    return 2;
                }

                // check payload size
                if (payloadSize > 0 && streamSize() < payloadSize) {
                    Console.WriteLine("wrong size in parse packet. receive size={0}, packet size={1}", receiveData.Count, payloadSize);
                    clearStream();
                    return 0;
                }
            } catch (InvalidOperationException) {
                return 0;
            }

            return 1;
        }
    }
}
