/*
 * Holds a collector's range, collected resource and collected grazer, and moves them to and from a
 * space-separated word stream. Initialise reads three words when a reader is given and lets a
 * non-null setup override each one. Serialize writes the same three values in the same order.
 */
using System;
using System.IO;
namespace KingdomsRealm
{
	public class CollectorState
	{
		public ResourceType CollectedResource { get; private set; }
		public GrazerType CollectedGrazer { get; private set; }
		/// <summary>
		/// The low 16 bits hold the range and the sign bit holds the ShowIdle flag. Example: range
		/// 5 with ShowIdle set is 0x80000005, and CollectionRange still gives 5.
		/// </summary>
		private int m_collectionRange;
		public int CollectionRange
		{
			get
			{
				return this.m_collectionRange & 65535;
			}
		}
		public bool ShowIdle
		{
			get
			{
				return this.m_collectionRange < 0;
			}
			set
			{
				if (value)
				{
					this.m_collectionRange |= -2147483648;
					return;
				}
				this.m_collectionRange &= 2147483647;
			}
		}
		public void Initialise(RealmState realmState, GridCell cell, TextReader textReader, CollectorSetup setup)
		{
			int collectionRange = (textReader != null) ? int.Parse(ParsingHelpers.ReadWord(textReader)) : 0;
			ResourceType resourceType = (textReader != null) ? ((ResourceType)Enum.Parse(typeof(ResourceType), ParsingHelpers.ReadWord(textReader))) : ResourceType.Count;
			GrazerType grazerType = (textReader != null) ? ((GrazerType)Enum.Parse(typeof(GrazerType), ParsingHelpers.ReadWord(textReader))) : GrazerType.None;
			// With a setup, the whole packed field is replaced, so a saved idle bit is lost.
			this.m_collectionRange = ((setup != null) ? setup.CollectionRange : collectionRange);
			this.CollectedResource = ((setup != null) ? setup.CollectedResourceType : resourceType);
			this.CollectedGrazer = ((setup != null) ? setup.CollectedGrazer : grazerType);
		}
		public string Serialize(bool serverSave)
		{
			// The raw packed field is written, so the idle bit survives a save and a load without
			// setup.
			string str = this.m_collectionRange + " " + this.CollectedResource + " " + this.CollectedGrazer + " ";
			return str;
		}
	}
}
