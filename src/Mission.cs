/*
 * Holds one mission as an editor-created asset: its identifier, number and statement text, read
 * back through the IStatement getters. The enabled flag is stored but not read here.
 */
using UnityEngine;

[CreateAssetMenu(fileName= "Mission", menuName="Mission")]
public class Mission : ScriptableObject, IStatement {
	[Tooltip ("The unique identifier for this mission, used as the key while saving user preferences")]
	[UniqueIdentifier]
	public string ID;

	[Tooltip("Number of the Mission")]
	public int number;

	[TextArea]
	[Tooltip("Mission Statement/Objective")]
	public string statement;

	[Tooltip("Whether or not the mission is enabled in the game")]
	public bool enabled = true;


	public string GetID () {
		return ID;
	}

	public int GetNumber () {
		return number;
	}

	public string GetStatement () {
		return statement;
	}
}
