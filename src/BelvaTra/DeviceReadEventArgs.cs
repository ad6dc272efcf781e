/*
 * Event data for a device read, carrying an inquiry id and optionally a message id; the
 * one-argument constructor leaves MsgId at zero.
 */
using System;

namespace BelvaTra
{
    public class DeviceReadEventArgs : EventArgs
    {
        public int InquiryId;
        public int MsgId;

        public DeviceReadEventArgs(int inquiryId)
        {
            InquiryId = inquiryId;
        }

        public DeviceReadEventArgs(int inquiryId, int msgId)
        {
            InquiryId = inquiryId;
            MsgId = msgId;
        }
    }
}
