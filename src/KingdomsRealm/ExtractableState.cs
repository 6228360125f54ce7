/*
 * Holds what a cell can yield: the resource type, its current and maximum amounts packed into one
 * unsigned word, and a base acceleration cost. Initialise either reads these three words back or,
 * with no reader, rolls a fresh amount from the setup's range. Serialize writes them in the same
 * order.
 */
using System;
using System.IO;
namespace KingdomsRealm
{
	public class ExtractableState
	{
		public ResourceType ExtractableResource { get; set; }
		public int BaseAccelerationCost { get; set; }
		/// <summary>
		/// The low 16 bits hold the current amount and the high 16 bits the maximum. Each setter
		/// clears its own half and masks the new value to 16 bits, leaving the other half intact.
		/// </summary>
		private uint m_maxAndCurrentExtractableResourceValues;
		public int ExtractableResourceValue
		{
			get
			{
				return (int)(this.m_maxAndCurrentExtractableResourceValues & 65535u);
			}
			set
			{
				this.m_maxAndCurrentExtractableResourceValues &= 4294901760u;
				this.m_maxAndCurrentExtractableResourceValues |= (uint)((uint)value & 65535u);
			}
		}
		public int MaxExtractableResourceValue
		{
			get
			{
				return (int)(this.m_maxAndCurrentExtractableResourceValues >> 16 & 65535u);
			}
			set
			{
				this.m_maxAndCurrentExtractableResourceValues &= 65535u;
				this.m_maxAndCurrentExtractableResourceValues |= (uint)((uint)value << 16 & 4294901760u);
			}
		}
		public void Initialise(TextReader textReader, ExtractableSetup setup, Random random)
		{
			this.NewInitialise(textReader, setup, random);
		}
		public string Serialize(bool serverSave)
		{
			string result = this.NewSerialize();
			return result;
		}
		private void NewInitialise(TextReader textReader, ExtractableSetup setup, Random random)
		{
			// When textReader is null, setup must be non-null, since it supplies the resource and
			// the range.
			ResourceType resourceType = (textReader != null) ? ((ResourceType)Enum.Parse(typeof(ResourceType), ParsingHelpers.ReadWord(textReader))) : setup.ExtractableResource;
			this.ExtractableResource = resourceType;
			this.MaxExtractableResourceValue = ((setup != null) ? setup.ExtractableResourceValueMax : 0);
			if (textReader != null)
			{
				// Example: current 40 and maximum 200 are saved as 200 << 16 | 40 = 13107240. The
				// current setter keeps only the low 16 bits (40), and the shift yields 200.
				uint packedValues = uint.Parse(ParsingHelpers.ReadWord(textReader));
				this.ExtractableResourceValue = ((int)packedValues & 1048575);
				int savedMax = (int)(packedValues >> 16 & 1048575u);
				// A saved maximum of zero leaves the setup's maximum in place.
				if (savedMax > 0)
				{
					this.MaxExtractableResourceValue = (int)(packedValues >> 16 & 1048575u);
				}
			}
			else
			{
				int max = setup.ExtractableResourceValueMax - setup.ExtractableResourceValueMin;
				// Next(max + 1) returns 0..max inclusive, so with min 100 and max 150 the amount
				// lands in 100..150.
				this.ExtractableResourceValue = setup.ExtractableResourceValueMin + random.Next(max + 1);
			}
			int accelerationCost = (textReader != null) ? int.Parse(ParsingHelpers.ReadWord(textReader)) : 0;
			// The saved cost is always read to keep the stream aligned, and a setup's cost
			// overrides it.
			this.BaseAccelerationCost = ((setup != null) ? setup.ExtractionAccelerationCost : accelerationCost);
		}
		private string NewSerialize()
		{
			string str = this.ExtractableResource + " " + this.m_maxAndCurrentExtractableResourceValues + " " + this.BaseAccelerationCost + " ";
			return str;
		}
	}
}
