namespace Chris.Util
{
    using System;
    using System.Text;

    /// <summary>
    /// The password encoding: DES over the UTF-8 text with the library's fixed key, as Base64.
    /// </summary>
    public static class DES
    {
        private static readonly byte[] key = Encoding.ASCII.GetBytes("NOP.UM.K");
        private static readonly byte[] iv = Encoding.ASCII.GetBytes("NOP.UM.V");

        /// <summary>
        /// Encodes the text; the same text always gives the same code, and null gives null.
        /// </summary>
        public static String Encode(String text)
        {
            if (text == null)
            {
                return null;
            }
            using (System.Security.Cryptography.DES des = System.Security.Cryptography.DES.Create())
            {
                des.Key = key;
                return Convert.ToBase64String(des.EncryptCbc(Encoding.UTF8.GetBytes(text), iv));
            }
        }
    }
}
