/*
 * Cleans raw oscilloscope samples into one series per channel, without scaling values.
 * GetValidNonScaledPoints splits the input by the channel encoded in each sample. It passes each
 * of the four lists through DeleteNotValid, which drops out-of-range, out-of-order and repeated
 * ticks. FillEmptySpaces then lays the survivors on a 2048-slot grid indexed by tick and fills the
 * gaps.
 */
using System.Collections.Generic;
using System.Linq;
using NLog;

namespace QuataTix.Models.BusinessLogic.Oscillography
{
    public static class DataAnalyzer
    {
        private const int OscilloscopeMaxPoints = 2048;

        public static IncomingData[][] GetValidNonScaledPoints(IncomingData[] incomingData)
        {
            var separatedChannelData = new List<IncomingData>[4];
            for (int channelIndex = 0; channelIndex < 4; ++channelIndex)
            {
                // Samples whose encoded channel is outside 0–3 fall into no list and are dropped.
                separatedChannelData[channelIndex] = incomingData.Where(d => d.AsyncChannel == channelIndex).ToList();
            }

            var validChannelData = new List<IncomingData>[4];
            var data = new IncomingData[4][];
            var logger = LogManager.GetLogger("DataAnalyzer");

            for (int channelIndex = 0; channelIndex < 4; ++channelIndex)
            {
                validChannelData[channelIndex] = separatedChannelData[channelIndex].DeleteNotValid();
                logger.Debug($"Channel {channelIndex + 1}: {validChannelData[channelIndex].Count} reliable points obtained");
                data[channelIndex] = validChannelData[channelIndex].FillEmptySpaces();
            }

            return data;
        }

        public static List<IncomingData> DeleteNotValid(this List<IncomingData> incomingData)
        {
            if (incomingData.Count == 0)
            {
                return incomingData;
            }

            // A first sample with a nonzero tick is moved to tick 0; its header keeps the channel
            // bits above the tick's five high bits.
            if (incomingData[0].AsyncTick != 0)
            {
                // This rewrites the shared Data array, so the caller's sample object changes too;
                // its value bytes are left as they were.
                incomingData[0].Data[0] = (byte) ((incomingData[0].AsyncChannel + 1) << 5);
                incomingData[0].Data[1] = 0x00;
            }

            // Trailing samples are removed until the last tick is below 2048.
            while (incomingData.Last().AsyncTick >= OscilloscopeMaxPoints)
            {
                incomingData.Remove(incomingData.LastOrDefault());
            }

            for (int i = 0; i < incomingData.Count; i++)
            {
                // DataIndex becomes the list position, which the next filter uses: a sample at
                // position 5 needs a tick of at least 5 to be kept.
                incomingData[i].DataIndex = i;
            }

            var tmp = incomingData.Where(e => e.AsyncTick >= e.DataIndex && e.AsyncTick < OscilloscopeMaxPoints).ToList();
            // A single forward pass drops a sample whose tick is greater than its successor's;
            // after a removal the loop index still advances.
            for (int i = 0; i < tmp.Count - 1; i++)
            {
                if (tmp[i].AsyncTick > tmp[i + 1].AsyncTick)
                {
                    tmp.Remove(tmp[i]);
                }
            }

            // Distinct leaves one sample per tick, so the sort that follows has no equal keys.
            var sortedTmp = tmp.Distinct(new IncomingDataTickComparer()).ToList();
            sortedTmp.Sort(new IncomingDataTickComparer());

            return sortedTmp;
        }

        public static IncomingData[] FillEmptySpaces(this List<IncomingData> incomingData)
        {
            if (incomingData.Count == 0)
            {
                return new IncomingData[0];
            }

            // Restore source order
            IncomingData[] canonical = new IncomingData[OscilloscopeMaxPoints];
            for (var i = 0; i < OscilloscopeMaxPoints; ++i)
            {
                canonical[i] = incomingData.FirstOrDefault(d => d.AsyncTick == i);
            }

            int defaultChannel = incomingData.FirstOrDefault()?.AsyncChannel ?? 0;
            // Slots after the last real sample get zero-value samples on the first sample's
            // channel.
            for (int i = OscilloscopeMaxPoints - 1; i >= 0; --i)
            {
                if (canonical[i] != null) break;
                canonical[i] = new IncomingData(i, defaultChannel);
            }

            // Remaining gaps repeat the previous value. With samples only at tick 0 (value A) and
            // tick 3 (value B), ticks 1 and 2 copy A, and ticks 4–2047 were already zero-filled by
            // the loop above.
            for (int i = 1; i < OscilloscopeMaxPoints; ++i)
            {
                if (canonical[i] == null)
                {
                    canonical[i] = GenerateNext(canonical[i - 1]);
                }
            }

            return canonical;
        }

        private static IncomingData GenerateNext(this IncomingData previousData)
        {
            int tick = previousData.AsyncTick + 1;
            int channel = previousData.AsyncChannel;
            var value = previousData.AsyncValue;

            return new IncomingData(tick, channel, value);
        }

    }
}
