/*
 * Holds a propagation range saved as one word.
 */
using System;
using System.IO;
namespace KingdomsRealm
{
	public class PropagatorState
	{
		public int PropagationRange { get; set; }
		public void Initialise(TextReader textReader, PropagatorSetup setup)
		{
			int savedRange = (textReader != null) ? int.Parse(ParsingHelpers.ReadWord(textReader)) : 0;
			// A saved range beyond ±255 is kept even when a setup exists; otherwise the setup's
			// range wins. Example: saved 300 stays 300, while saved 4 with setup 6 becomes 6.
			bool outOfRange = Math.Abs(savedRange) > 255;
			this.PropagationRange = ((setup != null && !outOfRange) ? setup.PropagationRange : savedRange);
		}
		public string Serialize(bool serverSave)
		{
			string str = this.PropagationRange + " ";
			return str;
		}
	}
}
