/*
 * Holds a fixed lookup table that maps raw signal-strength bytes to signed integers. The static
 * constructor fills it once, and callers read it through the public static field List.
 */
using System.Collections.Generic;

namespace ReaderAPI.Protocol.LRP
{
    internal class RSSIDictionary
    {
        /// <summary>
        /// Filled in the static constructor, which runs before the class is first used. All callers
        /// share this one instance.
        /// </summary>
        public static Dictionary<byte, int> List;
        static RSSIDictionary()
        {
            // Keys run from 0x7F down to 0x1F, and values fall as keys fall: 0x7F gives -2, 0x62
            // gives -31 and 0x1F gives -99. Dictionary.Add throws on a repeated key, and here that
            // would show up as a TypeInitializationException the first time the class is used.
            // Bytes outside the table are absent: the indexer throws KeyNotFoundException for
            // them, while TryGetValue returns false.
            List = new Dictionary<byte, int>();
            List.Add(0x7F, -2);
            List.Add(0x7E, -3);
            List.Add(0x7D, -4);
            List.Add(0x7C, -5);
            List.Add(0x7B, -6);
            List.Add(0x7A, -7);
            List.Add(0x79, -8);
            List.Add(0x78, -9);
            List.Add(0x77, -10);
            List.Add(0x76, -11);
            List.Add(0x75, -12);
            List.Add(0x74, -13);
            List.Add(0x73, -14);
            List.Add(0x72, -15);
            List.Add(0x71, -16);
            List.Add(0x70, -17);
            List.Add(0x6F, -18);
            List.Add(0x6E, -19);
            List.Add(0x6D, -20);
            List.Add(0x6C, -21);
            List.Add(0x6B, -22);
            List.Add(0x6A, -23);
            List.Add(0x69, -24);
            List.Add(0x68, -25);
            List.Add(0x67, -26);
            List.Add(0x66, -27);
            List.Add(0x65, -28);
            List.Add(0x64, -29);
            List.Add(0x63, -30);
            List.Add(0x62, -31);
            // From here two key ranges are added in turn, 0x61 down to 0x41 and 0x40 down to 0x1F.
            // The mixed order makes no difference to lookups in a hash-keyed Dictionary.
            List.Add(0x40, -66);
            List.Add(0x61, -32);
            List.Add(0x3F, -67);
            List.Add(0x60, -33);
            List.Add(0x3E, -68);
            List.Add(0x5F, -34);
            List.Add(0x3D, -69);
            List.Add(0x5E, -35);
            List.Add(0x3C, -70);
            List.Add(0x5D, -36);
            List.Add(0x3B, -71);
            List.Add(0x5C, -37);
            List.Add(0x3A, -72);
            List.Add(0x5B, -38);
            List.Add(0x39, -73);
            List.Add(0x5A, -39);
            List.Add(0x38, -74);
            List.Add(0x59, -41);
            List.Add(0x37, -75);
            List.Add(0x58, -42);
            List.Add(0x36, -76);
            List.Add(0x57, -43);
            List.Add(0x35, -77);
            List.Add(0x56, -44);
            List.Add(0x34, -78);
            List.Add(0x55, -45);
            List.Add(0x33, -79);
            List.Add(0x54, -46);
            List.Add(0x32, -80);
            List.Add(0x53, -47);
            List.Add(0x31, -81);
            List.Add(0x52, -48);
            List.Add(0x30, -82);
            List.Add(0x51, -49);
            List.Add(0x2F, -83);
            List.Add(0x50, -50);
            List.Add(0x2E, -84);
            List.Add(0x4F, -51);
            List.Add(0x2D, -85);
            List.Add(0x4E, -52);
            List.Add(0x2C, -86);
            List.Add(0x4D, -53);
            List.Add(0x2B, -87);
            List.Add(0x4C, -54);
            List.Add(0x2A, -88);
            List.Add(0x4B, -55);
            List.Add(0x29, -89);
            List.Add(0x4A, -56);
            List.Add(0x28, -90);
            List.Add(0x49, -57);
            List.Add(0x27, -91);
            List.Add(0x48, -58);
            List.Add(0x26, -92);
            List.Add(0x47, -59);
            List.Add(0x25, -93);
            List.Add(0x46, -60);
            List.Add(0x24, -94);
            List.Add(0x45, -61);
            List.Add(0x23, -95);
            List.Add(0x44, -62);
            List.Add(0x22, -96);
            List.Add(0x43, -63);
            List.Add(0x21, -97);
            List.Add(0x42, -64);
            List.Add(0x20, -98);
            List.Add(0x41, -65);
            List.Add(0x1F, -99);
        }
    }
}
