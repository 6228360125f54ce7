/*
 * Pairs a master type with an optional EventTimer, parsed from a reader as a type word followed by
 * the timer's own text, and serialized back in the same order.
 */
using System;
using System.IO;

namespace KingdomsRealm
{
	
public class AssignableMasterDetails
{
	public AssignableMasterDetails( TextReader reader )
	{
		MasterType = (MasterType)Enum.Parse( typeof(MasterType), ParsingHelpers.ReadWord(reader) );
		EventTimer = EventTimer.Initialise( reader );
	}

	public AssignableMasterDetails( MasterType masterType, EventTimer eventTimer )
	{
		MasterType = masterType;
		EventTimer = eventTimer;
	}

	public EventTimer EventTimer
	{
		get; set;
	}

	public bool OnCooldown
	{
		// True only when a timer exists with positive initial seconds; setting false drops the
		// timer, while setting true does nothing.
		get { return EventTimer != null && EventTimer.InitialSeconds > 0.0f; }
		set
		{
			if( value == false )
				EventTimer = null;
		}
	}

	public MasterType MasterType
	{
		get; private set;
	}

	public string Serialize( bool serverSave )
	{
		return MasterType + " " + EventTimer.Serialize(EventTimer, serverSave);
	}
}

}
