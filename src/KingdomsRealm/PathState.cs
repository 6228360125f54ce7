/*
 * Saves a path's connected flag and explicit connection mask as two words, flag first. With no
 * reader, both start as false and zero.
 */
using System.IO;
namespace KingdomsRealm
{
	public class PathState
	{
		public bool Connected { get; set; }
		public byte ExplicitConnectionMask { get; set; }
		public void Initialise(RealmState realmState, TextReader textReader)
		{
			this.NewInitialise(textReader);
		}
		public string Serialize(bool serverSave)
		{
			string result = this.NewSerialize();
			return result;
		}
		private void NewInitialise(TextReader textReader)
		{
			this.Connected = (textReader != null && bool.Parse(ParsingHelpers.ReadWord(textReader)));
			// byte.Parse throws for a saved value outside 0..255.
			this.ExplicitConnectionMask = ((textReader != null) ? byte.Parse(ParsingHelpers.ReadWord(textReader)) : (byte)0);
		}
		private string NewSerialize()
		{
			return this.Connected + " " + this.ExplicitConnectionMask + " ";
		}
	}
}
