/*
 * Serializable audio stage: a jagged array of per-track level and filter settings, plus a score
 * threshold stored as an XML attribute.
 */
using UnityEngine;
using System.Xml.Serialization;

public class AudioStage
{
	public TrackDetail[][] Details;
	
	[XmlAttribute()]	 
	public int ScoreThreshold;
}
public class TrackDetail
{
	[XmlAttribute("Level")]	 
	public int Level;
	[XmlAttribute("FilterOn")]	 
	public bool FilterOn;
	[XmlAttribute("FilterStart")]	 
	public int FilterStart;
	[XmlAttribute("FilterFinish")]	 
	public int FilterFinish;
	
}
