/*
 * Checks the helpers in Mirorel.Enterprise: JSON text in two forms and BSON shell text, hashes and
 * DES/AES round trips, byte-order and 1970-epoch conversions, GZip with Base64, a consistent hash
 * ring, the object factory, GPS distances and FileSpliter block reads. Most tests convert one way
 * and back and compare with the input, so a change to either direction shows up.
 */
using System;
using System.IO;
using System.Text;
using Mirorel.Enterprise;
using Xunit;

namespace Mirorel.Tests.Enterprise
{
    public class HelperTests
    {
        public class Model
        {
            public string Name { get; set; }
            public string Note { get; set; }
            public DateTime Time { get; set; }
        }

        [Fact]
        public void JsonExtensionFormsRoundTripWithIncludeNullAndUnescaped()
        {
            // Name holds non-ASCII characters so escaping can be observed; Note stays null and
            // Time has whole seconds.
            var m = new Model { Name = "名称", Time = new DateTime(2020, 1, 2, 3, 4, 5) };
            // The default form writes one line, keeps null members, leaves non-ASCII characters as
            // they are and writes dates as yyyy-MM-dd HH:mm:ss.
            string plain = m.SerializeToJSONEx();
            Assert.DoesNotContain("\n", plain);
            Assert.Contains("\"Note\": null", plain);
            Assert.Contains("名称", plain);
            Assert.Contains("2020-01-02 03:04:05", plain);

            string strict = HelperRoutines.SerializeToJSONEx(m, includeNull: false, unescaped: false);
            Assert.DoesNotContain("Note", strict);
            Assert.Contains("\\u540d\\u79f0", strict);

            var back = strict.DeserializeFromJSONEx<Model>();
            Assert.Equal("名称", back.Name);
            // Time survives the text form because it has no fraction of a second to lose.
            Assert.Equal(m.Time, back.Time);
            // An empty string gives null rather than an exception.
            Assert.Null("".DeserializeFromJSONEx<Model>());
        }

        [Fact]
        public void BsonTextWithObjectIdAndIsoDateIsRead()
        {
            // Shell-style BSON text with ObjectId(...) and ISODate(...) wrappers; the ObjectId is
            // read into a string member as its hex text.
            var m = HelperRoutines.DeserializeFromBSON<Model>("{ \"Name\" : ObjectId(\"5f1d7a3e2b3c4d5e6f708192\"), \"Time\" : ISODate(\"2020-01-02T03:04:05.000Z\") }");
            Assert.Equal("5f1d7a3e2b3c4d5e6f708192", m.Name);
            // Only the year is checked: the ISODate is UTC, and 2020-01-02 03:04 UTC moved to any
            // local offset (−12 h to +14 h) stays within 2020 while the hour and day may change.
            Assert.Equal(2020, m.Time.Year);
        }

        [Fact]
        public void HashesAndEncryptionRoundTrips()
        {
            // Expected digests are compared as fixed strings: the MD5 and SHA1 helpers return
            // Base64 text, while HashFile reads the stream and returns lowercase hex.
            Assert.Equal("XrY7u+Ae7tCTyyK7j1rNww==", "hello world".CalculateHashWithMD5());
            Assert.Equal("Kq5sNclPz7QV2+lfQIuc6R7oRu0=", HelperRoutines.CalculateHashWithSHA1("hello world"));
            using (var s = new MemoryStream(Encoding.UTF8.GetBytes("hello world")))
                Assert.Equal("5eb63bbbe01eeed093cb22bb8f5acdc3", HelperRoutines.HashFile(s, "md5"));

            // DES with mixed Chinese and ASCII text and two 8-character arguments; the cipher text
            // differs from the input and the same pair decrypts it back.
            string des = HelperRoutines.DESEncrypt("机密 text", "12345678", "87654321");
            Assert.NotEqual("机密 text", des);
            Assert.Equal("机密 text", HelperRoutines.DESDecrypt(des, "12345678", "87654321"));
            // a key of 8 characters but more than 8 bytes fails, instead of giving back the plain text
            Assert.Throws<System.Security.Cryptography.CryptographicException>(() => HelperRoutines.DESEncrypt("机密 text", "密钥密钥密钥密钥", "87654321"));
            // AES with a 16-character key, once for a string and once for a byte array, each
            // decrypted back to the input.
            string aes = HelperRoutines.AESEncrypt("机密 text", "0123456789abcdef");
            Assert.Equal("机密 text", HelperRoutines.AESDecrypt(aes, "0123456789abcdef"));
            var bytes = HelperRoutines.AESEncrypt(new byte[] { 1, 2, 3 }, "0123456789abcdef");
            Assert.Equal(new byte[] { 1, 2, 3 }, HelperRoutines.AESDecrypt(bytes, "0123456789abcdef"));
        }

