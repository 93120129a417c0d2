/*
 * Holds one four-byte sample and decodes it. Byte 0 carries the channel plus one in its top three
 * bits and the tick's high five bits, byte 1 the tick's low byte, and bytes 2–3 the value.
 * IncomingDataTickComparer orders and deduplicates samples by tick alone.
 */
using System.Collections.Generic;

namespace QuataTix.Models.BusinessLogic.Oscillography
{
    public class IncomingData
    {
        public IncomingData(int index, byte[] dataValue)
        {
            DataIndex = index;
            Data = dataValue;
        }

        /// <summary>
        /// For tick 300 on channel 2 the header is (3&lt;&lt;5)+1 = 97 and 44, which AsyncTick and
        /// AsyncChannel decode back to 300 and 2; the tick must stay below 8192 to fit.
        /// </summary>
        public IncomingData(int tick, int channelNumber)
            : this(tick,
                   new[]
                   {
                       (byte) (((channelNumber + 1) << 5) + (tick >> 8)), (byte) (tick & 0xFF), (byte) (0x00),
                       (byte) (0x00),
                   })
        {
        }

        /// <summary>
        /// The value bytes are stored reversed, so AsyncValue returns them in the order they were
        /// passed in.
        /// </summary>
        public IncomingData(int tick, int channelNumber, byte[] value)
            : this(tick,
                   new[]
                   {
                       (byte) (((channelNumber + 1) << 5) + (tick >> 8)), (byte) (tick & 0xFF), (byte) (value[1]),
                       (byte) (value[0]),
                   })
        {
        }

        public int DataIndex { get; set; }

        public byte[] Data { get; }

        public byte[][] SyncValues => new[]
        {
            new[] {Data[1], Data[0]},
            new[] {Data[3], Data[2]},
        };

        public int AsyncChannel => (Data[0] >> 5) - 1;

        public int AsyncTick => ((Data[0] << 8) | Data[1]) & 0x1FFF;

        public byte[] AsyncValue => new[] {Data[3], Data[2]};
    }

    internal class IncomingDataTickComparer : IComparer<IncomingData>, IEqualityComparer<IncomingData>
    {
        public int Compare(IncomingData x, IncomingData y)
        {
            if (x == null || y == null) throw new System.ArgumentNullException();
            return x.AsyncTick.CompareTo(y.AsyncTick);
        }

        public bool Equals(IncomingData x, IncomingData y)
        {
            // Null never equals anything here, and GetHashCode dereferences its argument, so null
            // samples must not reach Distinct.
            if (x == null || y == null) return false;
            return x.AsyncTick.Equals(y.AsyncTick);
        }

        public int GetHashCode(IncomingData obj)
        {
            return obj.AsyncTick.GetHashCode();
        }
    }
}
