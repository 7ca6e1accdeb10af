namespace CardReader
{
    public static class G
    {
        /// <summary>
        /// Reader type word as the reader reports it (cmdGetDeviceType). Fixed by the code:
        /// Z6500 = 0x10105 (the 10105 record layout), Z6200D = 0x10402 (photo type that saves
        /// its photos), Z6800CAMERA = 0x10501 (camera, 10501 layout) and Z6800PHOTO, the bit
        /// shared by the photo and camera codes. The other codes are only distinct placeholders.
        /// </summary>
        public enum DEVICE_TYPE : uint
        {
            F1 = 0x10001,
            F2 = 0x10002,
            F3 = 0x10003,
            F4 = 0x10004,
            FG1 = 0x10011,
            FG2 = 0x10012,
            FG5 = 0x10015,
            Z6500 = 0x10105,
            Z6500PLUS = 0x10106,
            Z6500F = 0x10107,
            Z6500MASS = 0x10108,
            Z6200 = 0x10201,
            Z6200C = 0x10202,
            Z6600 = 0x10203,
            A100 = 0x10301,
            A100U = 0x10302,
            Z6200D = 0x10402,
            Z6800CAMERA = 0x10501,
            Z6800PHOTO = 0x400,
        }
    }
}