        [Fact]
        public void ByteAndDateConversionsRoundTrip()
        {
            // Every byte of this value differs, so any mix-up in byte order or offset changes the
            // result.
            ulong big = 0x0102030405060708UL;
            Assert.Equal(big, HelperRoutines.ByteArray2Int64(HelperRoutines.UInt642ByteArray(big)));
            // Passing false on both sides writes and reads the other byte order, which must also
            // round-trip.
            Assert.Equal(big, HelperRoutines.ByteArray2Int64(HelperRoutines.UInt642ByteArray(big, false), false));
            var padded = new byte[10];
            Array.Copy(HelperRoutines.UInt642ByteArray(big), 0, padded, 2, 8);
            // The eight bytes sit at index 2 of a 10-byte array, so the read must start at the
            // given offset.
            Assert.Equal(big, HelperRoutines.ByteArray2Int64(padded, 2));
            // A negative value checks that the sign survives.
            Assert.Equal(-123456, HelperRoutines.ByteArray2Int(HelperRoutines.Int2ByteArray(-123456)));
            // The top bit is set, so the value must be read as unsigned.
            Assert.Equal(0xF0E0D0C0u, HelperRoutines.ByteArray2UInt(HelperRoutines.UInt2ByteArray(0xF0E0D0C0u, false), 0, false));
            Assert.Equal((short)-2, HelperRoutines.ByteArray2Short(HelperRoutines.Short2ByteArray(-2)));

            var t = new DateTime(2021, 5, 6, 7, 8, 9);
            // A whole-second time round-trips through milliseconds and through seconds since 1970.
            Assert.Equal(t, HelperRoutines.ConvertFromMillisecond1970(HelperRoutines.ConvertToMillisecond1970(t)));
            Assert.Equal(t, HelperRoutines.ConvertFromMillisecond1970Seconds(HelperRoutines.ConvertToSecond1970(t)));

            Assert.Equal("text", "text".To(typeof(string)));
            // "1" converts to DayOfWeek by number, and value 1 is Monday.
            Assert.Equal(DayOfWeek.Monday, (DayOfWeek)"1".To(typeof(DayOfWeek)));
        }

        [Fact]
        public void GZipRoundTrips()
        {
            // 1000 repeated characters plus a non-ASCII tail: compressed and in Base64 it must be
            // under 200 characters, and decompressing must give back every character, including
            // the multibyte ones.
            string text = new string('x', 1000) + "末尾";
            string packed = HelperRoutines.GZipCompressStringToBase64(text);
            Assert.True(packed.Length < 200);
            Assert.Equal(text, HelperRoutines.GZipDecompressStringFromBase64(packed));
        }

        private class Node : ConsistentHashRing.IHashNode { public string Key { get; set; } }

        [Fact]
        public void HashRingDispatchesToLiveNodesOnly()
        {
            var ring = new ConsistentHashRing();
            // An empty ring dispatches to null.
            Assert.Null(ring.Dispatch("x"));
            var a = new Node { Key = "a" };
            var b = new Node { Key = "b" };
            Assert.True(ring.AddNode(a));
            Assert.True(ring.AddNode(b));
            // A second node with an existing key is refused even though it is a different object.
            Assert.False(ring.AddNode(new Node { Key = "a" }));
            int onA = 0;
            for (int i = 0; i < 200; i++)
            {
                var n = ring.Dispatch("key" + i);
                // Each key is dispatched twice and must reach the same node both times.
                Assert.Same(n, ring.Dispatch("key" + i));
                if (n == a) onA++;
            }
            // A loose bound: it fails only if one of the two nodes takes nearly all 200 keys.
            Assert.InRange(onA, 20, 180);
            ring.RemoveNode(a);
            // Once a is removed, every key goes to b, including keys that went to a before.
            for (int i = 0; i < 50; i++) Assert.Same(b, ring.Dispatch("key" + i));
            Assert.Same(b, ring.GetRealNode("b"));
        }

        [Fact]
        public void ObjectFactoryMakesTheRequestedClass()
        {
            Assert.IsType<Model>(ObjectFactory.CreateBusinessObject<Model>(false));
        }

        [Fact]
        public void GpsDistancesAgree()
        {
            // One degree between the two points at the equator, expected as exactly 111.3195.
            Assert.Equal(111.3195, GPSHelper.GetDistance(0, 0, 1, 0));
            // The same one degree from DegreesToMetres, in metres, within 111100 to 111140.
            Assert.InRange(GPSHelper.DegreesToMetres(0, 0, 0, 1), 111100, 111140);
            // one point twice: rounding puts the cosine a hair above 1
            Assert.Equal(0, GPSHelper.DegreesToMetres(10, 0.12, 10, 0.12));
        }

        [Fact]
        public void FileSpliterReadsBlocksAndCachesThemPerFile()
        {
            string dir = Path.Combine(Path.GetTempPath(), "spliter-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string f1 = Path.Combine(dir, "1.bin"), f2 = Path.Combine(dir, "2.bin");
            // f1 holds 1300 zero bytes and f2 600 bytes of 7, so each spliter's data can be told
            // apart.
            File.WriteAllBytes(f1, new byte[1300]);
            var data2 = new byte[600];
            for (int i = 0; i < data2.Length; i++) data2[i] = 7;
            File.WriteAllBytes(f2, data2);
            using (var s1 = new FileSpliter(f1, 512, true))
            using (var s2 = new FileSpliter(f2, 512, true))
            {
                // 1300 = 512 + 512 + 276, which gives three blocks with a short last one.
                Assert.Equal(3, s1.BlockCount);
                Assert.Equal(276, s1.GetBlock(2).Length);
                Assert.Equal(0, s1.GetBlock(0)[0]);
                Assert.Equal(7, s2.GetBlock(0)[0]);
                // 600 = 512 + 88, which gives a second block of 88 bytes.
                Assert.Equal(88, s2.GetBlock(1).Length);
            }
            // A missing file fails in the constructor.
            Assert.Throws<FileNotFoundException>(() => new FileSpliter(Path.Combine(dir, "none"), 512, false));
            // a block past 2 GB (the file is sparse)
            string big = Path.Combine(dir, "big.bin");
            using (var fs = File.Create(big))
            {
                // 2L << 30 is 2^31; the file is 2^31 + 512 bytes long, with the byte 9 written at
                // offset 2^31.
                fs.SetLength((2L << 30) + 512);
                fs.Seek(2L << 30, SeekOrigin.Begin);
                fs.WriteByte(9);
            }
            using (var s3 = new FileSpliter(big, 1 << 20, false))
                Assert.Equal(9, s3.GetBlock(2048)[0]);
            Directory.Delete(dir, true);
        }
    }
}
