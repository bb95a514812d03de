using System.Globalization;

namespace TALNETRO
{
    public enum ENCRYPTTYPE
    {
        INT,
        FLOAT
    }

    /// <summary>
    /// A game number (score, stars, factor) kept encrypted in memory: it is set as decimal text
    /// and read back as an int or a float.
    /// </summary>
    public class EncryptedGameVariable
    {
        private const string KEY = "ENCRYPTED_VARIABLE_KEY_PLACEHOLDER";
        private const string SALT = "ENCRYPTED_VARIABLE_SALT_PLACEHOLDER";

        private readonly ENCRYPTTYPE _type;
        private string _encrypted;

        public EncryptedGameVariable(ENCRYPTTYPE type)
        {
            _type = type;
            EncryptedVariable = "0";
        }

        /// <summary>
        /// Takes the value as decimal text ("12", "1.5") and keeps only its encrypted form.
        /// </summary>
        public string EncryptedVariable
        {
            set { _encrypted = Encryption.Encrypt(KEY, SALT, value); }
        }

        /// <summary>
        /// The value as an int; a FLOAT variable is truncated toward zero.
        /// </summary>
        public int GetDecryptedInt
        {
            get
            {
                string text = Encryption.Decrypt(KEY, SALT, _encrypted);
                int value;
                if (_type == ENCRYPTTYPE.INT && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
                    return value;
                return (int)ParseFloat(text);
            }
        }

        public float GetDecryptedFloat
        {
            get { return ParseFloat(Encryption.Decrypt(KEY, SALT, _encrypted)); }
        }

        private static float ParseFloat(string text)
        {
            // Text written with "" + float follows the current culture; literals are invariant.
            float value;
            if (!float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                float.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out value);
            return value;
        }
    }
}
