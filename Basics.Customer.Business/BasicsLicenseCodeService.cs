/*
 * Turns license text into a dash-grouped hex code and back. Encode prefixes the text with its
 * length, chains each character through XOR with the previous output byte starting from a random
 * seed, pads, appends a CRC16 checksum and splits the result into five-character groups. Decode
 * checks that checksum and reverses the chain. IsValid decodes a code, splits it with
 * BasicsLicenseValidationCode and compares only the login, ignoring case.
 */
using System;
using System.Linq;
using System.Text;

namespace Basics.Customer.Business
{
    public static class BasicsLicenseCodeService
    {
        public static bool IsValid(string validationCode, string login)
        {
            try
            {
                string decodedValue = Decode(validationCode);
                var v = BasicsLicenseValidationCode.ToValidationCode(decodedValue);

                if (String.Equals(v.Login, login, StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            catch (Exception)
            {
            }

            // Any exception, such as bad hex, a checksum mismatch or too few fields, ends here as
            // false.
            return false;
        }

        public static string Decode(string validationCode)
        {
            string sValue = validationCode.Replace("-", "");


            StringBuilder sb = new StringBuilder();
            // The first hex pair is the seed; each later pair is XORed with the pair before it,
            // which undoes Encode's chaining.
            int e = Convert.ToInt32(sValue.Substring(0, 2), 16);
            // le controle CRC ne prend pas en compte la chaine du CRC :-(
            string d = sValue.Substring(sValue.Length - 4);
            byte[] chaineCRC = System.Text.Encoding.Unicode.GetBytes(sValue);

            // Both sides checksum the same UTF-16 bytes of the text before the last four digits;
            // the string comparison is case-sensitive, so lowercase hex letters fail.
            string codeCRC = CRC16.CheckSum(chaineCRC, (short)(sValue.Length - 4)).ToString("X4");

            if (d != codeCRC)

                throw new Exception("Invalid CRC code");

            // Padding and checksum pairs are decoded too; the length cut below drops them.
            for (int i = 2; i < sValue.Length; i += 2)
            {
                if (i + 2 <= sValue.Length)
                {
                    string hexval = sValue.Substring(i, 2);
                    int currentCharcode = Convert.ToInt32(hexval, 16); // hex to   décimal conversion


                    int result = currentCharcode ^ e;
                    char resultChar = (char)(result);

                    sb.Append(resultChar);
                    e = currentCharcode;

                }
            }
            string v = sb.ToString();
            // The first two decoded characters give the payload length in hex, e.g. "05" keeps
            // five characters.
            int longueur = Convert.ToInt32(v.Substring(0, 2), 16);
            v = v.Substring(2, longueur);
            return v;

        }

        public static string Encode(string input)
        {
            short init_ = (short)Math.Round((double)(128 + Convert.ToInt32(new System.Random().NextDouble() * 128)));
            string resultStr = hex2((byte)init_);

            input = hex2((byte)(input.Length % 256)) + input;

            short xorVal, k, l;
            for (k = 0, l = (short)input.Length; k < l; k++)
            {
                xorVal = (short)(input[k] ^ init_);
                resultStr += hex2((byte)xorVal);
                init_ = xorVal;
            }

            // Appends "10" until the digit count plus four checksum digits is a multiple of five;
            // for "a|b|c", 2 seed + 2×7 = 16 digits, 16 + 4 = 20, so no padding and four groups.
            while ((resultStr.Length + 4) % 5 != 0)
            {
                resultStr += Convert.ToString((byte)Math.Floor(16.0), 16);
            }

            byte[] bytes = Encoding.Unicode.GetBytes(resultStr);
            short lng = (short)(resultStr.Length);

            string hexCRC = hex4(CRC16.CheckSum(bytes, lng));
            resultStr += hexCRC;

            //   Pass the result to lines, 5 chars per line
            //   Then return the result
            var list = Enumerable
                .Range(0, resultStr.Length / 5)
                .Select(i => resultStr.Substring(i * 5, 5))
                .ToList();

            return String.Join("-", list);
        }

        private static string hex2(byte value)
        {
            return value.ToString("X2");
        }

        private static string hex4(int value)
        {
            return value.ToString("X4");
        }
    }
}
