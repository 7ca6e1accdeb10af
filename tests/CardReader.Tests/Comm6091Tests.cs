/*
 * Checks the parsing of 6091 patrol records without a device. A record built by hand is wrapped in
 * a frame and handed to GetRecordEventArgs, and the CPatrolData it yields is compared field by
 * field. A second test feeds a frame and a record that are too short and expects Result -1.
 */
using System;
using Comm6091;
using Xunit;

namespace CardReader.Tests
{
    public class Comm6091Tests
    {
        // A 174-byte patrol record: card 0x00012345 at spot 0x0A0B0C0D on 2026-05-04 13:14:15,
        // one logic item (index 3, option 2) and one numeric item (index 7, -3.25).
        static byte[] Record()
        {
            // Bytes not set stay zero, so only the listed offsets carry data.
            byte[] r = new byte[174];
            r[6] = 0x00; r[7] = 0x01; r[8] = 0x23; r[9] = 0x45;
            r[14] = 0x0A; r[15] = 0x0B; r[16] = 0x0C; r[17] = 0x0D;
            r[18] = 26; r[19] = 5; r[20] = 4; r[21] = 13; r[22] = 14; r[23] = 15;
            r[24] = 0; r[25] = 1; r[26] = 0; r[27] = 3; r[28] = 2;
            r[34] = 0; r[35] = 0; r[36] = 0; r[37] = 7;
            r[38] = 0xFF; r[39] = 0xFF; r[40] = 0xFF; r[41] = 0xFD; r[42] = 0x09; r[43] = 0xC4;
            return r;
        }

        [Fact]
        public void RecordFrameIsParsedIntoPatrolData()
        {
            byte[] rec = Record();
            // Seven bytes more than the record: a two-byte big-endian length at offsets 4 and 5 (0
            // and 174 here), the record from offset 6 to 179, and one trailing byte.
            byte[] frame = new byte[rec.Length + 7];
            frame[4] = (byte)(rec.Length >> 8); frame[5] = (byte)rec.Length;
            Array.Copy(rec, 0, frame, 6, rec.Length);

            CPatrolData d = new GetRecordEventArgs(0, frame).PatrolData;

            Assert.Equal(0, d.Result);
            Assert.Equal(0x12345u, d.PersonCard);
            Assert.Equal(0x0A0B0C0Du, d.SpotCard);
            Assert.Equal(new DateTime(2026, 5, 4, 13, 14, 15), d.PatrolTime);
            Assert.True(d.ItemData[0].isLogicItem);
            Assert.Equal(3, d.ItemData[0].ItemNameIndex);
            Assert.Equal(2.0, d.ItemData[0].Value);
            Assert.False(d.ItemData[1].isLogicItem);
            Assert.Equal(7, d.ItemData[1].ItemNameIndex);
            // Compared to six decimal places.
            Assert.Equal(-3.25, d.ItemData[1].Value, 6);
        }

        [Fact]
        public void ShortRecordGivesErrorResult()
        {
            // A 5-byte frame and a 100-byte record, shorter than the 174 bytes above, both give
            // Result -1.
            Assert.Equal(-1, new GetRecordEventArgs(0, new byte[5]).Result);
            Assert.Equal(-1, new CPatrolData(new byte[100]).Result);
        }
    }
}
