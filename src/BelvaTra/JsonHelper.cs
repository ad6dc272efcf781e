/*
 * Holds a single Newtonsoft JObject that callers fill by parsing text or UTF-8 bytes or by setting
 * keys, then read back with getValue or write out compactly as a string or UTF-8 bytes. A null
 * input makes parse return false and leaves the current object unchanged.
 */
using System;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BelvaTra
{
    /// <summary>
    /// One flat JSON object. parse replaces it, addKeyValue sets a key, and the make methods
    /// write it out without indentation.
    /// </summary>
    public class JsonHelper
    {
        private JObject json = new JObject();

        public bool parse(string jsonString)
        {
            if (jsonString == null)
            {
                return false;
            }
            try
            {
                // Printer replies carry a trailing NUL.
                json = JObject.Parse(jsonString.Trim('\0', ' ', '\r', '\n'));
                return true;
            }
            catch (JsonException)
            {
                // Reset so that a malformed reply leaves no keys from earlier input for getValue
                // to return.
                json = new JObject();
                return false;
            }
        }

        public bool parse(byte[] jsonBuffer)
        {
            if (jsonBuffer == null)
            {
                return false;
            }
            return parse(Encoding.UTF8.GetString(jsonBuffer));
        }

        /// <summary>
        /// The value as text, "" when the key is absent.
        /// </summary>
        public string getValue(string key)
        {
            JToken token = json[key];
            if (token == null || token.Type == JTokenType.Null)
            {
                return "";
            }
            // Non-string tokens come back as compact JSON text, so the number 5 gives "5" and a
            // nested object gives its own JSON.
            return token.Type == JTokenType.String ? (string)token : token.ToString(Formatting.None);
        }

        public void addKeyValue(string key, object value)
        {
            // A null value is stored as JSON null, which getValue then reports as "".
            json[key] = value == null ? JValue.CreateNull() : JToken.FromObject(value);
        }

        public string makeJsonString()
        {
            return json.ToString(Formatting.None);
        }

        public byte[] makeJsonBuffer()
        {
            return Encoding.UTF8.GetBytes(makeJsonString());
        }

        public static string MakeEmptyJson(int inquiryId)
        {
            JsonHelper jsonHelper = new JsonHelper();
            // For example, MakeEmptyJson(7) yields {"bes_inquiry_id":7}.
            jsonHelper.addKeyValue("bes_inquiry_id", inquiryId);
            return jsonHelper.makeJsonString();
        }
    }
}
