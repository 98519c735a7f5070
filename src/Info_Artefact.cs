/*
 * Pairs an artefact's name with its file path; Visible starts false, and OnUse only logs the name.
 */
using UnityEngine;

public class Info_Artefact  {

	public string NameArtefact = string.Empty;
	public string patchfile = string.Empty;
	public bool Visible;

	public Info_Artefact(string name, string patch )
	{
		this.NameArtefact = name;
		this.patchfile = patch;
	}

	public void OnUse()
	{
		Debug.Log("User Artefact: " + NameArtefact);
	}


}
