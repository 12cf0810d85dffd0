/*
 * Stores one score entry and writes it through NSerialization as score, finish time, then date.
 */
using UnityEngine;

public class ScoreLine : NSerializable
{
	public int scoreValue;
	public string completionDate;
	public float finishTime;
	
	public ScoreLine()
	{}
	
	public ScoreLine (int a_scoreValue,float a_finishTime,string a_completionDate)
	{
		scoreValue = a_scoreValue;
		finishTime = a_finishTime;
		completionDate = a_completionDate;
	}
	
	public override void Serialize (NSerialization a_serialization)
	{
		base.Serialize(a_serialization);
		
		a_serialization.Serialize(scoreValue);
		a_serialization.Serialize(finishTime);
		a_serialization.Serialize(completionDate);
	}
	
	public override void Deserialize (NSerialization a_serialization)
	{
		// Reads the values back in the order Serialize writes them, so the two methods must change
		// together.
		scoreValue = (int)a_serialization.Deserialize();
		finishTime = (float)a_serialization.Deserialize();
		completionDate = (string)a_serialization.Deserialize();
	}
}
