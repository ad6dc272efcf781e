/*
 * Provides static helpers: integer parsing with a fallback, text and byte conversion in the
 * default encoding, a bold UI font, a polling wait with a timeout, and file writing. It also has
 * random numbers, hex decoding, and local IP address lookup in byte and string form. The only
 * state the methods share is the single Random instance.
 */
using System;
using System.Text;
using System.Drawing;
using System.IO;

namespace CalnoTia {
    class Util {
        public static int toInt(Object value) {
            return toInt(value, 0);
        }

        /// <summary>
        /// Goes through ToString, so a boxed 12.5 becomes "12.5", which is not an integer and
        /// yields defaultValue. Null also yields defaultValue.
        /// </summary>
        public static int toInt(Object value, int defaultValue) {
            if (value != null)
                return toInt(value.ToString(), defaultValue);

            return defaultValue;
        }

        public static int toInt(String value) {
            return toInt(value, 0);
        }

        public static int toInt(String value, int defaultValue) {
            int retValue = defaultValue;
            try {
                // TryParse with the default integer style accepts surrounding whitespace, so " 42
                // " gives 42. Null or "abc" gives defaultValue.
                if (!Int32.TryParse(value, out retValue))
                    retValue = defaultValue;
            } catch (FormatException) {
                retValue = defaultValue;
            }

            return retValue;
        }

        public static String toString(byte[] buffer) {
            // Encoding.Default is the system ANSI code page on .NET Framework and UTF-8 on .NET
            // Core and later. Bytes written by one process must be read back with the same
            // setting.
            return Encoding.Default.GetString(buffer);
        }

        public static String toString(byte[] buffer, int index, int count) {
            return Encoding.Default.GetString(buffer, index, count);
        }

        public static byte[] toByteArray(String value) {
            return Encoding.Default.GetBytes(value);
        }

        public static Font getFont(float size) {
            return new Font("Microsoft Sans Serif", size, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
        }

        /// <summary>
        /// The condition is tested before each 50 ms sleep, so a condition that is already true
        /// returns at once, and a timeout is noticed up to about 50 ms late. Casting the long
        /// difference to int keeps the elapsed time right across TickCount wraparound: from
        /// int.MaxValue to int.MinValue + 10 the difference is -4294967285, which becomes 11.
        /// </summary>
        public static void WaitUntil(Func<bool> condition, int timeoutMs) {
            long startTime = System.Environment.TickCount;

            while (!condition()) {
                System.Threading.Thread.Sleep(50);

                if ((int)(System.Environment.TickCount - startTime) > timeoutMs)
                    throw new BCException("listener mode");
            }
        }

        public static void writeDataToFile(string filename, byte[] data) {
            // Only the part before the first backslash is checked and created, so for logs\a.bin
            // the folder logs is made first. FileMode.Create replaces an existing file.
            if (filename.IndexOf("\\") >= 0) {
                String dir = filename.Substring(0, filename.IndexOf("\\"));
                if (!Directory.Exists(dir))
                    Directory.CreateDirectory(dir);
            }

            FileStream fs = File.Open(filename, FileMode.Create);
            fs.Write(data, 0, data.Length);
            fs.Flush();
            fs.Close();
        }

        // One generator for every call: new ones made in the same tick would share a seed.
        private static readonly Random rand = new Random();

        /// <summary>
        /// Returns a value from 0 to max - 1. A max of 0 returns 0, and a negative max throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static int random(int max) {
            return rand.Next(max);
        }

        /// <summary>
        /// Takes two characters per byte, in either case: "0A1f" gives {0x0A, 0x1F}. An empty
        /// string gives an empty array, and a non-hex pair makes byte.Parse throw FormatException.
        /// </summary>
        public static byte[] HexStringToByteArray(string hexString) {
            if (hexString.Length % 2 != 0)
                throw new ArgumentException(String.Format(System.Globalization.CultureInfo.InvariantCulture, "The binary key cannot have an odd number of digits: {0}", hexString));
            byte[] ret = new byte[hexString.Length / 2];

            for (int i = 0; i < ret.Length; i++) {
                string hex = hexString.Substring(i * 2, 2);
                ret[i] = byte.Parse(hex, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture);
            }
            return ret;
        }

        /// <summary>
        /// A single address is used as is. With several, the first one not starting with 169.254
        /// (link-local) is used. No addresses, or only link-local ones, give four zero bytes.
        /// </summary>
        public static byte[] getLocalIpAddress() {
            byte[] ret = new byte[4];
            string[] addrList = NetHelper.GetLocalIPAddress();
            if (addrList == null || addrList.Length == 0) {
                return ret;
            }

            if (addrList.Length == 1) {
                string[] abIP;

                abIP = addrList[0].Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries);

                // A part that fails with one of the caught exceptions leaves that byte and all
                // later bytes at zero. Bytes parsed before it are kept.
                try {
                    ret[0] = (byte)int.Parse(abIP[0]);
                    ret[1] = (byte)int.Parse(abIP[1]);
                    ret[2] = (byte)int.Parse(abIP[2]);
                    ret[3] = (byte)int.Parse(abIP[3]);
                } catch (FormatException) {

                } catch (ArgumentNullException) {

                } catch (OverflowException) {

                }
                return ret;
            }

            for (int i = 0; i < addrList.Length; i++) {

                if (addrList[i].StartsWith("169.254") == false) {
                    string[] abIP = addrList[i].Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries);;

                    try {
                        ret[0] = (byte)int.Parse(abIP[0]);
                        ret[1] = (byte)int.Parse(abIP[1]);
                        ret[2] = (byte)int.Parse(abIP[2]);
                        ret[3] = (byte)int.Parse(abIP[3]);
                    } catch (System.FormatException) {

                    } catch (ArgumentNullException) {

                    } catch (OverflowException) {

                    }
                    return ret;
                }
            }

            return ret;
        }

        /// <summary>
        /// 로컬 IP를 문자열로 보내주는 함수
        /// </summary>
        /// <returns>Local IP</returns>
        public static string GetLocalIp() {

            // Makes the same choice as getLocalIpAddress but returns text. A single address is
            // returned even if it is link-local. When there are no addresses, or only link-local
            // ones, the result is "".
            String ret = "";
            string[] addrList = NetHelper.GetLocalIPAddress();

            if (addrList == null || addrList.Length == 0) {
                return ret;
            }

            if (addrList.Length == 1) {
                ret = addrList[0];
            } else {
                for (int i = 0; i < addrList.Length; i++) {

                    if (addrList[i].StartsWith("169.254") == false) {
                        ret = addrList[i];

                        break;
                    }
                }
            }

            return ret;
        }
    }
}
