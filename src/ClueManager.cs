/*
 * Loads clue records from the Clues XML text asset into a static list and answers lookups over it.
 * Initialize must run before any getter, because they all read that list.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using System;

public class ClueData{
	public string ID;
	public bool customPage;
	public string PageID;
	public string NameKey;
	public string image;
	
	public void Load(XmlNode node){
		ID = node.Attributes["ID"].Value;
		// customPage is optional and stays false when absent; the other four attributes must
		// exist, or reading .Value throws.
		if (node.Attributes ["customPage"] != null) {
			customPage = Convert.ToBoolean (node.Attributes ["customPage"].Value);
		}
		NameKey = node.Attributes["NameKey"].Value;
		PageID = node.Attributes["PageID"].Value;
		image = node.Attributes["Image"].Value;
	}
}

public class ClueManager {

	private static List<ClueData> clueData;

	private static string filename = "Clues";

	public static void Initialize()
	{
		clueData = new List<ClueData>();
		XmlDocument doc = new XmlDocument();
		TextAsset XMLAsset = Resources.Load(filename, typeof(TextAsset)) as TextAsset;
		doc.LoadXml(XMLAsset.text);

		XmlNode clueNode = doc.FirstChild;

		foreach(XmlNode child in clueNode.ChildNodes){

			if(child.Name=="Clue"){
				ClueData clue = new ClueData();
				clue.Load(child);
				clueData.Add(clue);

			}
		}
	}

	public static List<ClueData> GetClues(){
		return clueData;
	}

	public static ClueData GetClue(string ID){

		foreach (ClueData clue in clueData) {
			if(clue.ID == ID){
				return clue;
			}
		}

		return null;
	}

	public static ClueData GetNextClue(){

		// Returns the first clue, in file order, for which IsClueUnlocked is true; if none is,
		// index stays 0 and the first clue is returned.
		int index = 0;
		for(int i=0; i<clueData.Count; i++){
			if(PlayerData.IsClueUnlocked(clueData[i].ID)){
				index = i;
				break;
			}
		}
		return clueData [index];
	}

}
