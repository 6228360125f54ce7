/*
 * Inflates a zlib stream with Ionic.Zlib. When the stream asks for a preset dictionary, it
 * supplies one built from the fixed string list below. Output is limited by a fixed-size buffer,
 * and any failed step returns an empty array.
 */
using Ionic.Zlib;

namespace KingdomsClient
{
    public static class ZLIBW
    {
        public static byte[] Decompress(byte[] compressedBytes)
        {
            // Compression must use a dictionary that matches this one byte for byte, because the
            // '\0' separators and the word order are part of the dictionary.
            var dictionaryData =
                "Grazer" + '\0' + "Grazing" + '\0' + "Mobile" + '\0' + "Church" + '\0' + "Mansions" + '\0' +
                "Market" + '\0' + "WaitingToCallIdle" + '\0' + "Sheep" + '\0' + "BlackSmith" + '\0' +
                "Collector" + '\0' + "Silver" + '\0' + "CreatingWorker" + '\0' + "Houses" + '\0' +
                "WorkerLifeTime" + '\0' + "SkilledWorkerLifetime" + '\0' + "Barren" + '\0' + "Producing" + '\0' +
                "Food" + '\0' + "Sand" + '\0' + "TownBuilding" + '\0' + "Single" + '\0' + "Crop" + '\0' +
                "Sea" + '\0' + "Slope" + '\0' + "Path" + '\0' + "OuterWall" + '\0' + "Recurring" + '\0' +
                "True" + '\0' + "Constructable" + '\0' + "Structure" + '\0' + "Perimeter" + '\0' + "None" + '\0' +
                "Riverbed" + '\0' + "Grass" + '\0' + "DecidForest" + '\0' + "Wood" + '\0' + "PineForest" + '\0' +
                "Producer" + '\0' + "999" + '\0' + "Structure" + '\0' + "Common" + '\0' + "StatesEnd" + '\0' +
                "False" + '\0' + "3" + '\0' + "2" + '\0' + "1" + '\0' + "10" + '\0' + "999" + '\0' + "Cell" + '\0' +
                '\t' + '\t' + '\0' + '{' + '\0' + '}' + '\0' + '0' + '\0';

            byte[] dictionary = System.Text.Encoding.ASCII.GetBytes(dictionaryData);

            // Output larger than these 524288 bytes fills the buffer; the next call then makes no
            // progress and the stall check returns an empty array.
            var outPutBytes = new byte[524288];
            var codec = new ZlibCodec();
            codec.InputBuffer = compressedBytes;
            codec.NextIn = 0;
            codec.AvailableBytesIn = compressedBytes.Length;

            int rc = codec.InitializeInflate();

            if (rc != Ionic.Zlib.ZlibConstants.Z_OK)
            {
                return new byte[0];
            }

            codec.OutputBuffer = outPutBytes;
            codec.NextOut = 0;
            codec.AvailableBytesOut = outPutBytes.Length;

            for (; ; )
            {
                long inBefore = codec.TotalBytesIn;
                long outBefore = codec.TotalBytesOut;
                rc = codec.Inflate(FlushType.None);

                if (rc == ZlibConstants.Z_STREAM_END)
                {
                    break;
                }

                // Inflate answers Z_OK, not an error, once the input runs out: a call that reads
                // and writes nothing means the stream is cut short or the output is full.
                if (rc == ZlibConstants.Z_OK && codec.TotalBytesIn == inBefore && codec.TotalBytesOut == outBefore)
                {
                    return new byte[0];
                }

                if (rc == ZlibConstants.Z_NEED_DICT)
                {
                    // After the dictionary is set, the loop calls Inflate again; a failed
                    // SetDictionary is caught by the Z_OK check that follows.
                    rc = codec.SetDictionary(dictionary);
                }

                if (rc != ZlibConstants.Z_OK)
                {
                    return new byte[0];
                }
            }

            rc = codec.EndInflate();
            if (rc != ZlibConstants.Z_OK)
            {
                return new byte[0];
            }

            // Copies only the bytes actually produced, so the caller gets an array sized to the
            // inflated data.
            var outputBuffer = new byte[codec.TotalBytesOut];

            System.Buffer.BlockCopy(outPutBytes, 0, outputBuffer, 0, outputBuffer.Length);

            return outputBuffer;
        }
    }
}
