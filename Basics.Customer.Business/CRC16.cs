/*
 * Computes a 16-bit CRC with reflected polynomial 0xA001 and start value 0xFFFF over the first
 * nLng bytes, returning -1 when nLng is not below the buffer length.
 */
namespace Basics.Customer.Business
{
    public static class CRC16
    {
        public static int CheckSum(byte[] oTrame, short nLng)
        {
            int calc = 0xffff;

            if (nLng >= oTrame.Length)
                return -1;
            else
            {
                for (int i = 0; i < nLng; i++)
                {
                    calc ^= oTrame[i];
                    for (int j = 0; j < 8; j++)
                    {
                        bool bit = ((calc & 1) > 0);
                        calc >>= 1;
                        if (bit)
                            calc ^= 0xA001;
                    }
                }

                // The hex round trip returns calc unchanged.
                return int.Parse(calc.ToString("X"), System.Globalization.NumberStyles.HexNumber); ;
            }
        }
    }
}
