/*
 * Computes a bitwise, least-significant-bit-first CRC over a byte range, with the polynomial
 * supplied by the caller. The running result lives in the static field crc0_crnt, so every
 * instance shares it: Init, Update_Addr or Update_Range on one instance changes what GetDigest
 * returns on all of them.
 */
using System;

namespace ThirdPartyTools
{
    public class CRC_CCITT
    {
        public static uint crc0_crnt = 0x0000;
        public uint GetDigest()
        {
            return crc0_crnt;
        }
        public void Init()
        {
            crc0_crnt = 0x0000;
        }
        public void Update_Addr(byte[] data, uint offset, uint EndAddr, uint u32CrcRule)
        {
            // Each range call starts from 0 rather than from crc0_crnt, so separate calls do not
            // chain. An index past the array is caught, and crc0_crnt then keeps its previous
            // value.
            uint UpdateCrcValue = 0x0000;
            try { 
            for (uint i = offset; i < EndAddr; i++)
            {
                UpdateCrcValue = UpdateCRC(UpdateCrcValue, data[i], u32CrcRule);
            }
            crc0_crnt = UpdateCrcValue;
            }
            catch(Exception){

            }
        }
        public void Update_Range(byte[] data, uint offset, uint size, uint u32CrcRule)
        {
            uint UpdateCrcValue = 0x0000;
            // The end is exclusive, so offset 4 with size 3 covers bytes 4, 5 and 6.
            uint endAddr = (size + offset);
            try {
            for (uint i = offset; i < endAddr; i++)
            {
                UpdateCrcValue = UpdateCRC(UpdateCrcValue, data[i], u32CrcRule);
            }
            crc0_crnt = UpdateCrcValue;
                   }
            catch (Exception)
            {

            }
        }

        public uint UpdateCRC(uint crc, byte newbyte, uint CRC_POLY)
        {
            byte i;
            uint addval = crc ^ newbyte;
            for (i = 0; i < 8; i++)
            {
                if ((addval & 1) == 1)
                {
                    addval >>= 1;
                    addval ^= CRC_POLY;
                }
                else
                {
                    addval >>= 1;
                }
            }
            return addval;
        }

        static uint CalculateDigest(byte[] data, uint offset, uint size, uint u32CrcRule)
        {
            CRC_CCITT c = new CRC_CCITT();
            c.Update_Range(data, offset, size, u32CrcRule);
            return c.GetDigest();
        }      

    }
  
}
