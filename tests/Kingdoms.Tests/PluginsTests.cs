/*
 * Checks that ZLIBW.Decompress inflates zlib streams built here with Ionic.Zlib, with
 * ServerDictionary preset and with no dictionary, and that it gives an empty array for a stream
 * made with another dictionary or cut short. One further test drives the billing interface through
 * a purchase that fails. Deflate builds each stream in one pass and ZReplyBody passes it through
 * the "Z|" framing. Each inflation test then compares the inflated ASCII with Reply.
 */
using System.Collections.Generic;
using System.Text;
using Ionic.Zlib;
using KingdomsClient;
using Xunit;

namespace Kingdoms.Tests
{
    // The billing test goes through PlayerPrefs, engine state that other tests share.
    [Collection("Engine")]
    public class PluginsTests
    {
        // The preset dictionary of ZLIBW.Decompress, as the server's compressor uses it.
        private static readonly byte[] ServerDictionary = Encoding.ASCII.GetBytes(string.Join("\0", new[]
        {
            "Grazer", "Grazing", "Mobile", "Church", "Mansions", "Market", "WaitingToCallIdle", "Sheep", "BlackSmith",
            "Collector", "Silver", "CreatingWorker", "Houses", "WorkerLifeTime", "SkilledWorkerLifetime", "Barren", "Producing",
            "Food", "Sand", "TownBuilding", "Single", "Crop", "Sea", "Slope", "Path", "OuterWall", "Recurring",
            "True", "Constructable", "Structure", "Perimeter", "None", "Riverbed", "Grass", "DecidForest", "Wood", "PineForest",
            "Producer", "999", "Structure", "Common", "StatesEnd", "False", "3", "2", "1", "10", "999", "Cell",
            "\t\t", "{", "}", "0",
        }) + "\0");

        /// <summary>
        /// Its words also appear in ServerDictionary.
        /// </summary>
        private const string Reply = "Package|12|Cell|3|2|Grazer|Grazing|Sheep|Structure|Perimeter|999|True";

        private static byte[] Deflate(string text, byte[] dictionary)
        {
            byte[] input = Encoding.ASCII.GetBytes(text);
            // The whole stream must fit these 4096 bytes: Deflate makes a single Finish call and
            // keeps only what was written here.
            var output = new byte[4096];
            var codec = new ZlibCodec();
            codec.InitializeDeflate(CompressionLevel.Default);
            if (dictionary != null)
            {
                // The dictionary is set after InitializeDeflate and before any input is deflated,
                // so the zlib header records the dictionary's checksum and an inflater must be
                // given that same dictionary.
                codec.SetDictionary(dictionary);
            }
            codec.InputBuffer = input;
            codec.AvailableBytesIn = input.Length;
            codec.OutputBuffer = output;
            codec.AvailableBytesOut = output.Length;
            codec.Deflate(FlushType.Finish);
            codec.EndDeflate();
            // TotalBytesOut is the length of the finished stream; the range copies just those
            // bytes out of the larger buffer.
            return output[..(int)codec.TotalBytesOut];
        }

        // The bytes after the "Z|" prefix of a compressed reply, as ClientComponent hands them on.
        private static byte[] ZReplyBody(byte[] deflated)
        {
            byte[] reply = [.. Encoding.ASCII.GetBytes("Z|"), .. deflated];
            // Dropping the two prefix bytes leaves exactly the deflated bytes, so the framing must
            // not change them.
            return reply[2..];
        }

        [Fact]
        public void CompressedReplyWithThePresetDictionaryInflates()
        {
            byte[] inflated = ZLIBW.Decompress(ZReplyBody(Deflate(Reply, ServerDictionary)));

            Assert.Equal(Reply, Encoding.ASCII.GetString(inflated));
        }

        [Fact]
        public void CompressedReplyWithoutDictionaryInflatesDirectly()
        {
            byte[] inflated = ZLIBW.Decompress(ZReplyBody(Deflate(Reply, null)));

            Assert.Equal(Reply, Encoding.ASCII.GetString(inflated));
        }

        [Fact]
        public void CompressedReplyWithAnotherDictionaryGivesAnEmptyResult()
        {
            // It shares three words with ServerDictionary but is a different dictionary, so the
            // checksum recorded in the stream matches a dictionary other than the preset one.
            byte[] otherDictionary = Encoding.ASCII.GetBytes("Grazer\0Sheep\0Structure\0");

            Assert.Empty(ZLIBW.Decompress(ZReplyBody(Deflate(Reply, otherDictionary))));
        }

        [Fact]
        public void CompressedReplyCutShortGivesAnEmptyResult()
        {
            byte[] body = ZReplyBody(Deflate(Reply, null));
            // Half the body, rounded down, drops the end of the stream and its trailing checksum.
            byte[] cut = new byte[body.Length / 2];
            System.Array.Copy(body, cut, cut.Length);

            Assert.Empty(ZLIBW.Decompress(cut));
        }

        [Fact]
        public void UnpaidStoreAnswersAPurchaseWithTheFailurePath()
        {
            GooglePlayInterface.Initialise();
            Assert.True(GooglePlayInterface.BillingSupported);
            // The store lists no products, so the shop cannot offer any.
            Assert.False(GooglePlayInterface.CanBuyProductsNow());

            // StartTransaction reports true even though the purchase then goes down the failure
            // path.
            Assert.True(GooglePlayInterface.StartTransaction("com.dorbetor.twbk.450g", "payload"));

            // The failure event cleared the purchase in flight, and no receipt was kept.
            Assert.False(GooglePlayInterface.HasPendingTransaction);
            Assert.Null(GooglePlayInterface.LastConsumedSKU);
        }
    }
}
