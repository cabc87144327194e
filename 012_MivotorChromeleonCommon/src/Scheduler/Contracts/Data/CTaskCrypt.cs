/*
 * Encrypts and decrypts strings with RC2, using the key and initialization vector bytes set up by
 * Init. EncryptData puts the plaintext's byte count, as five digits, in front of the cipher bytes,
 * which are stored as UTF-16 text. DecryptData reads that prefix, turns the rest back into bytes,
 * and returns exactly that many plaintext bytes as UTF-8.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data
{
    [Serializable]
    public sealed class CTaskCrypt
    {
        private readonly RC2CryptoServiceProvider m_ObjRc2;
        private byte[] m_AByteKey;
        private byte[] m_AByteInitVector;
        private readonly string m_StrKey = "";

        public CTaskCrypt(string strKey)
        {
            m_StrKey = strKey;
            m_ObjRc2 = new RC2CryptoServiceProvider();
            Init(strKey);
        }

        private void Init(string _strKey)
        {
            string key = UnicodeEncoding.Unicode.GetBytes(_strKey).ToString();
            string iv = UnicodeEncoding.Unicode.GetBytes(_strKey).ToString();
            m_AByteKey = Encoding.UTF8.GetBytes(key);
            m_AByteInitVector = Encoding.UTF8.GetBytes(iv);
        }

        /////// Check the key
        public bool CheckKey(string strKey)
        {
            // Compares the given string with the one passed to the constructor, ordinally and
            // case-sensitively. A null argument throws.
            return strKey.Equals(m_StrKey);
        }

        /////// Encrypt the string
        public string EncryptData(string strValue)
        {
            // A new encryptor is created on every call, so calls share no transform state.
            ICryptoTransform objTransform =
                m_ObjRc2.CreateEncryptor(m_AByteKey, m_AByteInitVector);
            MemoryStream objMemStream = new MemoryStream();
            CryptoStream objCryptoStream = new CryptoStream(objMemStream,
                objTransform, CryptoStreamMode.Write);
            byte[] aByteValues = Encoding.UTF8.GetBytes(strValue);
            objCryptoStream.Write(aByteValues, 0,
                Convert.ToInt32(aByteValues.Length));
            objCryptoStream.FlushFinalBlock();
            byte[] buffer3 = objMemStream.ToArray();
            // The prefix is the UTF-8 byte count of the plaintext, not its character count, padded
            // to five digits; a 3-byte value gives "00003". The cipher bytes are then decoded as
            // UTF-16, two bytes per character. RC2's 8-byte blocks keep their count even.
            return ((int)aByteValues.Length).ToString("00000") + Encoding.Unicode.GetString(buffer3);
        }
        ////// End EncryptData

        /////// Decrypt the string
        public string DecryptData(string strCrypt)
        {
            // The first five characters are parsed as a base-10 length. The rest is turned back
            // into bytes with the same UTF-16 encoding EncryptData used.
            int nPlainTextLen = Convert.ToInt32(strCrypt.Substring(0, 5), 10);
            strCrypt = strCrypt.Remove(0, 5);
            ICryptoTransform objTransform =
                m_ObjRc2.CreateDecryptor(m_AByteKey, m_AByteInitVector);
            byte[] tmpArr = Encoding.Unicode.GetBytes(strCrypt);
            MemoryStream objMemStream = new MemoryStream(tmpArr);
            CryptoStream cryptostream = new CryptoStream(objMemStream,
                objTransform, CryptoStreamMode.Read);

            // The buffer is sized from the prefix, so the result has the original byte count and
            // excludes the block padding.
            byte[] buffer3 = new byte[nPlainTextLen];
            int num3 = cryptostream.Read(buffer3, 0, nPlainTextLen);
            return Encoding.UTF8.GetString(buffer3);
        }
        ////// End DecryptData


    } ////// End Class
}
